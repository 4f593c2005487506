/*
 * Pools instances of one prefab under a string key, reusing deactivated copies instead of
 * instantiating new ones. Awake registers the pool in a static key map, keeps it across scenes and
 * prewarms warmupAllocation copies. Callers find a pool with GetInstance, then move objects
 * between the allAllocated and available lists with Allocate and Deallocate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiteRa.CommonTools.Pools
{
	public class GameObjectPool : MonoBehaviour {
		public string key = "poolname";
		public GameObject pooledObject;
		public int warmupAllocation;
		
		private LinkedList<GameObject> available;
		private LinkedList<GameObject> allAllocated;
		
		private static Dictionary<string, GameObjectPool> singleInstances = new Dictionary<string, GameObjectPool>();
		
		private void Awake() {
			// A second pool with the same key logs an error and destroys itself before any list is
			// created.
			if (singleInstances.ContainsKey(this.key)) {
				Debug.LogError(string.Format("A GameObjectPool with key {0} already exists.", this.key));
				DestroyImmediate(this.gameObject);
				return;
			} else
				singleInstances[this.key] = this;
			DontDestroyOnLoad(this.gameObject);
			
			available = new LinkedList<GameObject>();
			allAllocated = new LinkedList<GameObject>();
			
			bool p;
			for (int i = 0; i < this.warmupAllocation; i++) {
				// Forced creation followed by an immediate return fills the available list with
				// fresh copies.
				GameObject go = this.InternalAllocate(Vector3.zero, Quaternion.identity, out p, true);
				this.Deallocate(go);
			}
		}
		
		public static GameObjectPool GetInstance(string key) {
			return !singleInstances.ContainsKey(key) ? null : singleInstances[key];
		}
		
		private GameObject InternalAllocate(Vector3 position, Quaternion rotation, out bool strongAllocation, bool forceStrongAllocation = false) {
			GameObject go;
			if (!forceStrongAllocation && available.Count > 0) {
				go = available.First.Value;
				available.RemoveFirst();
				strongAllocation = false;
				
				go.transform.position = position;
				go.transform.rotation = rotation;
				go.SetActive(true);
			} else {
				go = (GameObject) Instantiate(pooledObject, position, rotation);
				// New copies persist across scenes like the pool, and their
				// IPoolableObjectComponent parts can ask to be returned through the handler below.
				DontDestroyOnLoad(go);
				foreach (Component c in go.GetComponentsInChildren<Component>())
					if (c is IPoolableObjectComponent)
						((IPoolableObjectComponent) c).OnRequestDeallocate += this.OnRequestDeallocateHandler;
				strongAllocation = true;
				allAllocated.AddLast(go);
			}
			// On reuse this runs after SetActive(true); without the inactive flag, only active
			// components receive Allocate.
			foreach (Component c in go.GetComponentsInChildren<Component>())
				if (c is IObjectPoolable)
					((IObjectPoolable) c).Allocate();
			return go;
		}
		
		public GameObject Allocate(Vector3 position, Quaternion rotation, out bool strongAllocation) {
			return this.InternalAllocate(position, rotation, out strongAllocation);
		}
		
		public GameObject Allocate(Vector3 position, Quaternion rotation) {
			bool p;
			return this.InternalAllocate(position, rotation, out p);
		}
		
		public bool Deallocate(GameObject go) {
			// Objects that were already returned, or that this pool did not create, are refused
			// with false.
			if (!available.Contains(go) && allAllocated.Contains(go)) {
				go.SetActive(false);
				// Inactive children must be included here because the object was just deactivated.
				foreach (Component c in go.GetComponentsInChildren<Component>(true))
					if (c is IObjectPoolable)
						((IObjectPoolable) c).Deallocate();
				available.AddLast(go);
				return true;
			} else
				return false;
		}
		
		public void Clear() {
			// Clear destroys every copy but leaves the key registered, so GetInstance still
			// returns this pool.
			foreach (GameObject g in allAllocated)
				Destroy(g);
			available.Clear();
			allAllocated.Clear();
		}
		
		public int TotalAllocated {
			get {
				return allAllocated.Count;
			}
		}
		
		public int Allocated {
			get {
				return this.TotalAllocated - this.Available;
			}
		}
		
		public int Available {
			get {
				return available.Count;
			}
		}

		private void OnRequestDeallocateHandler(object sender, EventArgs args) {
			this.Deallocate((GameObject) sender);
		}
	}
}
