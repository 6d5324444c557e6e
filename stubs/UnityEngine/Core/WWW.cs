// Stand-in for UnityEngine.WWW and JsonUtility. WWW reads files (file://, jar:file://, plain paths)
// and fetches http(s) from this machine only, on a worker; callers see the result on the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace UnityEngine
{
    [Obsolete("Use UnityWebRequest")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    var path = FilePath(url);
                    if (path != null) m_Bytes = File.ReadAllBytes(path);
                    else if (!IsLocalHost(url)) { Debug.Log("[network] blocked (not this machine): " + url); m_Error = "Cannot resolve destination host"; }
                    else
                    {
                        var resp = await s_Http.GetAsync(url);
                        m_Bytes = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception e) { m_Error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message; }
                Engine.MainContext?.Post(_ => m_Done = true, null);
                if (Engine.MainContext == null) m_Done = true;
            });
        }

        static string FilePath(string url)
        {
            if (url.StartsWith("jar:file://")) url = url.Substring(4);
            if (url.StartsWith("file://")) return Uri.UnescapeDataString(url.Substring(7));
            if (url.StartsWith("/") || (url.Length > 2 && url[1] == ':')) return url; // Android's streamingAssetsPath is a URL; a plain path reads as a file
            return null;
        }
        static bool IsLocalHost(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) return false;
            if (u.IsLoopback) return true;
            var server = Environment.GetEnvironmentVariable("APP_SERVER_URL");
            return !string.IsNullOrEmpty(server) && Uri.TryCreate(server, UriKind.Absolute, out var s) && s.Host == u.Host && (s.IsLoopback || s.Host == Environment.MachineName);
        }

        public override bool keepWaiting => !m_Done;
        public bool isDone => m_Done;
        /// <summary>
        /// Progress jumps straight from 0 to 1 when the worker finishes; Unity's WWW reports
        /// partial download progress in between.
        /// </summary>
        public float progress => m_Done ? 1f : 0f;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public int bytesDownloaded => bytes.Length;
        /// <summary>
        /// Each call gives a new, empty dictionary, unlike Unity, which gives the headers of the
        /// response.
        /// </summary>
        public Dictionary<string, string> responseHeaders => new Dictionary<string, string>();
        /// <summary>
        /// Disposing does nothing here; in Unity it aborts a download that is still running and
        /// frees the request.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        /// <summary>
        /// The Encoding argument is ignored and UTF-8 escaping is always used, unlike Unity, which
        /// escapes with the encoding it is given.
        /// </summary>
        public static string EscapeURL(string s, Encoding e) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
    }

    public static class JsonUtility
    {
        const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(F).Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))));

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return ToNode(obj, obj.GetType()).ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var o = Activator.CreateInstance(type, true);
            FromNode(JsonNode.Parse(json), type, o);
            return o;
        }

        static JsonNode ToNode(object v, Type t)
        {
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (v is bool b) return JsonValue.Create(b);
            if (v is float fl) return JsonValue.Create(fl);
            if (v is double d) return JsonValue.Create(d);
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToInt64(v));
            if (typeof(Object).IsAssignableFrom(t)) return new JsonObject { ["instanceID"] = (v as Object)?.GetInstanceID() ?? 0 };
            if (v is IList list && (t.IsArray || t.IsGenericType))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var arr = new JsonArray();
                foreach (var x in list) arr.Add(ToNode(x, et));
                return arr;
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return new JsonArray();
            var obj = new JsonObject();
            if (v == null) v = Activator.CreateInstance(t, true);
            foreach (var f in Fields(t)) obj[f.Name] = ToNode(f.GetValue(v), f.FieldType);
            return obj;
        }

        static void FromNode(JsonNode node, Type t, object target)
        {
            if (!(node is JsonObject o)) return;
            foreach (var f in Fields(t))
                if (o.TryGetPropertyValue(f.Name, out var n) && n != null) f.SetValue(target, Value(n, f.FieldType, f.GetValue(target)));
        }

        static object Value(JsonNode n, Type t, object old)
        {
            if (t == typeof(string)) return n is JsonValue ? n.GetValue<object>().ToString() : n.ToJsonString();
            if (t.IsEnum) return Enum.ToObject(t, (long)n.GetValue<double>());
            if (t == typeof(bool)) return n.GetValue<bool>();
            if (t.IsPrimitive) return Convert.ChangeType(n.GetValue<double>(), t);
            if (typeof(Object).IsAssignableFrom(t)) return old;
            if (n is JsonArray a && (t.IsArray || t.IsGenericType))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = a.Select(x => x == null ? null : Value(x, et, null)).ToArray();
                if (t.IsArray) { var arr = Array.CreateInstance(et, items.Length); for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i); return arr; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            var o = old ?? Activator.CreateInstance(t, true);
            FromNode(n, t, o); // boxed structs are filled in place
            return o;
        }
    }
}
