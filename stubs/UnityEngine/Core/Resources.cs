// Stand-in for UnityEngine.Resources and TextAsset: prefabs are Assets/Resources/<path>.json layouts,
// text assets are <path>.txt/.json/.bytes; a missing sprite/texture/font/clip is a blank one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static string s_Root;

        /// <summary>The Assets folder: $APP_ASSETS_DIR, else Assets/ beside the program, else the nearest Assets/ with Scenes above it.</summary>
        public static string AssetsRoot
        {
            get
            {
                if (s_Root != null) return s_Root;
                var env = Environment.GetEnvironmentVariable("APP_ASSETS_DIR");
                if (!string.IsNullOrEmpty(env)) return s_Root = Path.GetFullPath(env);
                foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Scenes"))) return s_Root = Path.Combine(d.FullName, "Assets");
                return s_Root = Path.Combine(AppContext.BaseDirectory, "Assets");
            }
            set => s_Root = value;
        }
        static string File(string path, string ext) => Path.Combine(AssetsRoot, "Resources", path + ext);

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            if (string.IsNullOrEmpty(path)) return null;
            if (s_Cache.TryGetValue((path, type), out var cached) && cached != null) return cached;
            Object result = null;
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsPrefab && System.IO.File.Exists(File(path, ".json")))
            {
                var go = LayoutLoader.LoadPrefab(File(path, ".json"));
                go.name = Path.GetFileName(path);
                result = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            else if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".txt", ".json", ".bytes", ".xml", ".csv" })
                    if (System.IO.File.Exists(File(path, ext)))
                    {
                        result = new TextAsset(System.IO.File.ReadAllBytes(File(path, ext))) { name = Path.GetFileName(path) };
                        break;
                    }
            }
            else if (!wantsPrefab && typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
                result = Blank(type, path);
            s_Cache[(path, type)] = result;
            return result;
        }

        /// <summary>An asset that is not there as a file (missing art) is a blank one; a texture or sprite from an
        /// image file under Resources gets that image's size.</summary>
        internal static Object Blank(Type type, string path)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                var tex = new Texture2D(64, 64) { name = name };
                foreach (var ext in new[] { ".png", ".jpg" })
                    if (System.IO.File.Exists(File(path, ext))) { tex.LoadImage(System.IO.File.ReadAllBytes(File(path, ext))); break; }
                if (type != typeof(Sprite)) return tex;
                var sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sp.name = name;
                return sp;
            }
            var m = type.GetMethod("CreateBlank", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
            Object o = m != null ? (Object)m.Invoke(null, new object[] { name }) : type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? (Object)Activator.CreateInstance(type, true) : null;
            if (o != null) o.name = name;
            return o;
        }

        /// <summary>
        /// In this stub the operation is already done and nothing is freed, unlike Unity, which
        /// unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.isDone = true; return op; }
    }
}
