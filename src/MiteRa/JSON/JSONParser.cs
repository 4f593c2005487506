using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MiteRa.JSON
{
	internal static class JSONParser
	{
		/// <summary>
		/// Strict JSON number syntax: leading zeros such as 01 and a bare trailing dot such as 1.
		/// are rejected, while 1E5 passes because the case is ignored.
		/// </summary>
		private static readonly Regex NUMBER_REGEX = new Regex("^-?(0|[1-9]\\d*)(\\.\\d+)?(e(\\+|-)?\\d+)?$", RegexOptions.IgnoreCase);

		internal static JSONVariant Parse(string input)
		{
			// Surrounding whitespace is ignored, so " true " parses as true.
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
			// Only null, true, false and numbers are parsed here; strings, arrays and objects
			// reach this throw.
			throw new Exception("Malformed JSON input string");
		}
	}
}
