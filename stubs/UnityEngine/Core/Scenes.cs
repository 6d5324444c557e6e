// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, SceneUtility) and AsyncOperation.
// A scene is Assets/Scenes/<Name>.json (see LAYOUT.md); a scene with a file is "in the build".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        public bool isDone { get => m_Done; internal set { m_Done = value; if (value) { progress = 1f; completed?.Invoke(this); } } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        public int handle; public string name, path; public int buildIndex;
        public bool isLoaded;
        public readonly List<Transform> roots = new List<Transform>();
        public Scene Handle => new Scene(handle);
    }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneData Data => SceneManager.Get(m_Handle);
        public int handle => m_Handle;
        public string name => Data?.name;
        public string path => Data?.path;
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.isLoaded ?? false;
        public int rootCount => Data?.roots.Count ?? 0;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects()
        {
            var d = Data ?? throw new ArgumentException("The scene is invalid.");
            return d.roots.Where(t => !t.m_Destroyed).Select(t => t.gameObject).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) => SceneManager.BuildIndex(scenePath);
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Scenes = new List<SceneData>();   // loaded, in load order
        static SceneData s_Active, s_DontDestroy;
        static readonly Dictionary<int, SceneData> s_ByHandle = new Dictionary<int, SceneData>();
        static int s_NextHandle;
        class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; public int frame; }
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        internal static float s_LevelLoadTime;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => s_Scenes.Count;
        public static Scene GetActiveScene() => ActiveData().Handle;
        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.isLoaded || d == s_DontDestroy) return false;
            var old = s_Active;
            s_Active = d;
            if (old != d) activeSceneChanged?.Invoke(old?.Handle ?? default(Scene), d.Handle);
            return true;
        }
        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Scenes.Count) throw new ArgumentException("Invalid index");
            return s_Scenes[index].Handle;
        }
        public static Scene GetSceneByName(string name) => s_Scenes.FirstOrDefault(s => s.name == name || s.path == name)?.Handle ?? default(Scene);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        // Unity finishes LoadScene in the next frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (BuildIndex(sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { name = Path.GetFileNameWithoutExtension(sceneName), mode = mode, op = op, frame = Time.frameCount });
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene) => Unload(scene.Data);
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) => Unload(GetSceneByName(sceneName).Data);

        // ---------- engine side ----------
        internal static SceneData Get(int handle) => handle != 0 && s_ByHandle.TryGetValue(handle, out var d) ? d : null;

        internal static string ScenesDir => Path.Combine(Resources.AssetsRoot, "Scenes");
        /// <summary>
        /// The build index is a scene's place among the JSON file names under Scenes, sorted
        /// ordinally. Unity instead uses the order of the scene list in Build Settings, so adding a
        /// file can shift the indices of the scenes after it.
        /// </summary>
        internal static string[] BuildScenes() =>
            Directory.Exists(ScenesDir) ? Directory.GetFiles(ScenesDir, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToArray() : new string[0];
        internal static int BuildIndex(string scenePath)
        {
            if (string.IsNullOrEmpty(scenePath)) return -1;
            return Array.IndexOf(BuildScenes(), Path.GetFileNameWithoutExtension(scenePath));
        }

        static SceneData NewScene(string name)
        {
            var d = new SceneData { handle = ++s_NextHandle, name = name, path = "Assets/Scenes/" + name + ".unity", buildIndex = BuildIndex(name) };
            s_ByHandle[d.handle] = d;
            return d;
        }

        internal static SceneData ActiveData()
        {
            if (s_Active == null)
            {
                s_Active = NewScene("Untitled");
                s_Active.isLoaded = true;
                s_Scenes.Add(s_Active);
            }
            return s_Active;
        }

        internal static void Reset()
        {
            foreach (var d in s_Scenes.Concat(s_DontDestroy != null ? new[] { s_DontDestroy } : new SceneData[0]).ToArray())
                foreach (var t in d.roots.ToArray()) Engine.DestroyNow(t.gameObject);
            s_Scenes.Clear(); s_ByHandle.Clear(); s_Pending.Clear();
            sceneLoaded = Prune(sceneLoaded); sceneUnloaded = Prune(sceneUnloaded); activeSceneChanged = Prune(activeSceneChanged);
            s_Active = null; s_DontDestroy = null;
        }

        // Handlers of scripts destroyed by a new Boot go; others (a test's, the host's) stay.
        internal static T Prune<T>(T d) where T : Delegate =>
            d == null ? null : (T)Delegate.Combine(d.GetInvocationList().Where(h => !(h.Target is Object o) || o).ToArray());

        internal static void AddRoot(GameObject go, SceneData d)
        {
            if (go.m_Scene == d) return;
            RemoveRoot(go);
            go.m_Scene = d;
            d.roots.Add(go.transform);
        }
        internal static void RemoveRoot(GameObject go)
        {
            go.m_Scene?.roots.Remove(go.transform);
            go.m_Scene = null;
        }
        internal static List<Transform> RootTransforms(GameObject go) => go.m_Scene?.roots ?? new List<Transform> { go.transform };

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.transform.parent != null || root.m_IsAsset) return;
            if (s_DontDestroy == null) { s_DontDestroy = NewScene("DontDestroyOnLoad"); s_DontDestroy.isLoaded = true; }
            AddRoot(root, s_DontDestroy);
        }

        internal static IEnumerable<(string, GameObject[])> AllRoots() =>
            AllScenes().ToArray().Select(d => (d.name, d.roots.Where(t => !t.m_Destroyed).Select(t => t.gameObject).ToArray()));
        static IEnumerable<SceneData> AllScenes() => s_DontDestroy != null ? s_Scenes.Append(s_DontDestroy) : s_Scenes;

        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var d in AllScenes().ToArray())
                foreach (var t in d.roots.ToArray()) Walk(t, list);
            return list;
        }
        static void Walk(Transform t, List<GameObject> list)
        {
            if (t.m_Destroyed) return;
            list.Add(t.gameObject);
            foreach (var c in t.m_Children) Walk(c, list);
        }

        /// GameObject.Find: an active object by name, or by path from a root when the name has '/'.
        internal static GameObject FindActive(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var d in AllScenes())
                    foreach (var r in d.roots.ToArray())
                    {
                        if (r.gameObject.name != parts[0]) continue;
                        var t = r;
                        for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChildNamed(parts[i]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return AllLiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// The host's path lookup: scenes opened last first, active objects preferred, no placeholders.
        internal static GameObject FindPath(string path)
        {
            var parts = path.Trim('/').Split('/');
            GameObject fallback = null;
            foreach (var d in s_Scenes.AsEnumerable().Reverse().Concat(s_DontDestroy != null ? new[] { s_DontDestroy } : new SceneData[0]))
                foreach (var r in d.roots.ToArray())
                {
                    if (r.gameObject.name != parts[0] || r.m_Destroyed) continue;
                    var found = Descend(r, parts, 1);
                    if (found == null) continue;
                    if (found.activeInHierarchy) return found;
                    fallback = fallback ?? found;
                }
            return fallback;
        }
        static GameObject Descend(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t.gameObject;
            GameObject fallback = null;
            foreach (var c in t.m_Children.ToArray())
            {
                if (c.gameObject.name != parts[i] || c.m_Destroyed) continue;
                var g = Descend(c, parts, i + 1);
                if (g == null) continue;
                if (g.activeInHierarchy) return g;
                fallback = fallback ?? g;
            }
            return fallback;
        }

        /// Load a scene now: build its objects, Awake/OnEnable them, raise sceneLoaded.
        internal static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            string file = Path.Combine(ScenesDir, name + ".json");
            if (!File.Exists(file)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: no " + file); return; }
            if (mode == LoadSceneMode.Single)
                foreach (var old in s_Scenes.ToArray()) Unload(old, true);
            var d = NewScene(name);
            s_Scenes.Add(d);
            if (mode == LoadSceneMode.Single || s_Active == null || !s_Active.isLoaded) { s_Active = d; s_LevelLoadTime = Time.time; }
            var roots = LayoutLoader.LoadScene(file);
            foreach (var go in roots) AddRoot(go, d);
            d.isLoaded = true;
            foreach (var go in roots) Engine.Activate(go);
            sceneLoaded?.Invoke(d.Handle, mode);
        }

        internal static void ProcessLoads()
        {
            if (s_Pending.Count == 0) return;
            var p = s_Pending[0];
            // In this stub a queued load's progress stays at 0 for the frame it was requested and
            // then jumps straight to 0.9, rather than rising as the data loads as in Unity. Only
            // the first queued load advances per call, so later loads wait for it.
            if (p.op.progress < 0.9f) { if (Time.frameCount > p.frame) p.op.progress = 0.9f; return; }
            if (!p.op.allowSceneActivation) return;
            s_Pending.RemoveAt(0);
            LoadSceneNow(p.name, p.mode);
            p.op.isDone = true;
        }

        static bool Unload(SceneData d, bool force = false)
        {
            if (d == null || !d.isLoaded || (!force && s_Scenes.Count <= 1)) return false;
            foreach (var t in d.roots.ToArray()) Engine.DestroyNow(t.gameObject);
            d.roots.Clear();
            d.isLoaded = false;
            s_Scenes.Remove(d);
            if (s_Active == d) s_Active = s_Scenes.LastOrDefault();
            sceneUnloaded?.Invoke(d.Handle);
            s_ByHandle.Remove(d.handle);
            return true;
        }
    }
}
