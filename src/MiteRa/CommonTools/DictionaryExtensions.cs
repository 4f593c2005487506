using System;
using System.Collections.Generic;

namespace MiteRa.CommonTools {
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Returns the dictionary's keys as a type-safe array. If the dictionary is null or empty, returns null.
        /// </summary>
        public static T[] KeysToArray<T, V>(this IDictionary<T, V> dict)
        {
            T[] result = null;
            if (dict != null && dict.Count > 0)
            {
                ICollection<T> collection = dict.Keys;
                result = new T[collection.Count];
                collection.CopyTo(result, 0);
            }
            return result;
        }

        /// <summary>
        /// Returns the dictionary's values as a type-safe array. If the dictionary is null or empty, returns null.
        /// </summary>
        public static V[] ValuesToArray<T, V>(this IDictionary<T, V> dict)
        {
            // Values can repeat, so the array may hold duplicates. Its length always equals the
            // entry count.
            V[] result = null;
            if (dict != null && dict.Count > 0)
            {
                ICollection<V> collection = dict.Values;
                result = new V[collection.Count];
                collection.CopyTo(result, 0);
            }
            return result;
        }

        /// <summary>
        /// Returns a key that points to the given value. If the key cannot be found, returns the default value for T.
        /// </summary>
        public static T GetKeyFromValue<T, V>(this IDictionary<T, V> dict, V value)
        {
            // This is a linear scan. When several keys share the value, the first one enumerated
            // is returned.
            foreach(KeyValuePair<T, V> entry in dict)
            {
                if (EqualityComparer<V>.Default.Equals(entry.Value, value))
                    return entry.Key;
            }
            // Callers cannot tell a missing value from one stored under the default key.
            return default(T);
        }
    }
}
