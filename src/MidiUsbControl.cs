/*
 * The OTG (USB-MIDI) keyboard of the piano lesson. The phone's USB-MIDI bridge reports to this
 * object by UnitySendMessage: a device attached or detached (its name) and note on/off (the MIDI
 * note number). Nothing is attached on this machine, so no message comes and the scene refuses the
 * OTG choice ("未检测到OTG键盘").
 */
using System;
using UnityEngine;

public class MidiUsbControl : MonoBehaviour
{
    public class MidiNoteMessage
    {
        public int note;
    }

    public delegate void MidiNoteEvent(MidiNoteMessage midiNoteMessage);

    public Action<string> midiOutputDeviceAttached;
    public Action<string> midiOutputDeviceDetached;
    public event MidiNoteEvent onMidiNoteOn;
    public event MidiNoteEvent onMidiNoteOff;

    void OnMidiDeviceAttached(string deviceName)
    {
        if (midiOutputDeviceAttached != null) midiOutputDeviceAttached(deviceName);
    }

    void OnMidiDeviceDetached(string deviceName)
    {
        if (midiOutputDeviceDetached != null) midiOutputDeviceDetached(deviceName);
    }

    void OnMidiNoteOn(string note)
    {
        if (onMidiNoteOn != null) onMidiNoteOn(new MidiNoteMessage { note = int.Parse(note) });
    }

    void OnMidiNoteOff(string note)
    {
        if (onMidiNoteOff != null) onMidiNoteOff(new MidiNoteMessage { note = int.Parse(note) });
    }
}
