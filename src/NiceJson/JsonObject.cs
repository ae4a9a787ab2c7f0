/*
 * JSON object node backed by a Dictionary from key to child node. Its members forward to that
 * dictionary, and ToJsonString serializes the object by asking each child for its own JSON text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NiceJson
{
    [Serializable]
    public class JsonObject : JsonNode, IEnumerable
    {
        private Dictionary<string, JsonNode> m_dictionary = new Dictionary<string, JsonNode>();

        public Dictionary<string, JsonNode>.KeyCollection Keys
        {
            get
            {
                return this.m_dictionary.Keys;
            }
        }

        public Dictionary<string, JsonNode>.ValueCollection Values
        {
            get
            {
                return this.m_dictionary.Values;
            }
        }

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException, while setting a key adds it or
        /// replaces its node.
        /// </summary>
        public JsonNode this[string key]
        {
            get
            {
                return this.m_dictionary[key];
            }
            set
            {
                this.m_dictionary[key] = (JsonNode)value;
            }
        }

        /// <summary>
        /// Unlike the indexer, Add throws ArgumentException when the key is already present.
        /// </summary>
        public void Add(string key, JsonNode value)
        {
            this.m_dictionary.Add(key, (JsonNode)value);
        }

        public bool Remove(string key)
        {
            return this.m_dictionary.Remove(key);
        }

        public bool ContainsKey(string key)
        {
            return this.m_dictionary.ContainsKey(key);
        }

        public bool ContainsValue(JsonNode value)
        {
            return this.m_dictionary.ContainsValue((JsonNode)value);
        }

        public void Clear()
        {
            this.m_dictionary.Clear();
        }

        public int Count
        {
            get
            {
                return this.m_dictionary.Count;
            }
        }

        /// <summary>
        /// Yields each entry as a boxed KeyValuePair&lt;string, JsonNode&gt;, so callers must cast
        /// it to read the key and node.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (var jsonKeyValue in m_dictionary)
                yield return jsonKeyValue;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToJsonString()
        {
            if (this.m_dictionary == null)
                return STRING_LITERAL_NULL;

            string result = string.Empty;
            result += "{";
            // Entries come out in the dictionary's enumeration order, which is not guaranteed to
            // match insertion order.
            foreach (var key in this.m_dictionary.Keys)
            {
                result += "\"" + EscapeString(key) + "\"" + ":";
                // A null child is written as the null literal instead of being called.
                if (m_dictionary[key] != null)
                    result += m_dictionary[key].ToJsonString();
                else
                    result += STRING_LITERAL_NULL;
                result += ",";
            }
            // Every entry adds a trailing comma, so the last one is cut. For example, keys a -> 1
            // and b -> "x" give {"a":1,"b":"x"}, and an empty object leaves no comma and gives {}.
            if (result[result.Length - 1] == ',')
                result = result.Substring(0, result.Length - 1);
            result += "}";
            return result;
        }
    }
}
