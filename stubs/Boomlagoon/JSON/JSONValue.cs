// Stand-in (small working replacement) of Boomlagoon's JSON library, written from its callers:
// one JSON value of any kind, its implicit conversions and its JSON text.
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON {
	public class JSONValue {
		public JSONValueType Type { get; private set; }
		public string Str { get; private set; }
		public double Number { get; private set; }
		public bool Boolean { get; private set; }
		public JSONObject Obj { get; private set; }
		public JSONArray Array { get; private set; }

		private JSONValue() {
		}

		public JSONValue(JSONValueType type) {
			Type = type;
			if (type == JSONValueType.String) {
				Str = string.Empty;
			} else if (type == JSONValueType.Object) {
				Obj = new JSONObject();
			} else if (type == JSONValueType.Array) {
				Array = new JSONArray();
			}
		}

		public JSONValue(double number) {
			Type = JSONValueType.Number;
			Number = number;
		}

		public static implicit operator JSONValue(string str) {
			return str == null ? new JSONValue(JSONValueType.Null) : new JSONValue { Type = JSONValueType.String, Str = str };
		}

		public static implicit operator JSONValue(double number) {
			return new JSONValue(number);
		}

		public static implicit operator JSONValue(bool boolean) {
			return new JSONValue { Type = JSONValueType.Boolean, Boolean = boolean };
		}

		public static implicit operator JSONValue(JSONObject obj) {
			return obj == null ? new JSONValue(JSONValueType.Null) : new JSONValue { Type = JSONValueType.Object, Obj = obj };
		}

		public static implicit operator JSONValue(JSONArray array) {
			return array == null ? new JSONValue(JSONValueType.Null) : new JSONValue { Type = JSONValueType.Array, Array = array };
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal void Write(StringBuilder sb) {
			switch (Type) {
			case JSONValueType.String:
				WriteString(sb, Str);
				break;
			case JSONValueType.Number:
				bool finite = !double.IsNaN(Number) && !double.IsInfinity(Number);
				sb.Append(finite ? Number.ToString("R", CultureInfo.InvariantCulture) : "null");
				break;
			case JSONValueType.Boolean:
				sb.Append(Boolean ? "true" : "false");
				break;
			case JSONValueType.Object:
				Obj.Write(sb);
				break;
			case JSONValueType.Array:
				Array.Write(sb);
				break;
			default:
				sb.Append("null");
				break;
			}
		}

		internal static void WriteString(StringBuilder sb, string str) {
			sb.Append('"');
			foreach (char c in str) {
				switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ' || c > '~') {
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					} else {
						sb.Append(c);
					}
					break;
				}
			}
			sb.Append('"');
		}

		internal static JSONValue OrNull(JSONValue value) {
			return value ?? new JSONValue(JSONValueType.Null);
		}
	}
}
