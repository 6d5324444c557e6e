/*
 * Shows the user's message list. On Awake it requests message/message_index, hands the returned
 * array to a UIWarpContent list and then marks the messages read on the server. For each item
 * index the list initialises, onInitializeItem reads that entry from the shared data array. It
 * fills in the text and date and attaches a click action according to link_type. data is set in
 * Callback just before _uiWarp.Init is called, so items are never initialised without it.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.SceneManagement;
using BestHTTP;
using System;

public class MessageCenterPanel_Process : MonoBehaviour
{
    private UIWarpContent _uiWarp;

    private UnityEngine.UI.Button gobackBtn;
    private UnityEngine.UI.Text msg;
    private UnityEngine.UI.Text date;
    /// <summary>
    /// Response array shared by Callback, onInitializeItem and the click closures; the closures
    /// read it at click time, not when they are created.
    /// </summary>
    private JSONArray data;

    private APIRequest req;
    private APIRequest readReq;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        gobackBtn = this.transform.Find("TitleBar/GoBackButton").GetComponent<UnityEngine.UI.Button>();
        _uiWarp = this.transform.Find("Scroll View").GetComponent<UIWarpContent>();
        // Hooked up before SendRequest, so the handler is in place by the time Callback
        // initialises the list.
        _uiWarp.onInitializeItem = onInitializeItem;

        SetAction();

        SendRequest();
    }

    void SendRequest()
    {
        this.req = APIRequest.Create(string.Empty).Send(HTTPMethods.Get, "message/message_index", null, Callback);
    }

    void Callback(APIRequest apirequest, bool issuccess, string responsetext)
    {
        // A failed request gives no JSON and an error of -1, so transport failures and server
        // errors reach the same network-error toast.
        JSONNode resultJson = issuccess ? JSONNode.Parse(responsetext) : null;

        int error = issuccess ? (int)resultJson["error"] : -1;

        if (issuccess && error == 0)
        {
            // The set_read post that follows runs whether or not the array has entries; it sends
            // no parameters and its callback does nothing.
            data = resultJson["data"].AsArray;

            // An empty array skips list initialisation and only shows the no-messages toast.
            if (data.Count > 0)
            {
                _uiWarp.Init(data.Count);
            }
            else
            {
                PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "暂无消息");
            }

            //设置已读
            this.readReq = APIRequest.Create(string.Empty).Send(HTTPMethods.Post, "message/set_read", null, (request, success, text) =>
            {

            });
        }
        else
        {
            PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "网络错误");
        }
    }

    void onInitializeItem(GameObject item, int index)
    {
        // Clears any handler this item object kept from an earlier index before the switch decides
        // whether to attach a new one. -1, NoAction and any unlisted link type all end with no
        // handler.
        ClickListener.Get(item).onClick = null;
        switch ((int)data[index]["link_type"])
        {
            case -1:
            {
                break;
            }
            case (int)NotificationType.WebPage:
            {
                // The closure captures index and looks up the entry's url at click time, opening
                // it in web-browser mode.
                ClickListener.Get(item).onClick = (go) =>
                {
                    Debug.Log(" 网页 : messagePanelClick " + index);
                    NativeBridgeHelper.OpenURL(data[index]["url"], (int)NativeURLOpenType.WebBrowser);
                };

                break;
            }
            case (int)NotificationType.Payment:
            {
                ClickListener.Get(item).onClick = (go) =>
                {
                    Debug.Log(" 支付 : messagePanelClick " + index);

                    // Opens the pay panel with the entry's id as its parameter.
                    PanelManager.Instance.ShowPanle(UIName.PayPanel, null, (string)data[index]["id"]);
                };
                break;
            }
            case (int)NotificationType.NoAction:
            {
                break;
            }
        }

        // msg and date are reused to point at the current item's children; they carry nothing from
        // one item to the next.
        msg = item.transform.Find("Msg").GetComponent<UnityEngine.UI.Text>();
        date = item.transform.Find("Date").GetComponent<UnityEngine.UI.Text>();

        msg.text = data[index]["message_data"];

        // push_time is formatted by UtilTools.GetTime with mode 1.
        date.text = UtilTools.GetTime(data[index]["push_time"], 1);
    }

    void SetAction()
    {
        gobackBtn.onClick.AddListener(gobackBtnClick);
    }

    void gobackBtnClick()
    {
        Debug.Log("gobackBtnClick");

        PanelManager.Instance.ClosePanelWidthAnim(UIName.MessageCenterPanel);
    }
}
