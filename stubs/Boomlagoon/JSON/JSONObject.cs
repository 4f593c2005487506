// Stand-in (small working replacement) of Boomlagoon's JSON library, written from its callers:
// a JSON object that keeps its keys in insertion order, and the parser behind JSONObject.Parse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON {
	public class JSONObject {
		private readonly List<string> keys = new List<string>();
		private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		public JSONValue this[string key] {
			get { return GetValue(key); }
			set { Add(key, value); }
		}

		public void Add(string key, JSONValue value) {
			if (!values.ContainsKey(key)) {
				keys.Add(key);
			}
			values[key] = JSONValue.OrNull(value);
		}

		public void Remove(string key) {
			if (values.Remove(key)) {
				keys.Remove(key);
			}
		}

		public void Clear() {
			keys.Clear();
			values.Clear();
		}

		public bool ContainsKey(string key) {
			return values.ContainsKey(key);
		}

		public JSONValue GetValue(string key) {
			JSONValue value;
			return values.TryGetValue(key, out value) ? value : null;
		}

		public string GetString(string key) {
			JSONValue value = GetValue(key);
			return value != null && value.Type == JSONValueType.String ? value.Str : null;
		}

		public double GetNumber(string key) {
			JSONValue value = GetValue(key);
			return value != null && value.Type == JSONValueType.Number ? value.Number : 0;
		}

		public bool GetBoolean(string key) {
			JSONValue value = GetValue(key);
			return value != null && value.Type == JSONValueType.Boolean && value.Boolean;
		}

		public JSONObject GetObject(string key) {
			JSONValue value = GetValue(key);
			return value != null ? value.Obj : null;
		}

		public JSONArray GetArray(string key) {
			JSONValue value = GetValue(key);
			return value != null ? value.Array : null;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() {
			foreach (string key in keys) {
				yield return new KeyValuePair<string, JSONValue>(key, values[key]);
			}
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal void Write(StringBuilder sb) {
			sb.Append('{');
			for (int i = 0; i < keys.Count; i++) {
				if (i > 0) {
					sb.Append(',');
				}
				JSONValue.WriteString(sb, keys[i]);
				sb.Append(':');
				values[keys[i]].Write(sb);
			}
			sb.Append('}');
		}

		public static JSONObject Parse(string text) {
			if (text == null) {
				return null;
			}
			try {
				Reader reader = new Reader(text);
				JSONObject obj = reader.ReadObject();
				reader.SkipSpace();
				if (reader.pos < text.Length) {
					throw reader.Fail("unexpected text after the object");
				}
				return obj;
			} catch (FormatException e) {
				JSONLogger.Error("JSONObject.Parse: " + e.Message);
				return null;
			}
		}

		private class Reader {
			private readonly string text;
			internal int pos;

			internal Reader(string text) {
				this.text = text;
			}

			internal FormatException Fail(string what) {
				return new FormatException(what + " at position " + pos);
			}

			internal void SkipSpace() {
				while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r')) {
					pos++;
				}
			}

			private char Peek() {
				SkipSpace();
				if (pos >= text.Length) {
					throw Fail("unexpected end of text");
				}
				return text[pos];
			}

			private void Expect(char c) {
				if (Peek() != c) {
					throw Fail("expected '" + c + "'");
				}
				pos++;
			}

			private bool Accept(char c) {
				if (Peek() != c) {
					return false;
				}
				pos++;
				return true;
			}

			internal JSONObject ReadObject() {
				JSONObject obj = new JSONObject();
				Expect('{');
				if (Accept('}')) {
					return obj;
				}
				do {
					if (Peek() != '"') {
						throw Fail("expected a string key");
					}
					string key = ReadString();
					Expect(':');
					obj.Add(key, ReadValue());
				} while (Accept(','));
				Expect('}');
				return obj;
			}

			private JSONArray ReadArray() {
				JSONArray array = new JSONArray();
				Expect('[');
				if (Accept(']')) {
					return array;
				}
				do {
					array.Add(ReadValue());
				} while (Accept(','));
				Expect(']');
				return array;
			}

			private JSONValue ReadValue() {
				char c = Peek();
				if (c == '{') {
					return ReadObject();
				} else if (c == '[') {
					return ReadArray();
				} else if (c == '"') {
					return ReadString();
				} else if (c == '-' || (c >= '0' && c <= '9')) {
					return ReadNumber();
				} else if (ReadWord("true")) {
					return true;
				} else if (ReadWord("false")) {
					return false;
				} else if (ReadWord("null")) {
					return new JSONValue(JSONValueType.Null);
				}
				throw Fail("unexpected character '" + c + "'");
			}

			private bool ReadWord(string word) {
				if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0) {
					return false;
				}
				pos += word.Length;
				return true;
			}

			private string ReadString() {
				StringBuilder sb = new StringBuilder();
				pos++;
				while (true) {
					if (pos >= text.Length) {
						throw Fail("unterminated string");
					}
					char c = text[pos++];
					if (c == '"') {
						return sb.ToString();
					} else if (c < ' ') {
						throw Fail("control character in string");
					} else if (c != '\\') {
						sb.Append(c);
						continue;
					}
					char e = pos < text.Length ? text[pos++] : '\0';
					switch (e) {
					case '"': case '\\': case '/': sb.Append(e); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						int code;
						if (pos + 4 > text.Length || !int.TryParse(text.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
							throw Fail("bad \\u escape");
						}
						sb.Append((char)code);
						pos += 4;
						break;
					default:
						throw Fail("bad escape");
					}
				}
			}

			private JSONValue ReadNumber() {
				int start = pos;
				if (text[pos] == '-') {
					pos++;
				}
				if (SkipDigits() == 0) {
					throw Fail("bad number");
				}
				if (pos < text.Length && text[pos] == '.') {
					pos++;
					if (SkipDigits() == 0) {
						throw Fail("bad number");
					}
				}
				if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E')) {
					pos++;
					if (pos < text.Length && (text[pos] == '+' || text[pos] == '-')) {
						pos++;
					}
					if (SkipDigits() == 0) {
						throw Fail("bad number");
					}
				}
				double number;
				if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number) || double.IsInfinity(number)) {
					throw Fail("number out of range");
				}
				return number;
			}

			private int SkipDigits() {
				int start = pos;
				while (pos < text.Length && text[pos] >= '0' && text[pos] <= '9') {
					pos++;
				}
				return pos - start;
			}
		}
	}
}
