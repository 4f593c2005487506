/*
 * Maps string keys to JSON values and writes them back out as compact JSON text. As in the array
 * type, the indexer throws for a missing key while the Opt methods check presence and stored type,
 * returning a default, or null for nested containers. Each Set overload adds the key or overwrites
 * its value, and Nullify stores JSON null rather than removing the key. The parser fills objects
 * through the internal indexer setter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiteRa.CommonTools;

namespace MiteRa.JSON
{
	// The API is based on the org.json classes used in Android.
	public sealed class JSONObject : IJSONSerializable, IEnumerable, IEnumerable<KeyValuePair<string, JSONVariant>>
	{
		/// <summary>
		/// Stringify follows Dictionary enumeration order, which is not guaranteed to match
		/// insertion order, and a key can hold only one value.
		/// </summary>
		private Dictionary<string, JSONVariant> map;

		public JSONObject()
		{
			map = new Dictionary<string, JSONVariant>();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return map.GetEnumerator();
		}

		public IEnumerator<KeyValuePair<string, JSONVariant>> GetEnumerator()
		{
			return map.GetEnumerator();
		}

		public override string ToString()
		{
			return Stringify(false, 0);
		}

		public string Stringify(bool indent = false, int level = 0, char padCharacter = '\t')
		{
			var builder = new StringBuilder();
			builder.Append("{");
			var first = true;
			foreach (KeyValuePair<string, JSONVariant> pair in map) {
				if (first) first = false;
				else builder.Append(",");
				// Each pair is written as the quoted key, a colon and the value with no spaces,
				// the value one nesting level deeper.
				builder.Append(string.Format("{0}:{1}", JSONVariant.Quote(pair.Key), pair.Value.Stringify(indent, level+1, padCharacter)));
			}
			builder.Append("}");
			return builder.ToString();
		}

		public JSONVariant this[string key]
		{
			get { return map[key]; }
			// Assignment adds or replaces, so when the parser meets a key twice, the later value
			// wins.
			internal set { map[key] = value; }
		}

		public int Count
		{
			get { return map.Count; }
		}

		public string[] Keys
		{
			get { return map.KeysToArray(); }
		}

		public bool ContainsKey(string key)
		{
			return map.ContainsKey(key);
		}

		public bool OptBool(string key, bool defaultValue = false)
		{
			// Returns defaultValue both when the key is missing and when it holds another type; a
			// stored string "true" still gives defaultValue.
			return ContainsKey(key) && this[key].Type == JSONVariantType.Boolean ? (bool)this[key] : defaultValue;
		}

		public short OptShort(string key, short defaultValue = 0)
		{
			return ContainsKey(key) && this[key].Type == JSONVariantType.Number ? (short)this[key] : defaultValue;
		}

		public int OptInt(string key, int defaultValue = 0)
		{
			return ContainsKey(key) && this[key].Type == JSONVariantType.Number ? (int)this[key] : defaultValue;
		}

		public long OptLong(string key, long defaultValue = 0)
		{
			return ContainsKey(key) && this[key].Type == JSONVariantType.Number ? (long)this[key] : defaultValue;
		}

		public float OptFloat(string key, float defaultValue = 0)
		{
			return ContainsKey(key) && this[key].Type == JSONVariantType.Number ? (float)this[key] : defaultValue;
		}

		public double OptDouble(string key, double defaultValue = 0)
		{
			return ContainsKey(key) && this[key].Type == JSONVariantType.Number ? (double)this[key] : defaultValue;
		}

		public string OptString(string key, string defaultValue = "")
		{
			return ContainsKey(key) && this[key].Type == JSONVariantType.String ? (string)this[key] : defaultValue;
		}

		public JSONArray OptArray(string key)
		{
			return ContainsKey(key) && this[key].Type == JSONVariantType.Array ? (JSONArray)this[key] : null;
		}

		public JSONObject OptObject(string key)
		{
			return ContainsKey(key) && this[key].Type == JSONVariantType.Object ? (JSONObject)this[key] : null;
		}

		public void Nullify(string key)
		{
			// Assigning through the map creates the key if it is absent, so Nullify and Set never
			// throw for a new key.
			map[key] = new JSONVariant();
		}

		public void Set(string key, bool value)
		{
			map[key] = new JSONVariant(value);
		}

		public void Set(string key, short value)
		{
			map[key] = new JSONVariant(value);
		}

		public void Set(string key, int value)
		{
			map[key] = new JSONVariant(value);
		}

		public void Set(string key, long value)
		{
			map[key] = new JSONVariant(value);
		}

		public void Set(string key, float value)
		{
			map[key] = new JSONVariant(value);
		}

		public void Set(string key, double value)
		{
			map[key] = new JSONVariant(value);
		}

		public void Set(string key, string value)
		{
			map[key] = new JSONVariant(value);
		}

		public void Set(string key, JSONArray value)
		{
			map[key] = new JSONVariant(value);
		}

		public void Set(string key, JSONObject value)
		{
			map[key] = new JSONVariant(value);
		}
	}
}
