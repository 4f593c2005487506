// Stand-in (small working replacement) of Boomlagoon's JSON library, written from its callers:
// an ordered list of JSON values.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON {
	public class JSONArray : IEnumerable<JSONValue> {
		private readonly List<JSONValue> values = new List<JSONValue>();

		public int Length {
			get { return values.Count; }
		}

		public JSONValue this[int index] {
			get { return values[index]; }
			set { values[index] = JSONValue.OrNull(value); }
		}

		public void Add(JSONValue value) {
			values.Add(JSONValue.OrNull(value));
		}

		public void Remove(int index) {
			if (index >= 0 && index < values.Count) {
				values.RemoveAt(index);
			} else {
				JSONLogger.Error("JSONArray.Remove: index " + index + " out of range (length " + values.Count + ")");
			}
		}

		public void Clear() {
			values.Clear();
		}

		public IEnumerator<JSONValue> GetEnumerator() {
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal void Write(StringBuilder sb) {
			sb.Append('[');
			for (int i = 0; i < values.Count; i++) {
				if (i > 0) {
					sb.Append(',');
				}
				values[i].Write(sb);
			}
			sb.Append(']');
		}
	}
}
