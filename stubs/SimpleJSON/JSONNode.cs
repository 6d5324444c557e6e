// Stand-in for SimpleJSON's node classes (JSONNode, JSONArray, JSONObject, JSONString, JSONNumber, JSONBool, JSONNull).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { Array = 1, Object = 2, String = 3, Number = 4, NullValue = 5, Boolean = 6, None = 7 }

    public abstract class JSONNode : IEnumerable
    {
        public abstract JSONNodeType Tag { get; }

        // Reading a key or index a node lacks gives a placeholder that turns into a real entry when written to.
        public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { } }
        /// <summary>
        /// Reading a key or index on a node that has no entries gives a placeholder here, whereas
        /// SimpleJSON's base indexers return null. So a chain such as node["a"]["b"] on a string
        /// node does not throw here as it does there.
        /// </summary>
        public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { } }

        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual bool IsNull { get { return false; } }
        public bool IsArray { get { return Tag == JSONNodeType.Array; } }
        public bool IsObject { get { return Tag == JSONNodeType.Object; } }
        public bool IsString { get { return Tag == JSONNodeType.String; } }
        public bool IsNumber { get { return Tag == JSONNodeType.Number; } }
        public bool IsBoolean { get { return Tag == JSONNodeType.Boolean; } }

        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) { Add(null, aItem); }
        public virtual JSONNode Remove(string aKey) { return null; }
        public virtual JSONNode Remove(int aIndex) { return null; }
        public virtual JSONNode Remove(JSONNode aNode) { return aNode; }
        public virtual bool HasKey(string aKey) { return false; }

        public virtual IEnumerable<JSONNode> Children { get { yield break; } }
        public virtual IEnumerable<string> Keys { get { yield break; } }
        public IEnumerator GetEnumerator() { return Children.GetEnumerator(); }

        public virtual double AsDouble
        {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }
        public virtual int AsInt { get { return (int)AsDouble; } set { AsDouble = value; } }
        public virtual float AsFloat { get { return (float)AsDouble; } set { AsDouble = value; } }
        public virtual long AsLong
        {
            // A value that is not an integer falls back to the double here, so "3.7" gives 3.
            // SimpleJSON's base AsLong gives 0 for any value that long.TryParse rejects.
            get { long v; return long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (long)AsDouble; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
        public virtual bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
            set { Value = value ? "true" : "false"; }
        }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONObject AsObject { get { return this as JSONObject; } }

        internal abstract void Write(StringBuilder sb);
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

        public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONString(s); }
        public static implicit operator JSONNode(double n) { return new JSONNumber(n); }
        public static implicit operator JSONNode(float n) { return new JSONNumber(n); }
        public static implicit operator JSONNode(int n) { return new JSONNumber(n); }
        public static implicit operator JSONNode(long n) { return new JSONNumber(n); }
        public static implicit operator JSONNode(bool b) { return new JSONBool(b); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
        public static implicit operator double(JSONNode d) { return d == null ? 0 : d.AsDouble; }
        public static implicit operator float(JSONNode d) { return d == null ? 0 : d.AsFloat; }
        public static implicit operator int(JSONNode d) { return d == null ? 0 : d.AsInt; }
        public static implicit operator long(JSONNode d) { return d == null ? 0L : d.AsLong; }
        public static implicit operator bool(JSONNode d) { return d == null ? false : d.AsBool; }

        // A JSON null and a missing entry both equal null; a string compares with the node's value.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a is JSONNull || a is JSONLazyCreator;
            bool bNull = ReferenceEquals(b, null) || b is JSONNull || b is JSONLazyCreator;
            if (aNull && bNull) return true;
            if (aNull || bNull) return false;
            // In SimpleJSON, == ends in Equals, which compares references, so a node never equals
            // a string there. Here a node equals a string when its Value matches, and Equals does
            // the same: a JSONString "ok" == "ok" is true.
            if (b is string) return a.Value == (string)b;
            return false;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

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
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("X4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static JSONNode Parse(string aJSON)
        {
            // A null string gives null here, whereas SimpleJSON's Parse reads the string's length
            // and so throws a NullReferenceException.
            if (aJSON == null) return null;
            var p = new Parser { s = aJSON };
            p.SkipWs();
            if (p.i >= aJSON.Length) return new JSONString("");
            return p.ParseValue();
        }

        private class Parser
        {
            public string s;
            public int i;

            public void SkipWs() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            Exception Error(string what) { return new Exception("JSON Parse: " + what + " at " + i); }

            public JSONNode ParseValue()
            {
                SkipWs();
                if (i >= s.Length) throw Error("unexpected end");
                char c = s[i];
                if (c == '{')
                {
                    var o = new JSONObject(); i++; SkipWs();
                    if (i < s.Length && s[i] == '}') { i++; return o; }
                    while (true)
                    {
                        SkipWs();
                        if (i >= s.Length || s[i] != '"') throw Error("expected key");
                        string key = ParseString();
                        SkipWs();
                        if (i >= s.Length || s[i] != ':') throw Error("expected ':'");
                        i++;
                        o[key] = ParseValue();
                        SkipWs();
                        if (i < s.Length && s[i] == ',') { i++; continue; }
                        if (i < s.Length && s[i] == '}') { i++; return o; }
                        throw Error("expected ',' or '}'");
                    }
                }
                if (c == '[')
                {
                    var a = new JSONArray(); i++; SkipWs();
                    if (i < s.Length && s[i] == ']') { i++; return a; }
                    while (true)
                    {
                        a.Add(ParseValue());
                        SkipWs();
                        if (i < s.Length && s[i] == ',') { i++; continue; }
                        if (i < s.Length && s[i] == ']') { i++; return a; }
                        throw Error("expected ',' or ']'");
                    }
                }
                if (c == '"') return new JSONString(ParseString());
                int start = i;
                while (i < s.Length && ",:]} \t\r\n".IndexOf(s[i]) < 0) i++;
                string tok = s.Substring(start, i - start);
                if (tok == "true") return new JSONBool(true);
                if (tok == "false") return new JSONBool(false);
                if (tok == "null") return new JSONNull();
                double d;
                if (double.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new JSONNumber(d);
                // A bare token that is not true, false, null or a number throws here. SimpleJSON
                // returns such a token as a JSONString, so input like {"a":abc} parses there but
                // not in this stub.
                throw Error("bad token '" + tok + "'");
            }

            string ParseString()
            {
                var sb = new StringBuilder();
                i++; // opening quote
                while (i < s.Length)
                {
                    char c = s[i++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (i >= s.Length) break;
                    char e = s[i++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (i + 4 > s.Length) throw Error("bad \\u escape");
                            sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                        default: sb.Append(e); break;
                    }
                }
                throw Error("unterminated string");
            }
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();
        public override JSONNodeType Tag { get { return JSONNodeType.Array; } }
        public override int Count { get { return list.Count; } }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= list.Count ? new JSONLazyCreator(this, null) : list[aIndex]; }
            set
            {
                if (ReferenceEquals(value, null)) value = new JSONNull();
                if (aIndex < 0 || aIndex >= list.Count) list.Add(value); else list[aIndex] = value;
            }
        }
        public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, null); } set { Add(value); } }

        public override void Add(string aKey, JSONNode aItem) { list.Add(aItem ?? new JSONNull()); }
        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= list.Count) return null;
            var n = list[aIndex]; list.RemoveAt(aIndex); return n;
        }
        public override JSONNode Remove(JSONNode aNode) { list.Remove(aNode); return aNode; }
        /// <summary>
        /// Children gives a copy here, so the array may be changed while it is looped over.
        /// SimpleJSON yields straight from its list, where such a change throws.
        /// </summary>
        public override IEnumerable<JSONNode> Children { get { return list.ToList(); } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int k = 0; k < list.Count; k++) { if (k > 0) sb.Append(','); list[k].Write(sb); }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();
        public override JSONNodeType Tag { get { return JSONNodeType.Object; } }
        public override int Count { get { return dict.Count; } }

        public override JSONNode this[string aKey]
        {
            get { JSONNode n; return dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
            set { dict[aKey] = value ?? new JSONNull(); }
        }
        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= dict.Count ? null : dict.ElementAt(aIndex).Value; }
            set { if (aIndex >= 0 && aIndex < dict.Count) dict[dict.ElementAt(aIndex).Key] = value ?? new JSONNull(); }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            dict[aKey ?? Guid.NewGuid().ToString()] = aItem ?? new JSONNull();
        }
        public override JSONNode Remove(string aKey)
        {
            JSONNode n; if (!dict.TryGetValue(aKey, out n)) return null;
            dict.Remove(aKey); return n;
        }
        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= dict.Count) return null;
            var kv = dict.ElementAt(aIndex); dict.Remove(kv.Key); return kv.Value;
        }
        public override JSONNode Remove(JSONNode aNode)
        {
            foreach (var kv in dict) if (ReferenceEquals(kv.Value, aNode)) { dict.Remove(kv.Key); break; }
            return aNode;
        }
        public override bool HasKey(string aKey) { return dict.ContainsKey(aKey); }
        /// <summary>
        /// A copy here as well, whereas SimpleJSON yields from the dictionary itself.
        /// </summary>
        public override IEnumerable<JSONNode> Children { get { return dict.Values.ToList(); } }
        public override IEnumerable<string> Keys { get { return dict.Keys.ToList(); } }
        public string[] AllKeys() { return dict.Keys.ToArray(); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key); sb.Append(':'); kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        private string data;
        public JSONString(string aData) { data = aData ?? ""; }
        public override JSONNodeType Tag { get { return JSONNodeType.String; } }
        public override string Value { get { return data; } set { data = value ?? ""; } }
        internal override void Write(StringBuilder sb) { WriteString(sb, data); }
    }

    public class JSONNumber : JSONNode
    {
        private double data;
        public JSONNumber(double aData) { data = aData; }
        public override JSONNodeType Tag { get { return JSONNodeType.Number; } }
        public override string Value
        {
            get { return data.ToString("R", CultureInfo.InvariantCulture); }
            set { double v; if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) data = v; }
        }
        public override double AsDouble { get { return data; } set { data = value; } }
        public override long AsLong { get { return (long)data; } set { data = value; } }
        internal override void Write(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONBool : JSONNode
    {
        private bool data;
        public JSONBool(bool aData) { data = aData; }
        public override JSONNodeType Tag { get { return JSONNodeType.Boolean; } }
        public override string Value { get { return data ? "true" : "false"; } set { bool v; if (bool.TryParse(value, out v)) data = v; } }
        public override bool AsBool { get { return data; } set { data = value; } }
        internal override void Write(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag { get { return JSONNodeType.NullValue; } }
        public override bool IsNull { get { return true; } }
        public override string Value { get { return "null"; } set { } }
        public override bool AsBool { get { return false; } set { } }
        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }

    // What a missing key or index reads as: Value "", IsNull true, equal to null, 0/false as numbers.
    // Writing into it (or asking it for an array/object) creates the entry in the node it came from.
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode node;
        private readonly string key;
        public JSONLazyCreator(JSONNode aNode, string aKey) { node = aNode; key = aKey; }
        public override JSONNodeType Tag { get { return JSONNodeType.None; } }
        public override bool IsNull { get { return true; } }

        private T Set<T>(T aVal) where T : JSONNode
        {
            if (node != null)
            {
                if (key == null) node.Add(aVal); else node.Add(key, aVal);
                node = null;
            }
            return aVal;
        }

        public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { Set(new JSONArray()).Add(value); } }
        public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { Set(new JSONObject()).Add(aKey, value); } }
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null) Set(new JSONArray()).Add(aItem); else Set(new JSONObject()).Add(aKey, aItem);
        }
        /// <summary>
        /// Reading AsDouble, AsInt, AsFloat, AsLong or AsBool on a missing entry gives 0 or false
        /// and adds nothing here. SimpleJSON's lazy creator also stores that default number or
        /// false into the parent when these are read.
        /// </summary>
        public override double AsDouble { get { return 0; } set { Set(new JSONNumber(value)); } }
        public override int AsInt { get { return 0; } set { Set(new JSONNumber(value)); } }
        public override float AsFloat { get { return 0; } set { Set(new JSONNumber(value)); } }
        public override long AsLong { get { return 0; } set { Set(new JSONNumber(value)); } }
        public override bool AsBool { get { return false; } set { Set(new JSONBool(value)); } }
        public override JSONArray AsArray { get { return Set(new JSONArray()); } }
        public override JSONObject AsObject { get { return Set(new JSONObject()); } }
        /// <summary>
        /// A missing entry writes nothing here, so its ToString is empty. SimpleJSON's lazy creator
        /// writes "null".
        /// </summary>
        internal override void Write(StringBuilder sb) { }
    }
}
