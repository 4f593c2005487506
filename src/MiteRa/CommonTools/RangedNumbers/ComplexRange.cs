/*
 * Comma-separated union of ranges, matching a value if any part contains it.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MiteRa.CommonTools.RangedNumbers
{
	public class ComplexRange : NumberRange {
		static Regex validRE = new Regex("^([0-9]+|n|[0-9]+-[0-9]+)(,([0-9]+|n|[0-9]+-[0-9]+))*$");
		
		List<NumberRange> ranges;
		public ComplexRange(string rangeAsString) : base(0, 0) {
			// A string that fails the pattern leaves ranges null, so Contains is always false;
			// "1-3,7" holds 2 and 7 but not 5.
			if (validRE.IsMatch(rangeAsString)) {
				string[] parts = rangeAsString.Split(',');
				ranges = new List<NumberRange>();
				foreach (string p in parts)
					ranges.Add(NumberRange.RangeFromString(p));
			}
		}
		
		public override bool Contains(int value) {
			if (this.ranges != null) {
				foreach (NumberRange r in this.ranges)
					if (r.Contains(value))
						return true;
			}
			return false;
		} 
	}
}
