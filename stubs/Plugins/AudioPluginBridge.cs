// Stand-in for the Java side of the phone's audio plug-in: forwards the results of libnative-lib (stubs/native/audio.c) to AndroidCallbackHelper by UnitySendMessage, and its device log to Debug.Log.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

public static class AudioPluginBridge
{
    [DllImport("native-lib")] static extern int audioBridge_poll(float[] rows, int cap);
    [DllImport("native-lib")] static extern IntPtr audioBridge_log();

    static Thread thread;

    // idempotent; polls the engine's clock every 20 ms on its own thread (UnitySendMessage is safe from any thread)
    [System.Runtime.CompilerServices.ModuleInitializer]
    public static void Start()
    {
        lock (typeof(AudioPluginBridge))
        {
            if (thread != null) return;
            thread = new Thread(Run) { IsBackground = true, Name = "audio plug-in bridge" };
            thread.Start();
        }
    }

    static void Run()
    {
        float[] rows = new float[5 * 64];
        while (true)
        {
            try
            {
                int n = audioBridge_poll(rows, 64);
                IntPtr l;
                while ((l = audioBridge_log()) != IntPtr.Zero) Debug.Log(Marshal.PtrToStringUTF8(l));
                for (int i = 0; i < n; i++) Deliver(rows, 5 * i);
            }
            catch (DllNotFoundException) { return; }
            catch (EntryPointNotFoundException) { return; }
            catch (Exception e) { Debug.LogError("[device] audio bridge: " + e.Message); }
            Thread.Sleep(20);
        }
    }

    static void Deliver(float[] r, int o)
    {
        string F(float v) => v.ToString(CultureInfo.InvariantCulture);
        switch ((int)r[o])
        {
            case 1: Send("onStaveResult", F(r[o + 1]) + "," + F(r[o + 2]) + "," + F(r[o + 3]) + "," + F(r[o + 4])); break;
            case 2: Send("onTunerResult", F(r[o + 1]) + "," + F(r[o + 2])); break;
            case 3: Send("onDelayTimeResult", F(r[o + 1]) + "," + F(r[o + 2])); break;
            case 4: Send("onRecordVolume", F(r[o + 1])); break;
            case 16: Send("onChordResult", (r[o + 3] > 0 ? "0" : "1") + ",1,1," + F(r[o + 3]) + "," + F(r[o + 1])); break;
        }
    }

    static void Send(string method, string message)
    {
        UnitySendMessageBridge.Send("AndroidCallbackHelper", method, message);
    }
}
