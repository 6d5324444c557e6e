// Own pitch helpers (namespace MyDll): MIDI pitch to frequency, and the tuner's per-string windows.
using System;

namespace MyDll
{
    public class PitchUtil
    {
        // equal temperament, A4 (MIDI 69) = 440 Hz
        public static float getFre(int midi)
        {
            return (float)(440.0 * Math.Pow(2.0, (midi - 69) / 12.0));
        }

        public static float getFreNew(int midi)
        {
            return getFre(midi);
        }

        // one rule per string (pos = string index, at most maxPos + 1 strings): the window reaches halfway (in pitch) to the
        // neighbouring strings, or a semitone where there is none; cursorStep turns Hz into cursor pixels (120 px at the edge)
        public static TunerRule[] initSpecialTuner(TunerInfo info, int maxPos)
        {
            if (info.freArr == null) return new TunerRule[0];
            int n = Math.Min(info.freArr.Length, maxPos + 1);
            TunerRule[] rules = new TunerRule[n];
            float semi = (float)Math.Pow(2.0, 1 / 12.0);
            for (int i = 0; i < n; i++)
            {
                float fre = info.freArr[i];
                float lower = 0f, upper = float.MaxValue;
                for (int j = 0; j < info.freArr.Length; j++)
                {
                    float f = info.freArr[j];
                    if (f < fre && f > lower) lower = f;
                    if (f > fre && f < upper) upper = f;
                }
                if (lower == 0f) lower = fre / semi;
                if (upper == float.MaxValue) upper = fre * semi;
                float min = (float)Math.Sqrt(lower * fre), max = (float)Math.Sqrt(upper * fre);
                string name = info.keys != null && i < info.keys.Length ? info.keys[i] : "";
                rules[i] = new TunerRule(i, name, fre, min, max, 120f / Math.Max(0.01f, max - fre), name);
            }
            return rules;
        }
    }
}
