// Stand-in for the MidiPlayer plug-in (a native SoundFont score player): plays the notes of a parsed score render by a real clock and logs them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

public class MidiPlayer
{
    [DllImport("bgtandroid")]
    static extern int standin_renderNotes(IntPtr msRender, float[] rows, int cap);

    struct Note { public int track; public float start, dur; public int pitch, vel; }

    static readonly object gate = new object();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static List<Note> notes = new List<Note>();
    static HashSet<int> tracksOn = new HashSet<int>();
    static int trackCount;
    static bool playing;
    static double pos0, wall0, lastTime, speed = 1;
    static int next;
    static Timer timer;
    static SynchronizationContext context;
    static readonly Dictionary<string, float> reverb = new Dictionary<string, float>();

    public static void createWithMSRender(IntPtr msRender, string sf2Path)
    {
        free();
        int n = msRender == IntPtr.Zero ? 0 : standin_renderNotes(msRender, null, 0);
        float[] rows = new float[Math.Max(1, n) * 5];
        if (n > 0) standin_renderNotes(msRender, rows, n);
        lock (gate)
        {
            for (int i = 0; i < n; i++)
                notes.Add(new Note { track = (int)rows[5 * i], start = rows[5 * i + 1], dur = rows[5 * i + 2], pitch = (int)rows[5 * i + 3], vel = (int)rows[5 * i + 4] });
            notes.Sort((a, b) => a.start.CompareTo(b.start));
            trackCount = 0;
            foreach (Note x in notes) trackCount = Math.Max(trackCount, x.track + 1);
            for (int t = 0; t < trackCount; t++) tracksOn.Add(t);
        }
        UnityEngine.Debug.Log("[midi] player loaded " + n + " notes (" + trackCount + " tracks incl. metronome), sound font " + sf2Path);
    }

    public static void startAtTime(float time)
    {
        lock (gate)
        {
            pos0 = lastTime = time; wall0 = Now; playing = true;
            next = 0; while (next < notes.Count && notes[next].start < time) next++;
            context = SynchronizationContext.Current;
            if (timer == null) timer = new Timer(_ => Tick(), null, 20, 20);
        }
        UnityEngine.Debug.Log("[midi] play from " + time.ToString("0.00") + " s at speed " + speed);
    }

    public static void stop()
    {
        lock (gate) { if (!playing) return; pos0 = Current(); playing = false; }
        UnityEngine.Debug.Log("[midi] stop at " + pos0.ToString("0.00") + " s");
    }

    public static float curTime()
    {
        lock (gate) return (float)Current();
    }

    public static void setSpeed(float value)
    {
        lock (gate) { pos0 = Current(); wall0 = Now; speed = value; }
        UnityEngine.Debug.Log("[midi] speed " + value);
    }

    public static void turnOnTrack(int index) { lock (gate) tracksOn.Add(index); }

    public static void turnOffTrack(int index) { lock (gate) tracksOn.Remove(index); }

    public static void free()
    {
        lock (gate)
        {
            playing = false; notes.Clear(); tracksOn.Clear(); trackCount = 0; pos0 = lastTime = 0; next = 0;
            if (timer != null) { timer.Dispose(); timer = null; }
        }
    }

    public static void midi_resetReverb() { lock (gate) reverb.Clear(); UnityEngine.Debug.Log("[midi] reverb reset"); }
    public static void midi_changeReverbDryWetMix(float v) { SetReverb("DryWetMix", v); }
    public static void midi_changeReverbGain(float v) { SetReverb("Gain", v); }
    public static void midi_changeReverbMinDelayTime(float v) { SetReverb("MinDelayTime", v); }
    public static void midi_changeReverbMaxDelayTime(float v) { SetReverb("MaxDelayTime", v); }
    public static void midi_changeReverbDecayTimeAt0Hz(float v) { SetReverb("DecayTimeAt0Hz", v); }
    public static void midi_changeReverbDecayTimeAtNyquist(float v) { SetReverb("DecayTimeAtNyquist", v); }
    public static void midi_changeReverbRandomizeReflections(int v) { SetReverb("RandomizeReflections", v); }

    static void SetReverb(string name, float v)
    {
        lock (gate) reverb[name] = v;
        UnityEngine.Debug.Log("[midi] reverb " + name + " " + v);
    }

    static double Now { get { return clock.Elapsed.TotalSeconds; } }

    static double Current() { return playing ? pos0 + (Now - wall0) * speed : pos0; }

    // the notes whose start the clock has passed since the last tick are "played": written to the log on the main thread
    static void Tick()
    {
        List<string> lines = null;
        lock (gate)
        {
            if (!playing) return;
            double now = Current();
            while (next < notes.Count && notes[next].start <= now)
            {
                Note x = notes[next++];
                if (!tracksOn.Contains(x.track)) continue;
                if (lines == null) lines = new List<string>();
                lines.Add(x.track == trackCount - 1 && (x.pitch == 76 || x.pitch == 77) && x.dur <= 0.05f
                    ? "[midi] metronome " + (x.pitch == 76 ? "tick" : "tock")
                    : "[midi] note on " + x.pitch + " vel " + x.vel + " track " + x.track + " for " + x.dur.ToString("0.00") + " s");
            }
            lastTime = now;
        }
        if (lines == null) return;
        SendOrPostCallback log = _ => { foreach (string l in lines) UnityEngine.Debug.Log(l); };
        if (context != null) context.Post(log, null); else log(null);
    }
}
