// Stand-in for Unity's scene/prefab serialization: builds object trees from the JSON layouts (LAYOUT.md)
// and clones trees for Instantiate (serialized fields copied, references inside the tree remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class LayoutLoader
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        sealed class Ctx
        {
            public string file;
            public List<GameObject> tops = new List<GameObject>();
            public List<(object target, JsonElement fields, GameObject owner)> pending = new List<(object, JsonElement, GameObject)>();
        }

        internal static List<GameObject> LoadScene(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), s_Options);
            var ctx = new Ctx { file = file };
            if (doc.RootElement.TryGetProperty("roots", out var roots))
                foreach (var r in roots.EnumerateArray()) ctx.tops.Add(Build(r, null, ctx));
            Resolve(ctx);
            return ctx.tops;
        }

        internal static GameObject LoadPrefab(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), s_Options);
            var ctx = new Ctx { file = file };
            var root = Build(doc.RootElement, null, ctx);
            root.m_IsAsset = true;
            ctx.tops.Add(root);
            Resolve(ctx);
            return root;
        }

        static GameObject Build(JsonElement e, Transform parent, Ctx ctx)
        {
            var go = new GameObject(Str(e, "name") ?? "GameObject", false);
            if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            if (e.TryGetProperty("active", out var a) && a.ValueKind == JsonValueKind.False) go.m_ActiveSelf = false;
            if (Str(e, "tag") is string tag) go.tag = tag;
            if (e.TryGetProperty("layer", out var l) && l.ValueKind == JsonValueKind.Number) go.layer = l.GetInt32();
            if (e.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateArray())
                {
                    var type = FindType(Str(c, "type"));
                    // A type that cannot be found is logged and the component is left out, so the
                    // object ends up with fewer components; Unity instead keeps a component slot
                    // whose script is missing.
                    if (type == null) { Debug.LogError("layout " + Path.GetFileName(ctx.file) + ": unknown component type '" + Str(c, "type") + "' on " + go.name); continue; }
                    var comp = Engine.AddComponent(go, type, false);
                    if (c.TryGetProperty("enabled", out var en) && en.ValueKind == JsonValueKind.False && comp is Behaviour b) b.m_Enabled = false;
                    if (c.TryGetProperty("fields", out var f)) ctx.pending.Add((comp, f.Clone(), go));
                }
            if (e.TryGetProperty("children", out var kids))
                foreach (var k in kids.EnumerateArray()) Build(k, go.transform, ctx);
            return go;
        }

        static string Str(JsonElement e, string p) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(p, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static void Resolve(Ctx ctx)
        {
            foreach (var (target, fields, owner) in ctx.pending) ApplyFields(target, fields, ctx, owner);
        }

        // ---------- types ----------
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out var t)) return t;
                foreach (var an in new[] { "Assembly-CSharp", "Assembly-CSharp-firstpass" })
                    try { Assembly.Load(an); } catch { }
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                var engine = typeof(Object).Assembly;
                var app = asms.Where(x => x != engine && !x.IsDynamic && (x.GetName().Name.StartsWith("Assembly-CSharp") || x.GetName().Name == "DOTween"));
                IEnumerable<Type> Types(Assembly x) { try { return x.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(y => y != null); } }
                t = app.SelectMany(Types).FirstOrDefault(x => x.FullName == name)
                    ?? app.SelectMany(Types).FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x))
                    ?? engine.GetType(name)
                    ?? Types(engine).FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                s_Types[name] = t;
                return t;
            }
        }

        // ---------- fields ----------
        internal static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, All);
                if (f != null && !f.IsStatic) return f;
            }
            return null;
        }
        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var p = t.GetProperty(name, All);
                if (p != null && p.CanWrite) return p;
            }
            return null;
        }

        static void ApplyFields(object target, JsonElement fields, Ctx ctx, GameObject owner)
        {
            if (fields.ValueKind != JsonValueKind.Object) return;
            foreach (var p in fields.EnumerateObject())
            {
                try
                {
                    var f = FindField(target.GetType(), p.Name);
                    // If no field has the name, a writable property of that name is set through
                    // its setter, which Unity's scene serializer never does. A name that matches
                    // neither is logged as an error, where Unity skips unknown keys silently.
                    Type ft = f?.FieldType ?? FindProperty(target.GetType(), p.Name)?.PropertyType;
                    if (ft == null) { Debug.LogError("layout " + Path.GetFileName(ctx.file) + ": " + target.GetType().Name + " has no field '" + p.Name + "'"); continue; }
                    if (typeof(UnityEventBase).IsAssignableFrom(ft))
                    {
                        var ev = (UnityEventBase)(f != null ? f.GetValue(target) : FindProperty(target.GetType(), p.Name).GetValue(target));
                        if (ev == null) { ev = (UnityEventBase)Activator.CreateInstance(ft, true); f?.SetValue(target, ev); }
                        AddPersistentCalls(ev, p.Value, ctx, owner);
                        continue;
                    }
                    var v = Convert(p.Value, ft, ctx, owner);
                    if (f != null) f.SetValue(target, v); else FindProperty(target.GetType(), p.Name).SetValue(target, v);
                }
                catch (Exception ex) { Debug.LogError("layout " + Path.GetFileName(ctx.file) + ": " + target.GetType().Name + "." + p.Name + ": " + ex.Message); }
            }
        }

        static void AddPersistentCalls(UnityEventBase ev, JsonElement calls, Ctx ctx, GameObject owner)
        {
            foreach (var c in calls.EnumerateArray())
            {
                var target = ResolvePath(Str(c, "target") ?? ".", ctx, owner);
                var method = Str(c, "method");
                if (target == null || method == null) continue;
                if (c.TryGetProperty("arg", out var arg)) ev.AddPersistentCall(target, method, Plain(arg));
                else ev.AddPersistentCall(target, method);
            }
        }
        static object Plain(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt32(out var i) ? (object)i : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null
        };

        static GameObject ResolvePath(string path, Ctx ctx, GameObject owner)
        {
            Transform t = null;
            string[] parts;
            if (path == "." || path.StartsWith("./")) { t = owner.transform; parts = path.Substring(1).Split('/', StringSplitOptions.RemoveEmptyEntries); }
            else
            {
                parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
                t = ctx.tops.FirstOrDefault(g => g.name == parts[0])?.transform;
                parts = parts.Skip(1).ToArray();
            }
            foreach (var part in parts) { if (t == null) break; t = t.FindChildNamed(part); }
            if (t == null) Debug.LogError("layout " + Path.GetFileName(ctx.file) + ": no object at path '" + path + "'");
            return t?.gameObject;
        }

        static object Convert(JsonElement v, Type t, Ctx ctx, GameObject owner)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(object)) return Plain(v);
            if (t.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.GetDouble(), t, inv);
            if (typeof(Object).IsAssignableFrom(t))
            {
                var s = v.GetString();
                if (s.StartsWith("res:"))
                {
                    var path = s.Substring(4);
                    if (typeof(Component).IsAssignableFrom(t)) return (Resources.Load(path, typeof(GameObject)) as GameObject)?.GetComponent(t);
                    return Resources.Load(path, t);
                }
                var go = ResolvePath(s, ctx, owner);
                if (go == null) return null;
                if (t == typeof(GameObject)) return go;
                if (t == typeof(Object)) return go;
                return go.GetComponent(t);
            }
            if (t == typeof(Color) || t == typeof(Color32))
            {
                Color c;
                if (v.ValueKind == JsonValueKind.String) ColorUtility.TryParseHtmlString(v.GetString(), out c);
                else if (v.ValueKind == JsonValueKind.Array) { var n = v.EnumerateArray().Select(x => x.GetSingle()).ToArray(); c = new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f); }
                else c = (Color)ObjectFromJson(v, typeof(Color), ctx, owner);
                return t == typeof(Color) ? (object)c : (Color32)c;
            }
            if (t.IsArray && v.ValueKind == JsonValueKind.Array)
            {
                var et = t.GetElementType();
                var items = v.EnumerateArray().ToArray();
                var arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], et, ctx, owner), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && v.ValueKind == JsonValueKind.Array)
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in v.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], ctx, owner));
                return list;
            }
            if (t.IsValueType && v.ValueKind == JsonValueKind.Array)
            {
                var n = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                if (t == typeof(Quaternion) && n.Length == 3) return Quaternion.Euler(n[0], n[1], n[2]);
                var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == n.Length && c.GetParameters().All(p => p.ParameterType == typeof(float)));
                if (ctor != null) return ctor.Invoke(n.Cast<object>().ToArray());
            }
            if (v.ValueKind == JsonValueKind.Object) return ObjectFromJson(v, t, ctx, owner);
            return JsonSerializer.Deserialize(v.GetRawText(), t);
        }

        static object ObjectFromJson(JsonElement v, Type t, Ctx ctx, GameObject owner)
        {
            object o = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
            ApplyFields(o, v, ctx, owner); // works on the boxed struct
            return o;
        }

        // ---------- Instantiate ----------
        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            var root = CloneObjects(src, null, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
            return root;
        }

        static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.transform.CopyFrom(src.transform);
            if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.m_GameObject = go;
                go.m_Components.Add(d);
                if (c is Behaviour b) ((Behaviour)d).m_Enabled = b.m_Enabled;
                if (d is MonoBehaviour mb) Engine.Register(mb);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.transform.m_Children.ToArray())
                if (!child.m_Destroyed) CloneObjects(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static readonly HashSet<Type> s_CoreBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(object) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !s_CoreBases.Contains(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
                    if (!Serializable(f.FieldType, 0)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
                }
            }
        }

        // What Unity's serializer keeps: plain values, engine structs, object references, UnityEvents,
        // arrays/lists of those, and [Serializable] classes.
        static bool Serializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && Serializable(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && Serializable(t.GetGenericArguments()[0], 1);
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsSerializable;
            return t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null reference stays null in the clone; Unity's serializer instead gives a
                // null [Serializable] class, array or list field a new empty value.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return e.CloneForInstantiate(x => (object)x != null && map.TryGetValue(x, out var r) ? r : x);
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CloneValue(x, map, depth));
                    return list;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 7) return v;
            var copy = Activator.CreateInstance(t, true);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
