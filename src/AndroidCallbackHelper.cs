/*
 * Receives the Android side's audio, volume and headset messages (UnitySendMessage on the object
 * "AndroidCallbackHelper", one string argument) and hands them to the C# callbacks. Stave, tuner
 * and chord results reach their callback only while setAudioMode has selected that mode.
 * Messages (numbers with '.' decimals, fields split by ','):
 *   onDelayTimeResult "fre,delay"   latency test done; delay in seconds  -> delayTimeCallback
 *   onVolumeChanged   "volume"      media volume changed (0..max)        -> onVolumeChange
 *   onHeadsetStatus   "status"      1 headset plugged in, 0 unplugged    -> onHeadStatusCallback
 *   onStaveResult     "status,reserve,isExistEndPoint,offsetTime"        -> stave callback (StaveMode)
 *   onTunerResult     "fre,amp"     pitch heard by the microphone        -> tuner callback (TunerMode)
 *   onChordResult     "status,length,validStatus,s0 s1 ..,f0 f1 .."      -> chord callback (ChordMode)
 *   onRecordVolume    "volume"      microphone level                     -> volume callback
 */
using System;
using System.Globalization;
using UnityEngine;
using AudioProcess;

public class AndroidCallbackHelper : MonoBehaviour
{
    public const int NoneMode = 0;
    public const int StaveMode = 1;
    public const int TunerMode = 2;
    public const int ChordMode = 16;

    public TuneCallBackDelegate delayTimeCallback;
    public Action<int> onVolumeChange;
    public Action<int> onHeadStatusCallback;

    private CallBackDelegate staveCallback;
    private TuneCallBackDelegate tunerCallback;
    private ChordCallBackDelegateLocal chordCallback;
    private RecordVolumeDelegate volumeCallback;
    private int audioMode = NoneMode;

    private static AndroidCallbackHelper _instance;
    public static AndroidCallbackHelper instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AndroidCallbackHelper");
                _instance = go.AddComponent<AndroidCallbackHelper>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    // 启动时创建接收对象，之后原生层的消息才能送达
    public void init()
    {
        audioMode = NoneMode;
    }

    public void setAudioMode(int mode) { audioMode = mode; }
    public void setStaveCallback(CallBackDelegate callback) { staveCallback = callback; }
    public void setTunerCallback(TuneCallBackDelegate callback) { tunerCallback = callback; }
    public void setChordCallback(ChordCallBackDelegateLocal callback) { chordCallback = callback; }
    public void setVolumeCallback(RecordVolumeDelegate callback) { volumeCallback = callback; }

    public void onDelayTimeResult(string msg)
    {
        string[] v = msg.Split(',');
        if (delayTimeCallback != null) delayTimeCallback(toFloat(v[0]), toFloat(v[1]));
    }

    public void onVolumeChanged(string msg)
    {
        if (onVolumeChange != null) onVolumeChange(toInt(msg));
    }

    public void onHeadsetStatus(string msg)
    {
        if (onHeadStatusCallback != null) onHeadStatusCallback(toInt(msg));
    }

    public void onStaveResult(string msg)
    {
        string[] v = msg.Split(',');
        if (audioMode == StaveMode && staveCallback != null)
            staveCallback(toInt(v[0]), toInt(v[1]), toInt(v[2]), toInt(v[3]));
    }

    public void onTunerResult(string msg)
    {
        string[] v = msg.Split(',');
        if (audioMode == TunerMode && tunerCallback != null) tunerCallback(toFloat(v[0]), toFloat(v[1]));
    }

    public void onChordResult(string msg)
    {
        if (audioMode != ChordMode || chordCallback == null) return;
        string[] v = msg.Split(',');
        string[] s = v[3].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string[] f = v[4].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int[] statusArr = new int[s.Length];
        float[] freArr = new float[f.Length];
        for (int i = 0; i < s.Length; i++) statusArr[i] = toInt(s[i]);
        for (int i = 0; i < f.Length; i++) freArr[i] = toFloat(f[i]);
        chordCallback(statusArr, freArr, toInt(v[0]), toInt(v[1]), toInt(v[2]));
    }

    public void onRecordVolume(string msg)
    {
        if (volumeCallback != null) volumeCallback(toFloat(msg));
    }

    static float toFloat(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }
    static int toInt(string s) { return (int)float.Parse(s.Trim(), CultureInfo.InvariantCulture); }
}
