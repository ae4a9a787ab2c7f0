/*
 * Holds one JSON scalar as an untyped object. Null, strings and bools get their JSON forms, and
 * any other value is written through Convert.ToString with the invariant culture.
 */
using System;
using System.Globalization;

namespace NiceJson
{
    [Serializable]
    public class JsonBasic : JsonNode
    {
        private object m_value;
        public JsonBasic(object value)
        {
            this.m_value = value;
        }

        public object ValueObject
        {
            get
            {
                return this.m_value;
            }
        }

        public override string ToString()
        {
            // Returns the raw value, with no JSON quotes or escaping.
            return Convert.ToString(m_value, CultureInfo.InvariantCulture);
        }

        public override string ToJsonString()
        {
            if (m_value == null)
                return STRING_LITERAL_NULL;
            // Only strings get quotes, so the string "5" is written quoted while the int 5 is
            // written bare.
            if (m_value is string)
            {
                return "\"" + EscapeString(m_value.ToString()) + "\"";
            }
            if (m_value is bool)
            {
                return (bool)m_value ? STRING_LITERAL_TRUE : STRING_LITERAL_FALSE;
            }
            // Numbers are written with a point whatever the system's culture.
            return Convert.ToString(m_value, CultureInfo.InvariantCulture);
        }
    }
}
