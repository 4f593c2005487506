using System.Globalization;
using System.Text;

namespace MiteRa.JSON
{
    /// <summary>
    /// Represents a JSON node.
    /// </summary>
    public sealed class JSONVariant : IJSONSerializable
    {
        #region Internal members

        /// <summary>
        /// The data type of the node.
        /// </summary>
        private JSONVariantType type;

        /// <summary>
        /// The boolean value.
        /// </summary>
        private bool booleanValue;

        /// <summary>
        /// The string value.
        /// </summary>
        private string stringValue;

        /// <summary>
        /// The number value.
        /// </summary>
        private double numberValue;

        /// <summary>
        /// The array value.
        /// </summary>
        private JSONArray arrayValue;

        /// <summary>
        /// The object value.
        /// </summary>
        private JSONObject objectValue;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a null JSON node.
        /// </summary>
        internal JSONVariant()
        {
            // A default node is Null, and Stringify writes it as "null".
            this.type = JSONVariantType.Null;
        }

        /// <summary>
        /// Constructs a new JSON node from a boolean.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(bool value)
        {
            this.type = JSONVariantType.Boolean;
            this.booleanValue = value;
        }

        /// <summary>
        /// Constructs a new JSON node from an integer.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(short value)
        {
            this.type = JSONVariantType.Number;
            // Every integer type is stored as a double, so longs beyond 2^53 lose precision. For
            // example, 9007199254740993 is held as 9007199254740992.
            this.numberValue = value;
        }

        /// <summary>
        /// Constructs a new JSON node from an integer.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(int value)
        {
            this.type = JSONVariantType.Number;
            this.numberValue = value;
        }

        /// <summary>
        /// Constructs a new JSON node from an integer.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(long value)
        {
            this.type = JSONVariantType.Number;
            this.numberValue = value;
        }

        /// <summary>
        /// Constructs a new JSON node from a float.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(float value)
        {
            this.type = JSONVariantType.Number;
            // The float is widened as is, so its rounding error carries over. For example, 0.1f is
            // held as about 0.1000000015.
            this.numberValue = value;
        }

        /// <summary>
        /// Constructs a new JSON node from a double value.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(double value)
        {
            this.type = JSONVariantType.Number;
            this.numberValue = value;
        }

        /// <summary>
        /// Constructs a new JSON node from a string.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(string value)
        {
            this.type = JSONVariantType.String;
            this.stringValue = value;
        }

        /// <summary>
        /// Constructs a new JSON node from an array.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(JSONArray value)
        {
            this.type = JSONVariantType.Array;
            this.arrayValue = value;
        }

        /// <summary>
        /// Constructs a new JSON node from an object.
        /// </summary>
        /// <param name="value">The value of the JSON node.</param>
        internal JSONVariant(JSONObject value)
        {
            this.type = JSONVariantType.Object;
            this.objectValue = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts a string to a JSONVariant.
        /// </summary>
        /// <param name="input">The string to convert.</param>
        /// <returns>The value of the specified string.</returns>
        public static JSONVariant Parse(string input)
        {
            // Parsing is handled entirely by JSONParser.
            return JSONParser.Parse(input);
        }

        /// <summary>
        /// Converts the JSON node to a string.
        /// </summary>
        /// <returns>The string representing the JSON node.</returns>
        public override string ToString()
        {
            return Stringify();
        }

        /// <summary>
        /// Converts the JSON node to a string, using the specified indentation options.
        /// </summary>
        /// <param name="indent">If true, uses a human-readable representation for the indentation; false for a denser representation.</param>
        /// <param name="level">The indentation level to start at.</param>
        /// <param name="padCharacter">The pad character used to indent the JSON object.</param>
        /// <returns>The string representing the JSON node.</returns>
        public string Stringify(bool indent = false, int level = 0, char padCharacter = '\t')
        {
            // Array and Object nodes pass the same indent, level and pad character on to their own
            // Stringify.
            switch (this.Type)
            {
                case JSONVariantType.Boolean:
                    return this.booleanValue ? "true" : "false";

                case JSONVariantType.Number:
                    // The en-US culture keeps '.' as the decimal separator whatever the device
                    // locale. For example, 1.5 stays "1.5" rather than "1,5". A new culture object
                    // is created on every call.
                    return this.numberValue.ToString(CultureInfo.CreateSpecificCulture("en-US"));

                case JSONVariantType.String:
                    return Quote(this.stringValue);

                case JSONVariantType.Array:
                    return this.arrayValue.Stringify(indent, level, padCharacter);

                case JSONVariantType.Object:
                    return this.objectValue.Stringify(indent, level, padCharacter);

                // Any unexpected type value falls through to the Null case.
                default:
                case JSONVariantType.Null:
                    return "null";
            }
        }

        /// <summary>
        /// Places the text between double quotes, escaping quotes, backslashes and control characters.
        /// </summary>
        internal static string Quote(string value)
        {
            var builder = new StringBuilder("\"");
            foreach (char c in value ?? string.Empty)
            {
                builder.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? string.Format("\\u{0:x4}", (int)c) : c.ToString());
            }
            return builder.Append('"').ToString();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the data type of this JSON node.
        /// </summary>
        public JSONVariantType Type
        {
            get
            {
                return this.type;
            }
        }

        #endregion

        #region Conversion Operators

        /// <summary>
        /// Converts a JSON node to a boolean.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The boolean value of the JSON node.</returns>
        public static implicit operator bool(JSONVariant variant)
        {
            // Each conversion throws InvalidCastException on a type mismatch rather than
            // converting between types. A null variant throws NullReferenceException here.
            if (variant.Type != JSONVariantType.Boolean)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain a boolean.");
            }

            return variant.booleanValue;
        }

        /// <summary>
        /// Converts a JSON node to an integer.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The integer value of the JSON node.</returns>
        public static implicit operator short(JSONVariant variant)
        {
            if (variant.Type != JSONVariantType.Number)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain a number.");
            }

            // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. Values outside the
            // short range give an unspecified result.
            return (short) variant.numberValue;
        }

        /// <summary>
        /// Converts a JSON node to an integer.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The integer value of the JSON node.</returns>
        public static implicit operator int(JSONVariant variant)
        {
            if (variant.Type != JSONVariantType.Number)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain a number.");
            }

            // This truncates toward zero like the short conversion. Values outside the int range
            // give an unspecified result.
            return (int) variant.numberValue;
        }

        /// <summary>
        /// Converts a JSON node to an integer.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The integer value of the JSON node.</returns>
        public static implicit operator long(JSONVariant variant)
        {
            if (variant.Type != JSONVariantType.Number)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain a number.");
            }

            // This truncates toward zero. Precision is already limited to the 53 bits of the
            // stored double.
            return (long) variant.numberValue;
        }


        /// <summary>
        /// Converts a JSON node to a float.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The float value of the JSON node.</returns>
        public static implicit operator float(JSONVariant variant)
        {
            if (variant.Type != JSONVariantType.Number)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain a number.");
            }

            // Narrowing to float keeps only about 7 significant digits.
            return (float)variant.numberValue;
        }

        /// <summary>
        /// Converts a JSON node to a double.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The double value of the JSON node.</returns>
        public static implicit operator double(JSONVariant variant)
        {
            if (variant.Type != JSONVariantType.Number)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain a number.");
            }

            return variant.numberValue;
        }

        /// <summary>
        /// Converts a JSON node to a string.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The string value of the JSON node.</returns>
        public static implicit operator string(JSONVariant variant)
        {
            if (variant.Type != JSONVariantType.String)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain a string.");
            }

            return variant.stringValue;
        }

        /// <summary>
        /// Converts a JSON node to an array.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The array value of the JSON node.</returns>
        public static implicit operator JSONArray(JSONVariant variant)
        {
            if (variant.Type != JSONVariantType.Array)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain an array.");
            }

            // This returns the stored instance, so changes made through it affect this node.
            return variant.arrayValue;
        }

        /// <summary>
        /// Converts a JSON node to an object.
        /// </summary>
        /// <param name="variant">The JSON node to convert.</param>
        /// <returns>The object value of the JSON node.</returns>
        public static implicit operator JSONObject(JSONVariant variant)
        {
            if (variant.Type != JSONVariantType.Object)
            {
                throw new System.InvalidCastException("This JSONVariant does not contain an object.");
            }

            // This returns the stored instance, so changes made through it affect this node.
            return variant.objectValue;
        }
        #endregion
    }
}
