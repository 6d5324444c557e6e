/*
 * Drives a panel of seven sliders that each set one reverb parameter on MidiPlayer. Awake finds
 * Slider1 to Slider7 under Content/SliderPanel and labels each one. It gives each slider its range
 * and start value from the two parallel tables. It also binds a handler per slider that sends the
 * value to the player and updates that slider's value label. Close hides the panel, Reset calls
 * the player's reverb reset, and Apply sends all seven current slider values again. Slider number
 * i, table row i - 1 and the player call chosen in each switch must stay in the same order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MNReverbPanel : MonoBehaviour {

    /// <summary>
    /// Label text for each slider, in slider order, so index i - 1 belongs to Slider i.
    /// </summary>
    string[] stringNames = new string[] { "DryWetMix", "Gain", "MinDelayTime", "MaxDelayTime", "DecayTimeAt0Hz", "DecayTimeAtNyquist", "RandomizeReflections"};
    /// <summary>
    /// Each row is {min, max, start value} for the slider at the same index; for example, row 1
    /// makes Gain run from -20 to 20 and start at 1.
    /// </summary>
    float[][] valuesArr = new float[][] { 
        new float[] { 0, 100, 0.5f }, 
        new float[] { -20, 20, 1 }, 
        new float[] { 0.0001f, 1, 0.008f }, 
        new float[] { 0.0001f, 1, 0.05f}, 
        new float[] { 0.001f, 20, 1}, 
        new float[] { 0.001f, 20, 0.5f}, 
        new float[] { 1, 1000, 1}
    };

	void Awake() {
        // Counts from 1 because the child objects are named Slider1 to Slider7, while both tables
        // are read at i - 1.
        for (int i = 1; i <= 7; i++) {
            GameObject sliderGo = GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider" + i);
            Slider slider = sliderGo.GetComponent<Slider>();
            GameObjectPanelExtend.getChildByName(sliderGo, "Text").GetComponent<Text>().text = stringNames[i - 1];
            GameObjectPanelExtend.getChildByName(sliderGo, "ValueText").GetComponent<Text>().text = valuesArr[i - 1][2].ToString();
            // The range is set before the value so the start value is clamped against this row's
            // range and not against the slider's earlier one.
            slider.minValue = valuesArr[i - 1][0];
            slider.maxValue = valuesArr[i - 1][1];
            // The value is assigned before the listener is added, so this setup calls no player
            // setter; only later slider moves send values.
            slider.value = valuesArr[i - 1][2];
            // Each slider gets its own handler, because each one feeds a different player setter.
            switch (i) {
                case 1:
                    slider.onValueChanged.AddListener(onSilier1ValueChanged);
                    break;
                case 2:
                    slider.onValueChanged.AddListener(onSilier2ValueChanged);
                    break;
                case 3:
                    slider.onValueChanged.AddListener(onSilier3ValueChanged);
                    break;
                case 4:
                    slider.onValueChanged.AddListener(onSilier4ValueChanged);
                    break;
                case 5:
                    slider.onValueChanged.AddListener(onSilier5ValueChanged);
                    break;
                case 6:
                    slider.onValueChanged.AddListener(onSilier6ValueChanged);
                    break;
                case 7:
                    slider.onValueChanged.AddListener(onSilier7ValueChanged);
                    break;
                default: break;
            }
        }
        ClickListener.Get(GameObjectPanelExtend.getChildByName(gameObject, "Content/CloseButton"), 0).onClick = delegate (GameObject go) {
            gameObject.SetActive(false);
        };
        // Only the player is reset here; the sliders and their labels keep showing their current
        // values.
        ClickListener.Get(GameObjectPanelExtend.getChildByName(gameObject, "Content/ResetButton"), 0).onClick = delegate (GameObject go) {
            MidiPlayer.midi_resetReverb();
        };
        // Sends every slider's present value to the player in one pass, using the same
        // slider-to-setter mapping as the live handlers.
        ClickListener.Get(GameObjectPanelExtend.getChildByName(gameObject, "Content/ApplyButton"), 0).onClick = delegate (GameObject go) {
            for (int i = 1; i <= 7; i++) {
                GameObject sliderGo = GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider" + i);
                Slider slider = sliderGo.GetComponent<Slider>();
                float value = slider.value;
                switch (i) {
                    case 1:
                        MidiPlayer.midi_changeReverbDryWetMix(value);
                        break;
                    case 2:
                        MidiPlayer.midi_changeReverbGain(value);
                        break;
                    case 3:
                        MidiPlayer.midi_changeReverbMinDelayTime(value);
                        break;
                    case 4:
                        MidiPlayer.midi_changeReverbMaxDelayTime(value);
                        break;
                    case 5:
                        MidiPlayer.midi_changeReverbDecayTimeAt0Hz(value);
                        break;
                    case 6:
                        MidiPlayer.midi_changeReverbDecayTimeAtNyquist(value);
                        break;
                    case 7:
                        // The player takes an int for this parameter, so the slider value is
                        // truncated; for example, 3.7 becomes 3.
                        MidiPlayer.midi_changeReverbRandomizeReflections((int)value);
                        break;
                    default: break;
                }
            }
        };
    }

	/// <summary>
	/// Each handler applies the value live, then writes it into that slider's ValueText, finding
	/// the label by its path on every call.
	/// </summary>
	private void onSilier1ValueChanged(float value) {
        MidiPlayer.midi_changeReverbDryWetMix(value);
        GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider1/ValueText").GetComponent<Text>().text = value.ToString();
    }
    private void onSilier2ValueChanged(float value) {
        MidiPlayer.midi_changeReverbGain(value);
        GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider2/ValueText").GetComponent<Text>().text = value.ToString();
    }
    private void onSilier3ValueChanged(float value) {
        MidiPlayer.midi_changeReverbMinDelayTime(value);
        GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider3/ValueText").GetComponent<Text>().text = value.ToString();
    }
    private void onSilier4ValueChanged(float value) {
        MidiPlayer.midi_changeReverbMaxDelayTime(value);
        GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider4/ValueText").GetComponent<Text>().text = value.ToString();
    }
    private void onSilier5ValueChanged(float value) {
        MidiPlayer.midi_changeReverbDecayTimeAt0Hz(value);
        GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider5/ValueText").GetComponent<Text>().text = value.ToString();
    }
    private void onSilier6ValueChanged(float value) {
        MidiPlayer.midi_changeReverbDecayTimeAtNyquist(value);
        GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider6/ValueText").GetComponent<Text>().text = value.ToString();
    }
    private void onSilier7ValueChanged(float value) {
        // Truncated to int as in Apply, while the label receives the float value.
        MidiPlayer.midi_changeReverbRandomizeReflections((int)value);
        GameObjectPanelExtend.getChildByName(gameObject, "Content/SliderPanel/Slider7/ValueText").GetComponent<Text>().text = value.ToString();
    }
}
