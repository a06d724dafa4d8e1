// Stands in for SimpleJSON, the one-file JSON library, with only what JsonReader and JSONExtention call.
// The parsing itself is handed on to Newtonsoft.Json, whose tokens are turned into these nodes.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            return JSONNode.From(JToken.Parse(text));
        }
    }

    public class JSONNode
    {
        public string Value { get; protected set; }

        /// <summary>The member named key, null when there is none</summary>
        public virtual JSONNode this[string key] { get { return null; } }

        public JSONObject AsObject { get { return this as JSONObject; } }
        public JSONArray AsArray { get { return this as JSONArray; } }

        public static implicit operator string(JSONNode node)
        {
            return node?.Value;
        }

        internal static JSONNode From(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return new JSONObject(((JObject)token).Properties().ToDictionary(p => p.Name, p => From(p.Value)));
                case JTokenType.Array: return new JSONArray(token.Select(From).ToList());
                case JTokenType.Integer:
                case JTokenType.Float: return new JSONNumber { Value = token.ToString() };
                default: return new JSONNode { Value = token.ToString() };
            }
        }
    }

    public class JSONObject : JSONNode
    {
        readonly Dictionary<string, JSONNode> members;

        internal JSONObject(Dictionary<string, JSONNode> members)
        {
            this.members = members;
        }

        public override JSONNode this[string key]
        {
            // A missing key gives plain null in this stub, unlike SimpleJSON, whose JSONObject
            // returns a lazy placeholder node that only compares equal to null.
            get { return members.TryGetValue(key, out JSONNode node) ? node : null; }
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        readonly List<JSONNode> items;

        internal JSONArray(List<JSONNode> items)
        {
            this.items = items;
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class JSONNumber : JSONNode
    {
    }
}
