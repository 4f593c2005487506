/*
 * Static text helpers that share precompiled regexes. They convert a few HTML formatting tags to
 * Unity rich-text tags, word-wrap by visible character count, and map SystemLanguage values to
 * two-letter codes. They also strip block comments from JSON, reverse strings, hex-encode bytes
 * and check email syntax. Each method works only on its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;

namespace MiteRa.CommonTools
{
    public class StringTools
	{
		/// <summary>
		/// Group 1 is the tag name, which the \1 backreference requires again in the closing tag;
		/// group 2 holds the attributes and group 3 the lazily matched inner text.
		/// </summary>
		private static Regex htmlTagRegex = new Regex(@"<(font|strong|em)(\s[^>]+)?>(.*?)</\1>", RegexOptions.IgnoreCase);
		private static Regex colorRegex = new Regex(@"color=""([^""]+)""", RegexOptions.IgnoreCase);
		private static Regex sizeRegex = new Regex(@"size=""([^""]+)""", RegexOptions.IgnoreCase);

        /// <summary>
        /// This function converts HTML tags to Unity specific tags
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <returns>Converted text</returns>
        public static string ConvertHTMLToUnityFormat(string text)
        {
            Match match = htmlTagRegex.Match(text);
            // After each replacement the scan restarts on the rewritten text, so elements still
            // inside a converted element's content are handled on later passes.
            while (match.Success)
            {
                String value;
                // An element with no inner text is dropped entirely, tags included.
                if (match.Groups[3].Captures[0].Value == String.Empty)
                {
                    value = String.Empty;
                }
                else
                {
                    value = match.Value;
                    String tag = match.Groups[1].Captures[0].Value.ToLower();
                    switch (tag)
                    {
                        case "strong":
                        case "em":
                            var newTag = tag == "em" ? "i" : "b";
                            var pattern = String.Format(@"<(/?){0}>", tag);

                            // Rewrites both the opening and the closing tag, with $1 keeping the
                            // optional slash: <strong>x</strong> becomes <b>x</b>.
                            value = Regex.Replace(value, pattern, String.Format("<$1{0}>", newTag), RegexOptions.IgnoreCase); ;
                            break;
                        case "font":
                            Match colorMatch = colorRegex.Match(match.Groups[2].Value);
                            String tagStart = string.Empty;
                            String tagEnd = string.Empty;

                            if (colorMatch.Success)
                            {
                                tagStart += String.Format("<color=\"{0}\">", colorMatch.Groups[1].Captures[0].Value);
                                // Closing tags are prepended so they close in reverse order:
                                // color="red" and size="12" around Hi give
                                // <color="red"><size="12">Hi</size></color>; a font with neither
                                // attribute leaves only its text.
                                tagEnd = "</color>" + tagEnd;
                            }

                            Match sizeMatch = sizeRegex.Match(match.Groups[2].Value);
                            if (sizeMatch.Success)
                            {
                                tagStart += String.Format("<size=\"{0}\">", sizeMatch.Groups[1].Captures[0].Value);
                                tagEnd = "</size>" + tagEnd;
                            }

                            value = tagStart + match.Groups[3].Captures[0].Value + tagEnd;
                            break;
                    }
                }
                text = text.Substring(0, match.Index) + value + text.Substring(match.Index + match.Length);
                match = htmlTagRegex.Match(text);
            }

            return text;
        }

        /// <summary>
        /// Matches a word made only of a one-character tag, such as &lt;b&gt; or &lt;i&gt;; such
        /// words are appended without counting toward the line length.
        /// </summary>
        private static Regex tagRegex = new Regex("^<[^>]>$");
		public static string SplitInLines(string text, int nbCharsPerLine) {
			// Text shorter than the limit is returned as it is, even if it contains newlines.
			if (text.Length < nbCharsPerLine) {
				return text;
			}
			string[] lines = text.Split ('\n');
			List<string> newLines = new List<string>();

			for (int i = 0; i < lines.Length; i++) {
				
				string[] words = lines[i].Split(' ');
				string currentLine = string.Empty;

				int letterCount = 0;
				foreach(string word in words) {
					if (tagRegex.IsMatch (word)) {
						currentLine = currentLine + " " + word;
					} else {
						// Length is measured with tags stripped, so <b>bold</b> counts 4.
						string noTagWord = Regex.Replace (word, "<.+?>", string.Empty);
						int wordCount = noTagWord.Length;
						// With nbCharsPerLine 8, "hello world" counts 5 for hello, then 5 + 5 = 10
						// > 8, so hello is closed off and world starts a new line.
						if (letterCount + wordCount > nbCharsPerLine) {
							newLines.Add (currentLine);
							currentLine = word;
							letterCount = wordCount;
						} else if (currentLine == string.Empty) {
							currentLine = word;
							letterCount = wordCount;
						} else {
							currentLine = currentLine + " " + word;
							letterCount += wordCount + 1;
						}
					}
				}
				// An empty input line leaves currentLine empty, so blank lines are dropped from
				// the output.
				if (currentLine != string.Empty) {
					newLines.Add (currentLine);
				}
			}

			return String.Join ("\n", newLines.ToArray());
		}

		// Returns a string!
		public static string SystemToISOLanguage (SystemLanguage lang, string defaultValue = "en") {
			// Explicit cases return fixed codes; any other value except Unknown falls to the
			// lowercased first two letters of its enum name, so French gives "fr", while Unknown
			// returns defaultValue.
			switch (lang) {
			case SystemLanguage.Basque:
				return "eu";
			case SystemLanguage.Bulgarian:
				return "bg";
			case SystemLanguage.Chinese:
				return "zh";
			case SystemLanguage.Czech:
				return "cs";
			case SystemLanguage.Dutch:
				return "nl";
			case SystemLanguage.Estonian:
				return "et";
			case SystemLanguage.Faroese:
				return "fo";
			case SystemLanguage.German:
				return "de";
			case SystemLanguage.Greek:
				return "el";
			case SystemLanguage.Icelandic:
				return "is";
			case SystemLanguage.Indonesian:
				return "id";
			case SystemLanguage.Japanese:
				return "ja";
			case SystemLanguage.Latvian:
				return "lv";
			case SystemLanguage.Lithuanian:
				return "lt";
			case SystemLanguage.Polish:
				return "pl";
			case SystemLanguage.Portuguese:
				return "pt";
			case SystemLanguage.SerboCroatian:
				return "sr";
			case SystemLanguage.Slovak:
				return "sk";
			case SystemLanguage.Slovenian:
				return "sl";
			case SystemLanguage.Spanish:
				return "es";
			case SystemLanguage.Swedish:
				return "sv";
			case SystemLanguage.Turkish:
				return "tr";
			case SystemLanguage.Unknown:
				return defaultValue;
			default:
				return lang.ToString().ToLower().Substring(0, 2);
			}
		}


        private static Regex jsonCommentRegex = new Regex(@"/\*(.|\s)+?\*/");
        public static string CleanupJSONComments(string json)
        {
            return jsonCommentRegex.Replace(json, String.Empty);
        }

        public static string ReverseString(string source)
        {
            char[] array = source.ToCharArray();
            Array.Reverse(array);
            return new string(array);
        }

        /// <summary>
        /// Lookup of all 256 byte values as two uppercase hex digits: byte 10 maps to "0A", so
        /// ToHex of {10, 255} is "0AFF".
        /// </summary>
        static string[] HexTbl = Enumerable.Range(0, 256).Select(v => v.ToString("X2")).ToArray();

        public static string ToHex(byte[] array)
        {
            StringBuilder s = new StringBuilder(array.Length * 2);
            foreach (var v in array)
                s.Append(HexTbl[v]);
            return s.ToString();
        }

        public static bool IsValidEmail (string strIn)
        {
            return Regex.IsMatch(strIn, @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])+$");
        }
    }
}
