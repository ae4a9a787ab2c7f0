using System;
using System.Collections;
using System.Collections.Generic;

namespace NiceJson
{
    /// <summary>
    /// An ordered list of nodes, enumerated as JsonNode so LINQ works over it.
    /// </summary>
    [Serializable]
    public class JsonArray : JsonNode, IEnumerable<JsonNode>
    {
        private List<JsonNode> m_list = new List<JsonNode>();

        public void Add(JsonNode value)
        {
            this.m_list.Add(value);
        }

        public IEnumerator<JsonNode> GetEnumerator()
        {
            return this.m_list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToJsonString()
        {
            // Written like JsonObject: each item gets a trailing comma and the last one is
            // stripped, so an empty array stays "[]".
            string result = "[";
            foreach (JsonNode node in this.m_list)
            {
                result += node.ToJsonString() + ",";
            }
            if (result[result.Length - 1] == ',')
                result = result.Substring(0, result.Length - 1);
            result += "]";
            return result;
        }
    }
}
