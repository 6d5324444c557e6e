/*
 * Recolours a feedback toggle's Label text whenever the toggle changes: white while checked, grey
 * while unchecked.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackToggleScript_Process : MonoBehaviour
{
    public UnityEngine.UI.Toggle toggle;
    private UnityEngine.UI.Text txt;

    /// <summary>
    /// The colour is set only on changes, so a label keeps its scene colour until its toggle first
    /// flips.
    /// </summary>
    void Start()
    {
        toggle.onValueChanged.AddListener(txtColorChanged);

        txt = toggle.transform.Find("Label").GetComponent<UnityEngine.UI.Text>();
    }

    void txtColorChanged(bool isOn)
    {
        Color color = new Color();
        string value = isOn ? "#FFFFFFFF" : "#666666FF";
        ColorUtility.TryParseHtmlString(value, out color);
        txt.color = color;
    }


}
