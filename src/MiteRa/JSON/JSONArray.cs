/*
 * Holds an ordered list of JSON values and writes them back out as compact JSON text. Reading
 * comes in two forms: the indexer, which throws on a bad index, and the Opt methods, which check
 * both range and stored type and fall back to a default, or to null for nested containers. Set
 * overwrites an existing slot and Add appends, each wrapping the value in a new JSONVariant. The
 * parser fills arrays through AddNull followed by the internal indexer setter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace MiteRa.JSON
{
	// The API is based on the org.json classes used in Android.
	public sealed class JSONArray : IJSONSerializable, IEnumerable, IEnumerable<JSONVariant>
	{
		/// <summary>
		/// The order of this list is the order Stringify writes.
		/// </summary>
		private List<JSONVariant> array;

		public JSONArray()
		{
			array = new List<JSONVariant>();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return array.GetEnumerator();
		}

		public IEnumerator<JSONVariant> GetEnumerator()
		{
			return array.GetEnumerator();
		}

		public override string ToString()
		{
			return Stringify(false, 0);
		}

		/// <summary>
		/// No whitespace is added between elements; indent, level and padCharacter are only handed
		/// to each element, so any layout comes from the elements themselves.
		/// </summary>
		public string Stringify(bool indent = false, int level = 0, char padCharacter = '\t')
		{
			var builder = new StringBuilder();
			builder.Append("[");
			var first = true;
			foreach (JSONVariant variant in array) {
				// The first flag puts commas only between elements, so three elements give [a,b,c]
				// and an empty array gives [].
				if (first) first = false;
				else builder.Append(",");
				builder.Append(variant.Stringify(indent, level+1, padCharacter));
			}
			builder.Append("]");
			return builder.ToString();
		}

		public int Length
		{
			get { return array.Count; }
		}

		public JSONVariant this[int index]
		{
			get { return array[index]; }
			// The internal setter lets the parser store a JSONVariant directly, bypassing the
			// typed Set overloads; the index must already exist.
			internal set { array[index] = value; }
		}

		private bool ContainsIndex(int index)
		{
			// Keeps the Opt readers from throwing: a negative or past-the-end index yields the
			// default instead.
			return index >= 0 && index < Length;
		}

		public bool OptBool(int index, bool defaultValue = false)
		{
			// The type is tested before converting, so a number or string stored at the index
			// returns defaultValue rather than being coerced to bool.
			return ContainsIndex(index) && this[index].Type == JSONVariantType.Boolean ? (bool)this[index] : defaultValue;
		}

		public short OptShort(int index, short defaultValue = 0)
		{
			return ContainsIndex(index) && this[index].Type == JSONVariantType.Number ? (short)this[index] : defaultValue;
		}

		public int OptInt(int index, int defaultValue = 0)
		{
			return ContainsIndex(index) && this[index].Type == JSONVariantType.Number ? (int)this[index] : defaultValue;
		}

		public long OptLong(int index, long defaultValue = 0)
		{
			return ContainsIndex(index) && this[index].Type == JSONVariantType.Number ? (long)this[index] : defaultValue;
		}

		public float OptFloat(int index, float defaultValue = 0)
		{
			return ContainsIndex(index) && this[index].Type == JSONVariantType.Number ? (float)this[index] : defaultValue;
		}

		public double OptDouble(int index, double defaultValue = 0)
		{
			return ContainsIndex(index) && this[index].Type == JSONVariantType.Number ? (double)this[index] : defaultValue;
		}

		public string OptString(int index, string defaultValue = "")
		{
			return ContainsIndex(index) && this[index].Type == JSONVariantType.String ? (string)this[index] : defaultValue;
		}

		public JSONArray OptArray(int index)
		{
			// Nested containers default to null, not an empty container, so callers must check the
			// result before using it.
			return ContainsIndex(index) && this[index].Type == JSONVariantType.Array ? (JSONArray)this[index] : null;
		}

		public JSONObject OptObject(int index)
		{
			return ContainsIndex(index) && this[index].Type == JSONVariantType.Object ? (JSONObject)this[index] : null;
		}

		public void Nullify(int index)
		{
			// Unlike the Opt readers, Nullify and every Set overload need an existing index; List
			// throws ArgumentOutOfRangeException otherwise.
			array[index] = new JSONVariant();
		}

		public void Set(int index, bool value)
		{
			array[index] = new JSONVariant(value);
		}

		public void Set(int index, short value)
		{
			array[index] = new JSONVariant(value);
		}

		public void Set(int index, int value)
		{
			array[index] = new JSONVariant(value);
		}

		public void Set(int index, long value)
		{
			array[index] = new JSONVariant(value);
		}

		public void Set(int index, float value)
		{
			array[index] = new JSONVariant(value);
		}

		public void Set(int index, double value)
		{
			array[index] = new JSONVariant(value);
		}

		public void Set(int index, string value)
		{
			array[index] = new JSONVariant(value);
		}

		public void Set(int index, JSONArray value)
		{
			array[index] = new JSONVariant(value);
		}

		public void Set(int index, JSONObject value)
		{
			array[index] = new JSONVariant(value);
		}

		public void AddNull()
		{
			// Appends a JSON null; the parser uses this to create a slot and then overwrites it
			// with the parsed value.
			array.Add(new JSONVariant());
		}

		public void Add(bool value)
		{
			array.Add(new JSONVariant(value));
		}

		public void Add(short value)
		{
			array.Add(new JSONVariant(value));
		}

		public void Add(int value)
		{
			array.Add(new JSONVariant(value));
		}

		public void Add(long value)
		{
			array.Add(new JSONVariant(value));
		}

		public void Add(float value)
		{
			array.Add(new JSONVariant(value));
		}

		public void Add(double value)
		{
			array.Add(new JSONVariant(value));
		}

		public void Add(string value)
		{
			array.Add(new JSONVariant(value));
		}

		public void Add(JSONArray value)
		{
			array.Add(new JSONVariant(value));
		}

		public void Add(JSONObject value)
		{
			array.Add(new JSONVariant(value));
		}
	}
}
