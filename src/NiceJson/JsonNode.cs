/*
 * Holds the shared surface of the NiceJson tree: implicit operators wrap strings, ints, floats and
 * bools in JsonBasic, the explicit ones cast back through JsonBasic.ValueObject, and the string
 * indexer and ContainsKey forward to JsonObject. Parsing is recursive descent over one string and
 * one index that every Parse method takes by ref, reads from its current position and leaves just
 * past what it consumed. ParseValue picks the reader from the first non-whitespace character, and
 * ParseObject and ParseArray call back into it for each member, so nesting depth follows the
 * input.
 */
using System;
using System.Globalization;
using System.Text;

namespace NiceJson
{
    /// <summary>
    /// Base of every JSON value. Strings, ints, floats and bools convert to and from nodes, and
    /// ParseJsonString reads back whatever ToJsonString writes.
    /// </summary>
    [Serializable]
    public abstract class JsonNode
    {
        /// <summary>
        /// ParseValue matches these literals at the current index, so their spelling is the only
        /// accepted one.
        /// </summary>
        protected const string STRING_LITERAL_NULL = "null";
        protected const string STRING_LITERAL_TRUE = "true";
        protected const string STRING_LITERAL_FALSE = "false";

        public abstract string ToJsonString();

        /// <summary>
        /// Only objects have keys; on any other node this throws InvalidCastException.
        /// </summary>
        public JsonNode this[string key]
        {
            get
            {
                return ((JsonObject)this)[key];
            }
        }

        /// <summary>
        /// Like the indexer, this works only when the node is a JsonObject.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return ((JsonObject)this).ContainsKey(key);
        }

        /// <summary>
        /// These conversions let callers pass plain values where a node is expected, so
        /// array.Add(5) on a JsonArray wraps 5 in a JsonBasic.
        /// </summary>
        public static implicit operator JsonNode(string value)
        {
            return new JsonBasic(value);
        }

        public static implicit operator JsonNode(int value)
        {
            return new JsonBasic(value);
        }

        public static implicit operator JsonNode(float value)
        {
            return new JsonBasic(value);
        }

        public static implicit operator JsonNode(bool value)
        {
            return new JsonBasic(value);
        }

        /// <summary>
        /// A JSON null gives a null string. The node must be a JsonBasic holding a string.
        /// </summary>
        public static explicit operator string(JsonNode node)
        {
            return (string)((JsonBasic)node).ValueObject;
        }

        /// <summary>
        /// Parsed numbers are held as long (no fraction or exponent) or double, so the numeric
        /// conversions go through Convert.
        /// </summary>
        public static explicit operator int(JsonNode node)
        {
            // A parsed "3.7" is held as the double 3.7, and Convert.ToInt32 rounds it to 4 rather
            // than cutting it to 3.
            return Convert.ToInt32(((JsonBasic)node).ValueObject, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A parsed "2" is held as the long 2 and converts to 2f here.
        /// </summary>
        public static explicit operator float(JsonNode node)
        {
            return Convert.ToSingle(((JsonBasic)node).ValueObject, CultureInfo.InvariantCulture);
        }

        public static explicit operator bool(JsonNode node)
        {
            // A parsed number also converts: a long 0 gives false and any other number gives true.
            return Convert.ToBoolean(((JsonBasic)node).ValueObject, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Escapes quotes, backslashes and control characters, so the text can sit between double
        /// quotes in JSON.
        /// </summary>
        protected static string EscapeString(string value)
        {
            // Most characters copy through unchanged, so the input length is a close first
            // capacity.
            StringBuilder result = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': result.Append("\\\""); break;
                    case '\\': result.Append("\\\\"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            result.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Reads one JSON value: an object, an array, a string, a number, true, false or null (a
        /// JsonBasic holding null).
        /// </summary>
        public static JsonNode ParseJsonString(string jsonString)
        {
            // Only the first value is read; any characters after it are left unread.
            int index = 0;
            return ParseValue(jsonString, ref index);
        }

        private static JsonNode ParseValue(string json, ref int index)
        {
            SkipWhitespace(json, ref index);
            // Empty or all-whitespace input throws IndexOutOfRangeException here.
            char c = json[index];
            if (c == '{')
                return ParseObject(json, ref index);
            if (c == '[')
                return ParseArray(json, ref index);
            if (c == '"')
                return new JsonBasic(ParseString(json, ref index));
            // Only the four or five characters of the literal are compared, so whatever follows
            // them is left to the caller.
            if (string.CompareOrdinal(json, index, STRING_LITERAL_TRUE, 0, STRING_LITERAL_TRUE.Length) == 0)
            {
                index += STRING_LITERAL_TRUE.Length;
                return new JsonBasic(true);
            }
            if (string.CompareOrdinal(json, index, STRING_LITERAL_FALSE, 0, STRING_LITERAL_FALSE.Length) == 0)
            {
                index += STRING_LITERAL_FALSE.Length;
                return new JsonBasic(false);
            }
            if (string.CompareOrdinal(json, index, STRING_LITERAL_NULL, 0, STRING_LITERAL_NULL.Length) == 0)
            {
                index += STRING_LITERAL_NULL.Length;
                return new JsonBasic(null);
            }
            // Anything not matched above is read as a number.
            return ParseNumber(json, ref index);
        }

        private static JsonObject ParseObject(string json, ref int index)
        {
            JsonObject result = new JsonObject();
            index++;
            SkipWhitespace(json, ref index);
            // Handles "{}" and "{ }" before the member loop, which always expects a key.
            if (index < json.Length && json[index] == '}')
            {
                index++;
                return result;
            }
            while (true)
            {
                SkipWhitespace(json, ref index);
                // ParseString steps over one character as the opening quote and reads up to the
                // next unescaped quote.
                string key = ParseString(json, ref index);
                SkipWhitespace(json, ref index);
                // Steps over the single character between key and value, the colon in valid JSON.
                index++;
                result[key] = ParseValue(json, ref index);
                SkipWhitespace(json, ref index);
                if (index < json.Length && json[index] == ',')
                {
                    index++;
                    continue;
                }
                // Steps over the character that ended the members, the closing brace in valid
                // JSON.
                index++;
                return result;
            }
        }

        private static JsonArray ParseArray(string json, ref int index)
        {
            JsonArray result = new JsonArray();
            index++;
            SkipWhitespace(json, ref index);
            // Handles "[]" before the loop, which always expects at least one value.
            if (index < json.Length && json[index] == ']')
            {
                index++;
                return result;
            }
            while (true)
            {
                result.Add(ParseValue(json, ref index));
                SkipWhitespace(json, ref index);
                if (index < json.Length && json[index] == ',')
                {
                    index++;
                    continue;
                }
                index++;
                return result;
            }
        }

        /// <summary>
        /// Reads a quoted string starting at its opening quote and undoes the JSON escapes.
        /// </summary>
        private static string ParseString(string json, ref int index)
        {
            StringBuilder result = new StringBuilder();
            // Skips the opening quote.
            index++;
            while (true)
            {
                // A string with no closing quote runs off the end and throws
                // IndexOutOfRangeException.
                char c = json[index++];
                if (c == '"')
                    return result.ToString();
                if (c != '\\')
                {
                    result.Append(c);
                    continue;
                }
                char escaped = json[index++];
                switch (escaped)
                {
                    case 'b': result.Append('\b'); break;
                    case 'f': result.Append('\f'); break;
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    case 't': result.Append('\t'); break;
                    case 'u':
                        result.Append((char)int.Parse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        index += 4;
                        break;
                    // Covers \", \\ and \/, and any other escaped character comes through as
                    // itself.
                    default: result.Append(escaped); break;
                }
            }
        }

        private static JsonBasic ParseNumber(string json, ref int index)
        {
            int start = index;
            // Collects the longest run of number characters, so "-12.5e3," stops before the comma.
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
                index++;
            string number = json.Substring(start, index - start);
            // "12" is kept as the long 12, while "1.5" or "1e3" becomes a double.
            if (number.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0)
                return new JsonBasic(double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture));
            // An empty run, as when the value starts with a letter, throws FormatException, and a
            // value past the long range throws OverflowException.
            return new JsonBasic(long.Parse(number, NumberStyles.Integer, CultureInfo.InvariantCulture));
        }

        private static void SkipWhitespace(string json, ref int index)
        {
            // char.IsWhiteSpace accepts more than JSON's space, tab, CR and LF, so other Unicode
            // spaces are skipped as well.
            while (index < json.Length && char.IsWhiteSpace(json[index]))
                index++;
        }
    }
}
