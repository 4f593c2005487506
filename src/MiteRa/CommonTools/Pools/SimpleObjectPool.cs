/*
 * Generic pool of new()-constructible items, with one shared instance per item type from
 * GetInstance. Allocate reuses the oldest returned item or creates one. totalAllocated counts
 * creations, and allocated counts items handed out and not yet returned.
 */
using System;
using System.Collections.Generic;

namespace MiteRa.CommonTools.Pools
{
	public class SimpleObjectPool<T> where T : new() {
		private LinkedList<T> available;
		private int totalAllocated;
		private int allocated;
		
		protected SimpleObjectPool() {
			this.available = new LinkedList<T>();
			this.totalAllocated = 0;
			this.allocated = 0;
		}
		
		protected IEnumerable<T> GetEnumerable() {
			return this.available;
		}
		
		private static SimpleObjectPool<T> singleInstance = null;
		public static SimpleObjectPool<T> GetInstance() {
			if (singleInstance == null)
				singleInstance = new SimpleObjectPool<T>();
			return singleInstance;
		}
		
		/// <summary>
		/// Example: two allocations on an empty pool give total 2 and allocated 2; returning one
		/// and allocating again reuses it, leaving total at 2.
		/// </summary>
		public virtual T Allocate(out bool strongAllocation) {
			T t;
			if (this.available.Count > 0) {
				t = this.available.First.Value;
				this.available.RemoveFirst();
				strongAllocation = false;
			} else {
				t = new T();
				strongAllocation = true;
				totalAllocated++;
			}
			
			allocated++;
			
			return t;
		}
		
		public virtual T Allocate() {
			bool b;
			return this.Allocate(out b);
		}
		
		/// <summary>
		/// Does a linear search for the first available match; if none matches, it falls back to
		/// plain Allocate, which may return an unmatched available item.
		/// </summary>
		public virtual T Allocate(Predicate<T> match, out bool strongAllocation) {
			T result = default(T);
			
			bool ok = false;
			foreach (T t in this.available) {
				if (match(t)) {
					result = t;
					ok = true;
					break;
				}
			}
			
			if (ok) {
				strongAllocation = false;
				this.available.Remove(result);
				this.allocated++;
			} else
				result = this.Allocate(out strongAllocation);
			
			return result;
		}
		
		public virtual T Allocate(Predicate<T> match) {
			bool b;
			return this.Allocate(match, out b);
		}
		
		public virtual bool Deallocate(T t) {
			// Returning an item that is already in the list is refused; the check scans the whole
			// list.
			if (!this.available.Contains(t)) {
				this.available.AddLast(t);
				this.allocated--;
				return true;
			} else
				return false;
		}
		
		public virtual void Clear() {
			this.available.Clear();
		}
		
		public int TotalAllocated {
			get {
				return this.totalAllocated;
			}
		}
		
		public int Allocated {
			get {
				return this.allocated;
			}
		}
		
		public int Available {
			get {
				return this.available.Count;
			}
		}
	}
}
