// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: a plain, quiet Android phone that answers the
// Java calls the app makes, logs what the phone would do, and calls back via UnitySendMessage where the app waits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_Class;
        internal readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();
        internal object m_Value;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Class = className;
            // Only the first argument is kept, as the object's value, and no Java constructor
            // runs.
            if (args != null && args.Length > 0) m_Value = args[0] is AndroidJavaObject o ? o.m_Value : args[0];
        }
        /// <summary>
        /// Any class name is accepted here, whereas Unity throws an AndroidJavaException when the
        /// Java class cannot be found.
        /// </summary>
        internal AndroidJavaObject(string className, bool _) { m_Class = className; }

        public void Call(string methodName, params object[] args) => AndroidPhone.Call(this, methodName, args ?? new object[0], typeof(void));
        public T Call<T>(string methodName, params object[] args) => (T)AndroidPhone.Call(this, methodName, args ?? new object[0], typeof(T));
        public void CallStatic(string methodName, params object[] args) => AndroidPhone.Call(this, methodName, args ?? new object[0], typeof(void));
        public T CallStatic<T>(string methodName, params object[] args) => (T)AndroidPhone.Call(this, methodName, args ?? new object[0], typeof(T));
        /// <summary>
        /// Get returns only what Set stored on this same object, or the type's default when nothing
        /// was stored. Unity reads the Java field and throws when it does not exist.
        /// </summary>
        public T Get<T>(string fieldName) => (T)AndroidPhone.Result(m_Fields.TryGetValue(fieldName, out var v) ? v : null, typeof(T));
        public void Set<T>(string fieldName, T val) => m_Fields[fieldName] = val;
        public T GetStatic<T>(string fieldName) => (T)AndroidPhone.GetStatic(this, fieldName, typeof(T));
        public void SetStatic<T>(string fieldName, T val) => m_Fields[fieldName] = val;
        /// <summary>
        /// Both give IntPtr.Zero here rather than a JNI reference, and Dispose releases nothing.
        /// </summary>
        public IntPtr GetRawObject() => IntPtr.Zero;
        public IntPtr GetRawClass() => IntPtr.Zero;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    internal static class AndroidPhone
    {
        static int s_Volume = 15, s_Brightness = 128, s_Picked;
        const int MaxVolume = 15;
        static AndroidJavaObject s_Activity;
        // a 1x1 white PNG: the photo the picker returns
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==";

        static void Log(string s) => Debug.Log("[android] " + s);
        static string Args(object[] a) => string.Join(", ", a.Select(x => x is AndroidJavaObject o ? (o.m_Value ?? o.m_Class)?.ToString() : x?.ToString()));

        internal static object GetStatic(AndroidJavaObject o, string field, Type t)
        {
            if (o.m_Class == "com.unity3d.player.UnityPlayer" && field == "currentActivity")
                return s_Activity ??= new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", true);
            return Result(o.m_Fields.TryGetValue(field, out var v) ? v : null, t);
        }

        internal static object Result(object v, Type t)
        {
            if (t == typeof(void)) return null;
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (t == typeof(string)) return v.ToString();
            return Convert.ChangeType(v, t);
        }

        internal static object Call(AndroidJavaObject o, string m, object[] a, Type t) => Result(Answer(o, m, a), t);

        static object Answer(AndroidJavaObject o, string m, object[] a)
        {
            string A(int i) => i < a.Length ? (a[i] is AndroidJavaObject j ? j.m_Value?.ToString() : a[i]?.ToString()) : null;
            switch (m)
            {
                // what a quiet phone answers
                case "getChannel": return "Android";
                case "hasNavigationBar": return false;
                case "getHeadsetStatus": return 0;
                case "getCurrentVolume": return s_Volume;
                case "getMaxVolume": return MaxVolume;
                case "getSign": return "";
                case "getNativeTestType": return 0;
                case "isDebugBuild": return false;
                case "getRecordPermisson": return true;
                case "isWechatInstalled": return false;
                case "isBlueToothEnable": return true;
                case "getRegistrationID": return "";
                case "getRequestHeaderDictStr": return "";
                case "registerHeadsetStatusReceiver": case "unregisterHeadsetStatusReceiver":
                case "registerVolumeChangeReceiver": case "unregisterVolumeChangeReceiver":
                case "addTag": case "deleteTag": case "cleanTag": case "setTags": case "startPreview": case "release":
                    return null;
                case "getWindowManager": return new AndroidJavaObject("android.view.WindowManager", true);
                case "getDefaultDisplay": return new AndroidJavaObject("android.view.Display", true);
                case "getMetrics":
                    if (a.Length > 0 && a[0] is AndroidJavaObject dm) { dm.m_Fields["xdpi"] = Screen.dpi; dm.m_Fields["ydpi"] = Screen.dpi; dm.m_Fields["widthPixels"] = Screen.width; dm.m_Fields["heightPixels"] = Screen.height; }
                    return null;
                // camera flash
                case "open" when o.m_Class == "android.hardware.Camera": return new AndroidJavaObject("android.hardware.Camera", true);
                case "getParameters": return s_CameraParams ??= new AndroidJavaObject("android.hardware.Camera$Parameters", true) { m_Value = "off" };
                case "getFlashMode": return o.m_Value ?? "off";
                case "setFlashMode": o.m_Value = A(0); return null;
                case "setParameters": Log("torch " + (A(0) == "torch" ? "on" : "off")); return null;
                // what the phone does that one sees
                case "updateVolume":
                    s_Volume = Math.Max(0, Math.Min(MaxVolume, s_Volume + (a.Length > 0 && a[0] is bool up && up ? 1 : -1)));
                    Log("volume " + s_Volume + "/" + MaxVolume); return s_Volume;
                case "updateBrightness":
                    s_Brightness = Math.Max(0, Math.Min(255, s_Brightness + (int)(Convert.ToSingle(a.Length > 0 ? a[0] : 0f) * 255)));
                    Log("brightness " + s_Brightness); return s_Brightness;
                case "openAppMarket": Log("open app market " + A(0)); return null;
                case "launchWebBrowse": Log("openURL " + A(0)); return null;
                case "nativeBridge_openURL": Log("openURL " + A(0) + " (mode " + A(1) + ")"); return null;
                case "callTelephone": Log("dial " + A(0)); return null;
                case "CopyTextToClipboard": Log("clipboard: " + A(0)); return null;
                case "ShareUrl": Log("share url " + A(0) + " \"" + A(1) + "\" to platform " + A(2)); return null;
                case "ShareImage": Log("share image " + A(0) + " to platform " + A(1)); return null;
                case "share": Log("share " + A(0)); return null;
                case "openPic":
                    {
                        var path = Path.Combine(Application.persistentDataPath, "picked_" + (++s_Picked) + ".png");
                        File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
                        Log("photo picker: picked " + path);
                        UnitySendMessageBridge.SendLater("NativeBridgeHelper", "onImagePicked", path);
                        return null;
                    }
                case "nativeInfo_payWithCharge":
                    Log("payment sheet for " + A(0) + ": not paid");
                    UnitySendMessageBridge.SendLater("PayHelper", "OnPayResult", "fail");
                    return null;
            }
            // A method with no case above is only logged and answers null, which Result turns into
            // default(T). On a device Unity runs the Java method and throws an
            // AndroidJavaException when it does not exist.
            Log(o.m_Class + "." + m + "(" + Args(a) + ")");
            return null;
        }
        static AndroidJavaObject s_CameraParams;
    }
}
