/*
 * Named integer values grouped under a string type key, built at runtime rather than compiled as
 * an enum. The constructor checks the key, records the instance in the static tables under that
 * key, seeds the reserved Undefined entry (-1) and then runs the build callback, which is where
 * RegisterValue calls are made. Lock freezes the set, after which Values caches its array. GetEnum
 * finds an instance by key. The nested value type compares by type key and number, and it hashes
 * by number and by the key's position in the static key list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiteRa.CommonTools
{

    // This is what would be a dynamic enumeration
    public sealed class DynamicEnum
    {
        #region constants

        /// <summary>
        /// The reserved number seeded into every enum. RegisterValue rejects negative numbers, so
        /// no registered entry can collide with it.
        /// </summary>
        public const int UNDEFINED = -1;
        public const string UNDEFINED_KEY = "Undefined";

        #endregion

        #region static properties

        /// <summary>
        /// Keys are only appended, in construction order, so a key's index stays fixed. GetHashCode
        /// relies on that index.
        /// </summary>
        private static List<string> typeKeys = new List<string>();
        private static Dictionary<string, DynamicEnum> enumsByTypeKey = new Dictionary<string, DynamicEnum>();

        #endregion

        #region fields

        private string typeKey;
        private Dictionary<int, DynamicEnumValue> entryByValue;
        /// <summary>
        /// Stays UNDEFINED until a RegisterValue call passes isDefault, or until Lock picks a key.
        /// </summary>
        private int defaultValue = UNDEFINED;
        private bool isLocked;
        /// <summary>
        /// Filled on the first Values read after Lock, then reused.
        /// </summary>
        private DynamicEnumValue[] lockedValues;

        #endregion

        #region constructors

        public DynamicEnum(string typeKey, Action<DynamicEnum> buildCallback)
        {
            if (typeKey == null || typeKey == string.Empty)
            {
                throw new ArgumentException("The type key cannot be null or empty.");
            }
            // Both checks run before anything is recorded, so a rejected key leaves the tables
            // untouched. Registration happens before the callback runs, so the key stays taken
            // even if the callback throws.
            if (DynamicEnum.enumsByTypeKey.ContainsKey(typeKey))
            {
                throw new ArgumentException("This type key is already registered.");
            }

            DynamicEnum.typeKeys.Add(typeKey);
            DynamicEnum.enumsByTypeKey[typeKey] = this;

            this.typeKey = typeKey;
            this.entryByValue = new Dictionary<int, DynamicEnumValue>();
            this.entryByValue[DynamicEnum.UNDEFINED] = new DynamicEnumValue(typeKey, DynamicEnum.UNDEFINED, DynamicEnum.UNDEFINED_KEY);

            buildCallback(this);
        }

        #endregion

        #region public properties

        public bool Locked { get { return this.isLocked; } }

        /// <summary>
        /// Linear scan by name; "Undefined" finds the seeded entry. RegisterValue does not check
        /// names for uniqueness, so if two entries share a name, whichever the dictionary
        /// enumerates first is returned.
        /// </summary>
        public DynamicEnumValue this[string name]
        {
            get
            {
                foreach (var entry in this.entryByValue)
                {
                    if (entry.Value.Name == name)
                        return entry.Value;
                }

                throw new KeyNotFoundException("There is not a value with that name in this enum.");
            }
        }

        public DynamicEnumValue this[int value]
        {
            get
            {
                try
                {
                    return this.entryByValue[value];
                }
                catch(KeyNotFoundException e)
                {
                    // Rethrown with this enum's message, keeping the dictionary's exception as the
                    // inner one.
                    throw new KeyNotFoundException("That value is not part of this enum.", e);
                }
            }
        }

        /// <summary>
        /// Returns the Undefined entry when no value has claimed the default.
        /// </summary>
        public DynamicEnumValue Default { get { return this[this.defaultValue]; } }

        public DynamicEnumValue Undefined { get { return this[DynamicEnum.UNDEFINED]; } }

        /// <summary>
        /// Includes the Undefined entry; GetDefinedValues leaves it out. Before Lock, each read
        /// copies into a new array. After Lock, every read returns the same array instance.
        /// </summary>
        public DynamicEnumValue[] Values
        {
            get
            {
                if (this.Locked && this.lockedValues != null)
                {
                    return this.lockedValues;
                }

                DynamicEnumValue[] values = null;
                Dictionary<int, DynamicEnumValue>.ValueCollection enumValues = this.entryByValue.Values;
                if (this.Locked)
                {
                    this.lockedValues = new DynamicEnumValue[enumValues.Count];
                    values = this.lockedValues;
                }
                else
                {
                    values = new DynamicEnumValue[enumValues.Count];
                }

                enumValues.CopyTo(values, 0);
                return values;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The checks enforce a non-negative, unused number and a non-empty, unreserved name.
        /// Because isDefault is true unless passed false, the first value registered becomes the
        /// default: registering 2, then 5, leaves the default at 2, since defaultValue is no longer
        /// negative after the first call.
        /// </summary>
        public void RegisterValue(int value, string name, bool isDefault = true)
        {
            if (this.isLocked)
            {
                throw new InvalidOperationException("This enum is locked.");
            }
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }
            if (name == null || name == string.Empty)
            {
                throw new ArgumentException("The name cannot be null or empty.");
            }
            if (name == DynamicEnum.UNDEFINED_KEY)
            {
                throw new ArgumentException(string.Format("The name '{0}' (case-sensitive) is reserved.", DynamicEnum.UNDEFINED_KEY));
            }
            if (this.entryByValue.ContainsKey(value))
            {
                throw new ArgumentException("The specified value is already registered for this enum.");
            }

            if (this.defaultValue < 0 && isDefault)
            {
                this.defaultValue = value;
            }

            this.entryByValue.Add(value, new DynamicEnumValue(this.typeKey, value, name));
        }

        public void RegisterValue(string name, bool isDefault = true)
        {
            // Starting at -1 means the first auto value is 0 (the Undefined key -1 gives -1 + 1).
            // With keys {-1, 0, 3}, the next value is 4.
            var highestValue = -1;
            foreach(var kv in this.entryByValue)
            {
                if (kv.Key > highestValue)
                {
                    highestValue = kv.Key;
                }
            }

            this.RegisterValue(highestValue + 1, name, isDefault);
        }

        public void Lock()
        {
            // There is no way to unlock. Every RegisterValue call after this throws.
            this.isLocked = true;

            // Count is never zero here because the constructor adds the Undefined entry. The
            // fallback default is the first key in the dictionary's enumeration order.
            if (this.defaultValue < 0 && this.entryByValue.Count > 0)
            {
                int[] values = new int[this.entryByValue.Count];
                this.entryByValue.Keys.CopyTo(values, 0);
                this.defaultValue = values[0];
            }
        }

        public DynamicEnumValue[] GetDefinedValues(params DynamicEnumValue[] exclude)
        {
            var values = new List<DynamicEnumValue>();
            foreach (var e in this.entryByValue)
            {
                // Array.IndexOf uses the overridden Equals, so excluded values match by type key
                // and number, not by reference.
                if (e.Key != DynamicEnum.UNDEFINED && Array.IndexOf(exclude, e.Value) < 0)
                {
                    values.Add(e.Value);
                }
            }
            return values.ToArray();
        }

        #endregion

        #region static methods

        /// <summary>
        /// Returns null for an unknown key. A null key makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public static DynamicEnum GetEnum(string typeKey)
        {
            if (DynamicEnum.enumsByTypeKey.ContainsKey(typeKey))
            {
                return DynamicEnum.enumsByTypeKey[typeKey];
            }

            return null;
        }

        #endregion

        #region DynamicEnumValue inner class

        /// <summary>
        /// The fields are marked for Unity serialization so values can be stored on components. The
        /// constructor is internal, so instances only come from DynamicEnum.
        /// </summary>
        [Serializable]
        public class DynamicEnumValue : IEquatable<DynamicEnumValue>
        {
            [SerializeField]
            private string typeKey;
            [SerializeField]
            private int value;
            [SerializeField]
            private string name;

            internal DynamicEnumValue(string typeKey, int value, string name)
            {
                this.typeKey = typeKey;
                this.value = value;
                this.name = name;
            }

            public int Value { get { return this.value; } }
            public string Name { get { return this.name; } }

            public sealed override bool Equals(object obj)
            {
                var other = obj as DynamicEnumValue;
                return other != null && this.Equals(other);
            }

            public bool Equals(DynamicEnumValue other)
            {
                // The name is ignored. Values from different enums are never equal, even when
                // their numbers match.
                return other != null && other.typeKey == this.typeKey && other.value == this.value;
            }

            public sealed override int GetHashCode()
            {
                // Shifts bind tighter than &, which binds tighter than |. A key at index 2 with
                // value 5 gives (2 << 16) | 5 = 131077. Undefined (-1) contributes 0xFFFF.
                return DynamicEnum.typeKeys.IndexOf(this.typeKey) << 16 | this.value & 0xFFFF;
            }

            public override string ToString()
            {
                return this.Name;
            }

            /// <summary>
            /// Lets a value stand wherever an int is expected, such as comparisons or array
            /// indexes.
            /// </summary>
            public static implicit operator int(DynamicEnumValue d)
            {
                return d.Value;
            }
        }

        #endregion

        public void Notify()
        {
        }
    }
}
