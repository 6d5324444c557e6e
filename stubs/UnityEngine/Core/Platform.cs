// Stand-in for UnityEngine's platform classes: Application, Screen, SystemInfo, PlayerPrefs, Debug/Logger, Input, Network.
// The platform is an Android phone; persistentDataPath is $APP_DATA_DIR (default ./.run/data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string s_Data;
        /// <summary>
        /// Platform, mobile and editor flags, focus, version, identifier and names are fixed here
        /// whatever the build; Unity reports the running platform and the values from the player
        /// settings.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static string version => "1.0.0";
        public static string identifier => "com.example.instrument";
        [Obsolete] public static string bundleIdentifier => identifier;
        public static string productName => "Instrument";
        public static string companyName => "Example";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Unity picks this path per platform; here it comes from APP_DATA_DIR, or from .run/data
        /// under the working directory, is made absolute and created on first read, and is kept
        /// until Reset clears it.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_Data == null)
                {
                    var d = Environment.GetEnvironmentVariable("APP_DATA_DIR");
                    s_Data = Path.GetFullPath(string.IsNullOrEmpty(d) ? Path.Combine(".run", "data") : d);
                    Directory.CreateDirectory(s_Data);
                }
                return s_Data;
            }
        }
        /// <summary>
        /// A folder named cache beside the data folder; it is created again on every read.
        /// </summary>
        public static string temporaryCachePath { get { var p = Path.Combine(Path.GetDirectoryName(persistentDataPath), "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath => Resources.AssetsRoot;
        public static string streamingAssetsPath => Path.Combine(Resources.AssetsRoot, "StreamingAssets");
        /// <summary>
        /// Only logs and sets Engine.QuitRequested; the call itself returns normally instead of
        /// closing the player as Unity does.
        /// </summary>
        public static void Quit() { Debug.Log("[android] app quits"); Engine.QuitRequested = true; }
        /// <summary>
        /// Only logs the address; nothing is opened, unlike Unity, which hands it to the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[android] openURL " + url);
        public static event Action<string, string, LogType> logMessageReceived;
        internal static void Reset() { s_Data = null; logMessageReceived = SceneManagement.SceneManager.Prune(logMessageReceived); }
        internal static void RaiseLog(string msg, string stack, LogType t) => logMessageReceived?.Invoke(msg, stack, t);
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    // A 1080x1920 phone held upright.
    public static class Screen
    {
        static int s_Short = 1080, s_Long = 1920;
        static ScreenOrientation s_Orientation = ScreenOrientation.Portrait;
        static bool Landscape => s_Orientation == ScreenOrientation.LandscapeLeft || s_Orientation == ScreenOrientation.LandscapeRight;
        public static int width => Landscape ? s_Long : s_Short;
        public static int height => Landscape ? s_Short : s_Long;
        public static float dpi => 480f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation
        {
            get => s_Orientation;
            // AutoRotation and Unknown are ignored, so the orientation stays as it was; in Unity,
            // AutoRotation turns on rotation using the autorotate flags.
            set { if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown && value != s_Orientation) { s_Orientation = value; Debug.Log("[android] screen orientation " + value); } }
        }
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// The refresh rate is always 60 here.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen, 0);
        /// <summary>
        /// Only the shorter and longer sides are kept, so the current orientation decides which
        /// becomes width: SetResolution(1920, 1080) while portrait still gives width 1080. Unity
        /// uses w and h as given. preferredRefreshRate is ignored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate)
        {
            s_Short = Math.Min(w, h); s_Long = Math.Max(w, h);
            fullScreen = fullscreen;
        }
    }

    /// <summary>
    /// Every value is fixed except processorCount, which is the host's.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceModel => "Android Phone";
        public static string deviceName => "Android Phone";
        public static string operatingSystem => "Android OS 9 / API-28";
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "Stand-in GPU";
        public static bool supportsVibration => true;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                // A missing or unreadable file starts the preferences empty instead of failing.
                try { s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : null; }
                catch (Exception) { s_Values = null; }
                return s_Values ??= new Dictionary<string, JsonElement>();
            }
        }
        /// <summary>
        /// Every Set rewrites the file at once; Unity keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, object v) { lock (FilePath) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); } }
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            if (s_Values == null) return;
            File.WriteAllText(FilePath + ".tmp", JsonSerializer.Serialize(s_Values));
            File.Move(FilePath + ".tmp", FilePath, true);   // whole file at once: a reader never sees it half written
        }
        internal static void Reload() => s_Values = null;
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }
    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public bool IsLogTypeAllowed(LogType logType) =>
            logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);
        public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", Debug.Str(message)); }
        public void Log(object message) => Log(LogType.Log, message);
        public void Log(string tag, object message) => Log(LogType.Log, tag + ": " + Debug.Str(message));
        public void LogWarning(string tag, object message) => Log(LogType.Warning, tag + ": " + Debug.Str(message));
        public void LogError(string tag, object message) => Log(LogType.Error, tag + ": " + Debug.Str(message));
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args); }
        public void LogFormat(LogType logType, string format, params object[] args) => LogFormat(logType, null, format, args);
        public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
        public void LogException(Exception exception) => LogException(exception, null);
    }

    public static class Debug
    {
        sealed class Handler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args)
            {
                string msg = args == null || args.Length == 0 ? format : string.Format(format, args);
                // Listeners always get an empty stack trace for ordinary log lines; Unity passes
                // the stack trace.
                Application.RaiseLog(msg, "", logType);
                Engine.EmitLog(logType, msg);
            }
            public void LogException(Exception e, Object context)
            {
                Application.RaiseLog(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
                // the engine's reflection calls are not the app's: leave them out of the trace
                Engine.EmitLog(LogType.Exception, string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" InvokeStub_") && !l.Contains(" UnityEngine.Engine."))));
            }
        }
        static readonly Logger s_Logger = new Logger(new Handler());
        static readonly bool s_All = Environment.GetEnvironmentVariable("APP_LOG") == "all";

        public static ILogger unityLogger => s_Logger;
        [Obsolete("Debug.logger is obsolete. Please use Debug.unityLogger instead")] public static ILogger logger => s_Logger;
        public static bool isDebugBuild => false;
        public static bool developerConsoleVisible { get; set; }

        internal static string Str(object o) => o == null ? "Null" : o is IFormattable f ? f.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : o.ToString();

        // Lines written by device stand-ins ("[android] ...", "[device] ...") are the phone's doing, not the
        // app's log: the app's log filter does not hide them. APP_LOG=all shows everything.
        static void Emit(LogType t, string msg)
        {
            if (s_All || (t == LogType.Log && IsDeviceLine(msg))) { Application.RaiseLog(msg, "", t); Engine.EmitLog(t, msg); }
            else s_Logger.Log(t, msg);
        }
        static bool IsDeviceLine(string s) { int i; return s.Length > 2 && s[0] == '[' && (i = s.IndexOf(']')) > 1 && i < 24 && s.IndexOf(' ') > i; }

        public static void Log(object message) => Emit(LogType.Log, Str(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);
        public static void LogWarning(object message) => Emit(LogType.Warning, Str(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Emit(LogType.Error, Str(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => s_Logger.LogException(exception);
        public static void LogException(Exception exception, Object context) => s_Logger.LogException(exception);
        public static void Assert(bool condition) { if (!condition) Emit(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Emit(LogType.Assert, Str(message)); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>(), s_Release = new HashSet<KeyCode>();
        static readonly List<Touch> s_Touches = new List<Touch>();
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        /// <summary>
        /// Names are matched against the enum names, ignoring case, so "space" or "a" work but
        /// Unity's names such as "up" or "left shift" do not. An unknown name reads as None and
        /// gives false, where Unity throws an ArgumentException.
        /// </summary>
        static KeyCode Parse(string n) => Enum.TryParse<KeyCode>(n, true, out var k) ? k : KeyCode.None;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => s_Touches.Count;
        public static Touch[] touches => s_Touches.ToArray();
        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool touchSupported => true;
        public static bool touchPressureSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;

        // host side: a key press is down for one frame and up the next
        internal static void PressKey(KeyCode k) { s_Down.Add(k); s_Held.Add(k); s_Release.Add(k); }
        /// <summary>
        /// There is at most one touch, finger 0, with tapCount 1 and full pressure; a new call
        /// replaces it. deltaPosition and deltaTime stay zero, unlike Unity, which reports the
        /// movement since the last frame.
        /// </summary>
        internal static void Touch(Vector2 pos, TouchPhase phase)
        {
            s_Touches.Clear();
            s_Touches.Add(new Touch { fingerId = 0, position = pos, rawPosition = pos, phase = phase, tapCount = 1, pressure = 1f, maximumPossiblePressure = 1f });
            mousePosition = pos;
        }
        internal static void EndFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            foreach (var k in s_Release) { s_Held.Remove(k); s_Up.Add(k); }
            s_Release.Clear();
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                var t = s_Touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) s_Touches.RemoveAt(i);
                else if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; s_Touches[i] = t; }
            }
        }
    }

    /// <summary>
    /// The address is always the loopback address.
    /// </summary>
    [Obsolete] public struct NetworkPlayer { public string ipAddress => "127.0.0.1"; }
    [Obsolete] public static class Network { public static NetworkPlayer player => new NetworkPlayer(); }

    /// <summary>How native code calls back into the app (Unity's UnitySendMessage): safe from any thread.</summary>
    public static class UnitySendMessageBridge
    {
        public static void Send(string objectName, string methodName, string message)
        {
            void Deliver()
            {
                var go = SceneManagement.SceneManager.AllLiveObjects().FirstOrDefault(g => g.name == objectName && g.activeInHierarchy);
                if (go == null) { Debug.LogError("UnitySendMessage: object " + objectName + " not found"); return; }
                go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
            }
            // On the main thread the message is handled before Send returns; from other threads it
            // is posted to the main loop.
            if (Engine.IsMainThread) Deliver(); else Engine.MainContext.Post(_ => Deliver(), null);
        }
        /// <summary>Delivered at the next frame, as a phone's callbacks arrive after the call returns.</summary>
        public static void SendLater(string objectName, string methodName, string message) =>
            Engine.MainContext.Post(_ => Send(objectName, methodName, message), null);
    }
}
