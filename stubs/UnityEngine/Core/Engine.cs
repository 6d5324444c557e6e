// Stand-in for Unity's player loop: lifecycle (Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy),
// coroutines, Invoke, deferred Destroy, the main-thread SynchronizationContext, and the driver the host uses.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives script lifecycles on the calling thread. Boot resets the shared static state and
    /// loads a scene. Each Frame then advances Time and runs posts from worker threads, queued
    /// Start calls, FixedUpdate, Update, coroutines, Invoke timers, LateUpdate and end-of-frame
    /// coroutines, and last the destroys that are due. Script messages are found by reflection on
    /// method name and parameter count, cached per type, and exceptions thrown by the called
    /// methods are logged instead of propagated. RunFor, RunUntil and FrameAndWait repeat frames at
    /// about sixty a second until their time runs out or Application.Quit is requested.
    /// </summary>
    public static class Engine
    {
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> s_DestroyQueue = new List<(Object, float)>();
        class InvokeEntry { public MonoBehaviour mb; public string name; public float at, rate; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static MainThreadContext s_Context;
        static Thread s_MainThread;
        internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrameAt;

        /// <summary>Log lines (already filtered as Unity's logger filters them); the host prints them.</summary>
        public static event Action<LogType, string> LogMessage;
        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }
        public static bool IsMainThread => Thread.CurrentThread == s_MainThread;
        /// <summary>The main thread's context; workers Post to it.</summary>
        public static SynchronizationContext MainContext => s_Context;

        internal static void EmitLog(LogType type, string line)
        {
            var h = LogMessage;
            if (h != null) h(type, line); else Console.WriteLine(line);
        }

        // ---------- driver ----------
        /// <summary>Start the player on the calling thread (it becomes the main thread) with the first scene.
        /// Anything left from an earlier Boot is destroyed.</summary>
        public static void Boot(string firstScene)
        {
            s_MainThread = Thread.CurrentThread;
            s_Context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(s_Context);
            QuitRequested = false;
            SceneManager.Reset();
            Application.Reset();
            PlayerPrefs.Reload();
            EventSystems.HostInput.Reset();
            s_Behaviours.Clear(); s_StartQueue.Clear(); s_DestroyQueue.Clear(); s_Invokes.Clear();
            Time.Reset();
            s_LastFrameAt = s_Clock.Elapsed.TotalSeconds;
            if (firstScene != null) SceneManager.LoadSceneNow(firstScene, LoadSceneMode.Single);
        }

        /// <summary>Run one frame.</summary>
        public static void Frame()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            Time.BeginFrame((float)(now - s_LastFrameAt));
            s_LastFrameAt = now;
            s_Context?.Pump();
            SceneManager.ProcessLoads();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, after Start and before Update, and
            // uses the frame's variable delta. Unity calls it zero or more times per frame on a
            // fixed timestep of fixedDeltaTime.
            CallAll("FixedUpdate");
            CallAll("Update");
            s_Context?.Pump();
            RunCoroutines(false);
            RunInvokes();
            RunStarts();
            CallAll("LateUpdate");
            RunCoroutines(true);
            FlushDestroys();
            Input.EndFrame();
        }

        /// <summary>Run frames in real time (about 60 a second) for the given seconds.</summary>
        public static void RunFor(double seconds)
        {
            double end = s_Clock.Elapsed.TotalSeconds + seconds;
            do { FrameAndWait(); } while (s_Clock.Elapsed.TotalSeconds < end && !QuitRequested);
        }

        /// <summary>Run frames in real time until cond() is true or the timeout passes; returns cond().</summary>
        public static bool RunUntil(Func<bool> cond, double timeoutSeconds = 10)
        {
            double end = s_Clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!cond() && s_Clock.Elapsed.TotalSeconds < end && !QuitRequested) FrameAndWait();
            return cond();
        }

        /// <summary>One frame, then sleep to keep about 60 frames a second.</summary>
        public static void FrameAndWait()
        {
            double start = s_Clock.Elapsed.TotalSeconds;
            Frame();
            double rest = 1.0 / 60 - (s_Clock.Elapsed.TotalSeconds - start);
            if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
        }

        /// <summary>OnApplicationQuit to every live script, PlayerPrefs saved.</summary>
        public static void Shutdown()
        {
            foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>The object at a slash path of names from a scene root (no placeholders are made); null if none.
        /// Scenes opened last are searched first; active objects are preferred.</summary>
        public static GameObject FindPath(string path) => SceneManager.FindPath(path);

        /// <summary>The loaded scenes in load order, then DontDestroyOnLoad, with their root objects.</summary>
        public static IEnumerable<(string scene, GameObject[] roots)> LoadedScenes() => SceneManager.AllRoots();

        /// <summary>Host input: a key pressed now (down this frame, up the next).</summary>
        public static void PressKey(KeyCode key) => Input.PressKey(key);
        /// <summary>Host input: the one touch that Input.touches reports (Began/Moved/Ended...).</summary>
        public static void Touch(Vector2 position, TouchPhase phase) => Input.Touch(position, phase);

        // ---------- components and lifecycle ----------
        static readonly HashSet<string> s_NotPlaceholders = new HashSet<string> { "EventSystem", "AudioListener", "SpriteRenderer", "TextMesh" };
        internal static bool IsPlaceholderType(Type t) =>
            t.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
            && !t.ContainsGenericParameters && !s_NotPlaceholders.Contains(t.Name);

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && go.FindComponent(rt) == null && !rt.IsAbstract) AddComponent(go, rt, lifecycle);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Register(mb);
                if (lifecycle) RefreshBehaviour(mb);
            }
            return c;
        }
        internal static void Register(MonoBehaviour mb) => s_Behaviours.Add(mb);

        /// <summary>Bring the scripts of go and its children up to date with their active/enabled state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go == null || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            foreach (var child in go.transform.m_Children.ToArray()) Refresh(child.gameObject);
        }
        internal static void Activate(GameObject go) => Refresh(go);

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            var go = mb.m_GameObject;
            if (mb.m_Destroyed || go == null) return;
            bool active = go.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
                if (mb.m_Destroyed) return;
                active = go.activeInHierarchy;
            }
            if (!active && mb.m_Coroutines.Count > 0) foreach (var co in mb.m_Coroutines.ToArray()) co.Stop(); // an inactive object runs no coroutines
            bool live = active && mb.m_Enabled;
            if (live == mb.m_Live) return;
            mb.m_Live = live;
            if (live)
            {
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
                Call(mb, "OnEnable");
            }
            else Call(mb, "OnDisable");
        }

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                var batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_Live) continue;
                    mb.m_Started = true;
                    if (Call(mb, "Start") is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed && FindMethod(mb.GetType(), message, 0) != null) Call(mb, message);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Coroutines.Count == 0 || mb.m_Destroyed) continue;
                foreach (var co in mb.m_Coroutines.ToArray())
                    if (co.Ready(endOfFrame)) co.Step();
            }
        }

        // ---------- reflection messages ----------
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out var m)) return m;
                for (var t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
                s_Methods[key] = m;
                return m;
            }
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return null;
            return InvokeSafe(m, mb, null);
        }

        internal static object InvokeSafe(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        /// <summary>SendMessage on one script: a method of that name with one parameter (given value) or none.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            var m1 = FindMethod(mb.GetType(), name, 1);
            if (m1 != null)
            {
                var pt = m1.GetParameters()[0].ParameterType;
                object arg = value == null || pt.IsInstanceOfType(value) ? value : Convert.ChangeType(value, pt);
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                InvokeSafe(m1, mb, new[] { arg });
                return true;
            }
            var m0 = FindMethod(mb.GetType(), name, 0);
            if (m0 == null) return false;
            InvokeSafe(m0, mb, null);
            return true;
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (FindMethod(mb.GetType(), name, 0) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            s_Invokes.Add(new InvokeEntry { mb = mb, name = name, at = Time.time + time, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name) => s_Invokes.RemoveAll(e => e.mb == (object)mb && (name == null || e.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => s_Invokes.Any(e => e.mb == (object)mb && (name == null || e.name == name));
        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.mb.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.at) continue;
                if (e.rate > 0) e.at += e.rate; else s_Invokes.Remove(e);
                Call(e.mb, e.name);
            }
        }

        // ---------- Destroy ----------
        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead."); return; }
            s_DestroyQueue.Add((obj, t <= 0 ? float.NegativeInfinity : Time.time + t));
        }
        static void FlushDestroys()
        {
            if (s_DestroyQueue.Count == 0) return;
            var due = s_DestroyQueue.Where(d => d.at <= Time.time).ToList();
            s_DestroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Collect(go, all);
                    foreach (var g in all)
                        foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb) Teardown(mb);
                    var parent = go.transform.parent;
                    if (parent != null) parent.m_Children.Remove(go.transform);
                    else SceneManager.RemoveRoot(go);
                    foreach (var g in all) { foreach (var c in g.m_Components) c.m_Destroyed = true; g.m_Destroyed = true; }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour m) Teardown(m);
                    comp.m_GameObject?.m_Components.Remove(comp);
                    comp.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }
        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transform.m_Children) Collect(c.gameObject, list);
        }
        static void Teardown(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            foreach (var co in mb.m_Coroutines.ToArray()) co.Stop();
            s_Invokes.RemoveAll(e => e.mb == (object)mb);
            if (mb.m_Live) { mb.m_Live = false; Call(mb, "OnDisable"); }
            if (mb.m_Awoken) Call(mb, "OnDestroy");
            mb.m_Destroyed = true;
        }
    }

    /// <summary>The main thread's SynchronizationContext: posts are run at the next frame (pumped every frame).</summary>
    sealed class MainThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Engine.IsMainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }
        public override SynchronizationContext CreateCopy() => this;
        internal void Pump()
        {
            int n = m_Queue.Count; // what is there now; posts made while pumping run next time
            while (n-- > 0 && m_Queue.TryDequeue(out var item))
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class Time
    {
        static float s_Time, s_Unscaled, s_Delta, s_UnscaledDelta;
        public static float time => s_Time;
        public static float deltaTime => s_Delta;
        public static float unscaledTime => s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        /// <summary>
        /// In this stub smoothDeltaTime is just deltaTime, while Unity returns a smoothed value.
        /// </summary>
        public static float smoothDeltaTime => s_Delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Here fixedTime simply follows time frame by frame, while in Unity it advances in steps
        /// of fixedDeltaTime.
        /// </summary>
        public static float fixedTime => s_Time;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)Engine.s_Clock.Elapsed.TotalSeconds;
        public static float timeSinceLevelLoad => s_Time - SceneManager.s_LevelLoadTime;
        internal static void Reset() { s_Time = s_Unscaled = s_Delta = s_UnscaledDelta = 0; frameCount = 0; timeScale = 1; }
        internal static void BeginFrame(float realDelta)
        {
            frameCount++;
            s_UnscaledDelta = Math.Min(Math.Max(realDelta, 0f), maximumDeltaTime);
            s_Unscaled += s_UnscaledDelta;
            s_Delta = s_UnscaledDelta * timeScale;
            s_Time += s_Delta;
        }
    }
}
