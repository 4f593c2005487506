/*
 * Inclusive integer range, plus a parser that turns a string into the narrowest range type.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace MiteRa.CommonTools.RangedNumbers
{
	public class NumberRange {
		/// <summary>
		/// A single number, leading zeros allowed as in ranges: "7" or "07".
		/// </summary>
		static Regex numberRE = new Regex("^[0-9]+$");
		static Regex rangeRE = new Regex("^([0-9]+)-([0-9]+)$");
		
		private int start;
		private int end;
		
		protected internal NumberRange(int start, int end) {
			// Bounds are ordered, so (5, 2) covers 2 through 5.
			this.start = Mathf.Min(start, end);
			this.end = Mathf.Max(start, end);
		}
		
		public virtual bool Contains(int value) {
			return value >= this.start && value <= this.end;
		} 
		
		public static NumberRange RangeFromString(string rangeAsString) {
			// "n" means all numbers; a pair with equal ends such as "4-4" becomes a single number;
			// digits beyond int range make int.Parse throw.
			if (rangeAsString == "n")
				return new AllNumberRange();
			if (numberRE.IsMatch(rangeAsString))
				return new SingleNumberRange(int.Parse(rangeAsString));
			Match m = rangeRE.Match(rangeAsString);
			if (m.Success) {
				int min = int.Parse(m.Groups[1].Captures[0].Value);
				int max = int.Parse(m.Groups[2].Captures[0].Value);
				return min == max ? new SingleNumberRange(min) : new NumberRange(min, max);
			}
			// Anything else goes to ComplexRange, which splits comma lists or stays empty.
			return new ComplexRange(rangeAsString);
		}
	}
}
