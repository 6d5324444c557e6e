// Stand-in for the MIDIToolbox plug-in (a native live synthesiser): the notes played and stopped are written to the log.
using System.Collections.Generic;

namespace MIDIToolbox
{
    public class MidiToolbox
    {
        static bool created;
        static int bank, program;
        static readonly HashSet<int> sounding = new HashSet<int>();

        public static void create(int bankValue, int programValue)
        {
            created = true; bank = bankValue; program = programValue;
            UnityEngine.Debug.Log("[midi] synth ready (" + bankValue + ", " + programValue + ")");
        }

        public static void midiToolbox_playNode(int[] notes, int[] velocities, int channel = 0, float delay = 0f)
        {
            if (notes == null) return;
            for (int i = 0; i < notes.Length; i++)
            {
                int vel = velocities != null && i < velocities.Length ? velocities[i] : 100;
                lock (sounding) sounding.Add(notes[i]);
                UnityEngine.Debug.Log("[midi] note on " + notes[i] + " vel " + vel + (channel != 0 ? " ch " + channel : "") + (delay > 0 ? " after " + delay + " s" : "") + (created ? "" : " (synth not created)"));
            }
        }

        public static void midiToolbox_stopNode(int[] notes, int[] velocities, int channel = 0)
        {
            if (notes == null) return;
            foreach (int n in notes)
            {
                lock (sounding) sounding.Remove(n);
                UnityEngine.Debug.Log("[midi] note off " + n);
            }
        }

        public static void midiToolbox_free()
        {
            created = false;
            lock (sounding) sounding.Clear();
            UnityEngine.Debug.Log("[midi] synth freed");
        }
    }
}
