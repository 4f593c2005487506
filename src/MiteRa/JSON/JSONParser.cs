/*
 * Turns JSON text into a JSONVariant tree by recursive descent over a position index shared by
 * reference. Parse handles the top level: literals and numbers are matched against the whole
 * trimmed text, while strings, arrays and objects go to ParseValue and must consume the entire
 * input. ParseValue recurses into containers and hands bare tokens back to Parse; Skip and Expect
 * step over whitespace and punctuation. Any syntax error throws a plain Exception.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace MiteRa.JSON
{
	internal static class JSONParser
	{
		/// <summary>
		/// Follows the JSON number grammar: -0.5e+3 matches while 01 and .5 do not; IgnoreCase lets
		/// E through as well as e.
		/// </summary>
		private static readonly Regex NUMBER_REGEX = new Regex("^-?(0|[1-9]\\d*)(\\.\\d+)?(e(\\+|-)?\\d+)?$", RegexOptions.IgnoreCase);

		internal static JSONVariant Parse(string input)
		{
			var trimmedInput = input.Trim();
			if(trimmedInput == "null")
			{
				return new JSONVariant(); // null
			}
			else if(trimmedInput == "true")
			{
				return new JSONVariant(true);
			}
			else if(trimmedInput == "false")
			{
				return new JSONVariant(false);
			}
			else if(NUMBER_REGEX.IsMatch(trimmedInput))
			{
				// double or int
				return new JSONVariant(double.Parse(trimmedInput, CultureInfo.InvariantCulture));
			}
			else if(trimmedInput.Length > 0 && "\"[{".IndexOf(trimmedInput[0]) >= 0)
			{
				// A string, array or object must span the whole input.
				var position = 0;
				// Leftover text after the value leaves position short of the end; for example, [1]
				// x falls through to the throw.
				var value = ParseValue(trimmedInput, ref position);
				if(position == trimmedInput.Length)
				{
					return value;
				}
			}
			// Also reached for empty or whitespace-only input and for any token that is not a
			// literal, number or container.
			throw new Exception("Malformed JSON input string");
		}

		private static JSONVariant ParseValue(string input, ref int position)
		{
			if(Skip(input, ref position, '['))
			{
				var array = new JSONArray();
				if(!Skip(input, ref position, ']'))
				{
					do
					{
						// Add has no overload taking a JSONVariant, so a null slot is reserved
						// first and then overwritten with the parsed value.
						array.AddNull();
						array[array.Length - 1] = ParseValue(input, ref position);
					} while(Skip(input, ref position, ','));
					// A trailing comma such as [1,] fails: the next ParseValue reads an empty
					// token before the bracket, and Parse throws on it.
					Expect(input, ref position, ']');
				}
				return new JSONVariant(array);
			}
			else if(Skip(input, ref position, '{'))
			{
				var obj = new JSONObject();
				if(!Skip(input, ref position, '}'))
				{
					do
					{
						// Keys must be quoted strings; this consumes the opening quote, which
						// ParseString expects to be gone already.
						Expect(input, ref position, '"');
						var key = ParseString(input, ref position);
						Expect(input, ref position, ':');
						obj[key] = ParseValue(input, ref position);
					} while(Skip(input, ref position, ','));
					Expect(input, ref position, '}');
				}
				return new JSONVariant(obj);
			}
			else if(Skip(input, ref position, '"'))
			{
				return new JSONVariant(ParseString(input, ref position));
			}
			// Anything else runs to the next delimiter and must be null, true, false or a number.
			var start = position;
			// Whitespace also ends a token, so [tru e] yields the token tru, which fails every
			// literal check and throws.
			while(position < input.Length && ",:]}".IndexOf(input[position]) < 0 && !char.IsWhiteSpace(input[position]))
			{
				position++;
			}
			// The token cannot start with a quote or bracket, because those branches run first, so
			// Parse treats it only as a literal or number.
			return Parse(input.Substring(start, position - start));
		}

		// Reads the rest of a string whose opening quote is consumed, up to and past its closing quote.
		private static string ParseString(string input, ref int position)
		{
			var builder = new StringBuilder();
			while(position < input.Length && input[position] != '"')
			{
				var c = input[position++];
				int code;
				// Simple escapes map by position between two parallel strings: \n finds n at index
				// 5 of the first and takes the newline at index 5 of the second.
				if(c == '\\' && position < input.Length && "\"\\/bfnrt".IndexOf(input[position]) >= 0)
				{
					c = "\"\\/\b\f\n\r\t"["\"\\/bfnrt".IndexOf(input[position++])];
				}
				else if(c == '\\' && position + 5 <= input.Length && input[position] == 'u' && int.TryParse(input.Substring(position + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
				{
					c = (char)code;
					position += 5;
				}
				else if(c == '\\' || c < ' ')
				{
					// Any other backslash and any raw control character below space is rejected.
					throw new Exception("Malformed JSON input string");
				}
				builder.Append(c);
			}
			// Running out of input before a closing quote makes Expect throw.
			Expect(input, ref position, '"');
			return builder.ToString();
		}

		// Skips whitespace, then consumes the given character if it comes next.
		private static bool Skip(string input, ref int position, char expected)
		{
			// Whitespace is skipped here, so every Skip and Expect accepts spaces before the
			// expected character.
			while(position < input.Length && char.IsWhiteSpace(input[position]))
			{
				position++;
			}
			if(position < input.Length && input[position] == expected)
			{
				position++;
				return true;
			}
			return false;
		}

		private static void Expect(string input, ref int position, char expected)
		{
			if(!Skip(input, ref position, expected))
			{
				throw new Exception("Malformed JSON input string");
			}
		}
	}
}
