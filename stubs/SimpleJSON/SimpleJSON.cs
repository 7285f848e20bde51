// Stand-in for SimpleJSON (JSON parse/build library), written for this port from how the game's files
// call it: JSON.Parse, JSONNode indexers, As* readers, Value, Count, JSONArray/JSONObject building,
// implicit conversions, compact ToString. A missing key or index gives a node that equals null.
// Parsing hands on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Parses JSON text into a tree of nodes and writes such a tree back out as compact text.
    /// JSON.Parse hands the text to System.Text.Json, so malformed input throws that library's
    /// JsonException, not the plain Exception that SimpleJSON's own parser throws. A missing key or
    /// index gives a lazy node that compares equal to null. Writing through such a node, when it
    /// came from an object key, adds the value to that object.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(null, null); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(null, null); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count { get { return 0; } }

        public virtual bool IsNull { get { return false; } }

        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual void Add(JSONNode aItem)
        {
            Add(null, aItem);
        }

        public virtual double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
        }

        public virtual int AsInt { get { return (int)AsDouble; } }

        public virtual float AsFloat { get { return (float)AsDouble; } }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }

        public abstract void WriteTo(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? (JSONNode)new JSONNull() : new JSONString(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator double(JSONNode d)
        {
            return d == null ? 0 : d.AsDouble;
        }

        // Floats go through their shortest text so 0.1f prints as 0.1, not 0.100000001490116.
        public static implicit operator JSONNode(float n)
        {
            return new JSONNumber(double.Parse(n.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
        }

        public static implicit operator float(JSONNode d)
        {
            return d == null ? 0 : d.AsFloat;
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator int(JSONNode d)
        {
            return d == null ? 0 : d.AsInt;
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONBool(b);
        }

        // Missing nodes (lazy creators) and JSON null equal C# null, as in SimpleJSON.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            bool bNull = b == null || (b is JSONNode && ((JSONNode)b).IsNull);
            if (aNull && bNull)
                return true;
            return !ReferenceEquals(a, null) && a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static JSONNode Parse(string aJSON)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (var doc = JsonDocument.Parse(aJSON, options))
            {
                return FromElement(doc.RootElement);
            }
        }

        static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var p in e.EnumerateObject())
                        obj.Add(p.Name, FromElement(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (var item in e.EnumerateArray())
                        arr.Add(FromElement(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONString(e.GetString());
                case JsonValueKind.Number:
                    return new JSONNumber(e.GetDouble());
                case JsonValueKind.True:
                    return new JSONBool(true);
                case JsonValueKind.False:
                    return new JSONBool(false);
                default:
                    return new JSONNull();
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                // An index out of range gives a detached null node, so a write through it is lost;
                // SimpleJSON's array instead hands back a lazy node that adds to this array.
                if (aIndex < 0 || aIndex >= list.Count)
                    return new JSONLazyCreator(null, null);
                return list[aIndex];
            }
            set
            {
                if (value == null)
                    value = new JSONNull();
                if (aIndex < 0 || aIndex >= list.Count)
                    list.Add(value);
                else
                    list[aIndex] = value;
            }
        }

        public override int Count { get { return list.Count; } }

        public override IEnumerable<JSONNode> Children { get { return list.ToArray(); } }

        public override void Add(string aKey, JSONNode aItem)
        {
            list.Add(aItem == null ? new JSONNull() : aItem);
        }

        public override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                list[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && dict.TryGetValue(aKey, out node))
                    return node;
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= keys.Count)
                    return new JSONLazyCreator(null, null);
                return dict[keys[aIndex]];
            }
            set
            {
                if (aIndex >= 0 && aIndex < keys.Count)
                    dict[keys[aIndex]] = value == null ? new JSONNull() : value;
            }
        }

        public override int Count { get { return keys.Count; } }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                var result = new List<JSONNode>();
                foreach (var k in keys)
                    result.Add(dict[k]);
                return result;
            }
        }

        // A key already present is replaced in place; a null key gets a fresh unique one.
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null)
                aKey = Guid.NewGuid().ToString();
            if (!dict.ContainsKey(aKey))
                keys.Add(aKey);
            dict[aKey] = aItem == null ? new JSONNull() : aItem;
        }

        public override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                WriteString(sb, keys[i]);
                sb.Append(':');
                dict[keys[i]].WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        private string data;

        public JSONString(string aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data; }
            set { data = value; }
        }

        public override void WriteTo(StringBuilder sb)
        {
            WriteString(sb, data);
        }
    }

    public class JSONNumber : JSONNode
    {
        private double data;

        public JSONNumber(double aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data.ToString("R", CultureInfo.InvariantCulture); }
            set
            {
                double v;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    data = v;
            }
        }

        public override double AsDouble { get { return data; } }

        public override void WriteTo(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONBool : JSONNode
    {
        private bool data;

        public JSONBool(bool aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data ? "true" : "false"; }
            // Text that is neither "true" nor "false" turns the value false here, because TryParse
            // writes false into the field when it fails; SimpleJSON leaves the value as it was.
            set { bool.TryParse(value, out data); }
        }

        public override double AsDouble { get { return data ? 1 : 0; } }

        public override void WriteTo(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    /// <summary>
    /// Value reads as "" here, through the base property, so a JSON null read as a string gives an
    /// empty string; SimpleJSON's null node gives the text "null".
    /// </summary>
    public class JSONNull : JSONNode
    {
        public override bool IsNull { get { return true; } }

        public override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }

    // What a missing key or index gives: equals null, reads as "" / 0 / empty array. Reading AsArray
    // or adding to it creates the array in the object it came from (SimpleJSON's lazy creation).
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode node;
        private readonly string key;

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            node = aNode;
            key = aKey;
        }

        private T Set<T>(T aVal) where T : JSONNode
        {
            if (!ReferenceEquals(node, null))
                node.Add(key, aVal);
            node = null;
            return aVal;
        }

        public override bool IsNull { get { return true; } }

        /// <summary>
        /// Only the string indexer is lazy in this stub. An int index on a missing node goes to the
        /// base indexer, so a read gives a detached null node and a write is dropped; SimpleJSON
        /// creates an array in the parent in that case.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { Set(new JSONObject()).Add(aKey, value); }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null)
                Set(new JSONArray()).Add(aItem);
            else
                Set(new JSONObject()).Add(aKey, aItem);
        }

        public override JSONArray AsArray { get { return Set(new JSONArray()); } }

        public override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
