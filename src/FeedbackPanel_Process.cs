/*
 * Runs the feedback form: a set of category toggles and a free-text field whose combined state
 * enables the submit button, and a submit action that posts the checked categories and the text to
 * the "complaint" endpoint. Init wires every listener from Awake. OnToggleVlueChanged and
 * OnValueChange both recompute the button state from the shared toggle count and the text length.
 * RequestComplete closes the panel after a successful post.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using BestHTTP;
using System;
using Random = UnityEngine.Random;
using DG.Tweening;

public class FeedbackPanel_Process : MonoBehaviour
{
    private UnityEngine.UI.Toggle[] toggles;

    private UnityEngine.UI.InputField message;
    private UnityEngine.UI.Text size;
    private UnityEngine.UI.Button gobackBtn;

    private UnityEngine.UI.Button submitBtn;


    private APIRequest req;

    /// <summary>
    /// Number of toggles currently on: plus one per check, minus one per uncheck. It starts at 0,
    /// so a toggle already on before its listener is attached is not counted.
    /// </summary>
    private int count = 0;

    // Use this for initialization

    void Awake()
    {
        Init();

    }

    private void Init()
    {
        // Only toggles under TopPanel take part, and this same array is what submitBtnClick scans
        // for checked categories.
        toggles = this.transform.Find("TopPanel").GetComponentsInChildren<UnityEngine.UI.Toggle>();

        for (int i = 0; i < toggles.Length; i++)
        {
            UnityEngine.UI.Toggle toggle = toggles[i];

            toggle.onValueChanged.AddListener(OnToggleVlueChanged);
        }

        message = this.transform.Find("MessagePanel/InputField").GetComponent<UnityEngine.UI.InputField>();
        size = this.transform.Find("MessagePanel/InputField/Number").GetComponent<UnityEngine.UI.Text>();


        submitBtn = this.transform.Find("SubmitButton").GetComponent<UnityEngine.UI.Button>();
        gobackBtn = this.transform.Find("TitleBar/GoBackButton").GetComponent<UnityEngine.UI.Button>();

        this.SetAction();

    }

    void SetAction()
    {
        message.onValueChange.AddListener(OnValueChange);
        submitBtn.onClick.AddListener(submitBtnClick);
        gobackBtn.onClick.AddListener(gobackBtnClick);
    }

    void OnToggleVlueChanged(bool isOn)
    {
        if (isOn)
            count++;
        else
            count--;

        // Enables submit when at least one category is checked or the text is longer than two
        // characters. OnValueChange applies the same rule, so either event leaves the button
        // consistent.
        if (count > 0 || message.text.Length > 2)
            submitBtnStatusChange(true);
        else
            submitBtnStatusChange(false);

        //如果有一个被选
    }

    void OnValueChange(string value)
    {
        // The counter is rewritten only up to 500 characters; from 501 on it keeps the last value
        // shown.
        if (message.text.Length <= 500)
            size.text = message.text.Length + "/" + 500;

        if (message.text.Length > 2 || count > 0)
        {
            submitBtnStatusChange(true);
        }
        else
        {
            submitBtnStatusChange(false);
        }
    }

    void submitBtnClick()
    {
        string choice = string.Empty;

        string msg = message.text;

        // Builds a list of checked labels, each prefixed with a comma, then drops the leading
        // comma. With labels A and B checked, the loop yields ",A,B" and Substring(1) gives "A,B".
        foreach (var toggle in toggles)
        {
            if (toggle.isOn)
                choice += "," + toggle.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text;
        }

        if (choice.Length > 1)
            choice = choice.Substring(1);

        // Sends when either the message or the category list is non-empty, with the categories as
        // "title" and the raw text as "content".
        if (msg.Length > 0 || choice.Length > 0)
        {
            Dictionary<string, string> params_send = new Dictionary<string, string>();
            params_send.Add("title", choice);
            params_send.Add("content", msg);

            // The request object is kept in req, and the callback only forwards the success flag
            // and body to RequestComplete.
            this.req = APIRequest.Create(string.Empty).Send(HTTPMethods.Post, "complaint", params_send, (apiRequest, isSuccess, responseText) =>
            {
                RequestComplete(isSuccess, responseText);
            });
        }
        //发送反馈消息


        Debug.Log("submitBtnClick type: " + choice + "\n msg: " + msg);
    }

    void RequestComplete(bool isSuccess, string responseText)
    {
        // Only a success shows the toast and closes the panel; on failure the form stays open with
        // its input intact.
        if (isSuccess)
        {
            PanelManager.Instance.ShowPanleWithAnim(UIName.ToastPanel, null, 0, "反馈成功");
            PanelManager.Instance.ClosePanelWidthAnim(UIName.FeedbackPanel);
        }
    }

    void gobackBtnClick()
    {
        Debug.Log("submitBtnClick");

        PanelManager.Instance.ClosePanelWidthAnim(UIName.FeedbackPanel);
    }

    void submitBtnStatusChange(bool enable)
    {
        submitBtn.interactable = enable;
        // The tint and the sprite loaded from Resources both follow the same flag as interactable.
        submitBtn.image.color = enable ? ColorConfig.GetColor(255) : Color.white;
        submitBtn.GetComponent<Image>().sprite = enable ?
            Resources.Load<Sprite>("Textures/Mine/feedback_submit_normal") : Resources.Load<Sprite>("Textures/Mine/feedback_submit_disable");


    }
}
