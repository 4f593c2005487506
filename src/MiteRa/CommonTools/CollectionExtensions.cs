/*
 * Counts the elements that are not null; value-type elements always count, since they never equal
 * null.
 */
using System.Collections.Generic;

namespace MiteRa.CommonTools {
	public static class CollectionExtensions {
	    public static int CountNonNullValues<T>(this ICollection<T> coll) {
	        int count = 0;
	        foreach (T value in coll) {
	            if (value != null) {
	                count++;
	            }
	        }
	        return count;
	    }
	}
}
