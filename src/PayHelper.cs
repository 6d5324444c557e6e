/*
 * Drives a payment flow. PayCharge or PayChargeWithGoods posts goods and channel to
 * payment/create, and the returned data becomes a charge string handed to
 * NativeBridgeHelper.PayWithCharge. The native side later reports back through OnPayResult. The
 * Apple purchase and restore methods skip the server step and only record the parent object before
 * calling the bridge. The item name, goods id, channel and price fields are shared between the
 * request and the result callback, so a result is read against whatever the latest call stored. On
 * success OnPayResult refreshes the profile from the me endpoint and raises onPayCallback(true).
 */
using System.Collections.Generic;
using BestHTTP;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PayHelper : MonoBehaviour
{
    /// <summary>
    /// Signature for onPayCallback; the shown code only ever passes true, and only on a reported
    /// success.
    /// </summary>
    public delegate void PayDelegate(bool paySuccess);

    /// <summary>
    /// Set by SetParentObj and by the Apple methods, and cleared at the end of every OnPayResult
    /// call.
    /// </summary>
    private GameObject parentObj;
    private string payItemName;
    private string payGoodsId;
    private string payChannel;
    private double payPrice;

    private static PayHelper _instance;

    public event PayDelegate onPayCallback;

    /// <summary>
    /// Lazily creates a GameObject named PayHelper holding this component and keeps it across scene
    /// loads, so the pending payment fields survive a scene change.
    /// </summary>
    public static PayHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "PayHelper";
                _instance = go.AddComponent<PayHelper>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public void SetParentObj(GameObject obj)
    {
        parentObj = obj;
    }

    // 支付宝|微信支付接口
    public void PayChargeWithGoods(string goods_id, string goods, string channel, string itemName, string code = "", string coupon = "")
    {
        // Stored before the request so that OnPayResult can label tracking events and pick
        // channel-specific ids once the native payment returns.
        payItemName = itemName;
        payGoodsId = goods_id;
        payChannel = channel;

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict["goods"] = goods;
        dict["channel"] = channel;
        // The phone comes from the in-memory user data in UserHelper, not from PlayerPrefs.
        dict["phone"] = Singleton<UserHelper>.Instance.myUserData.telphone;
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "正在创建支付");
        APIRequest.Create(string.Empty).Send(HTTPMethods.Post, "payment/create", dict, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode jsonResult = JSON.Parse(responseText);

                // A failed parse or a missing data node shows an error toast and stops, so nothing
                // reaches the native bridge.
                if (jsonResult == null || jsonResult["data"].IsNull)
                {
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "ERROR：数据异常！");
                    return;
                }

                // A nonzero error code shows the server's own message as the toast.
                int errorCode = jsonResult["error"].AsInt;
                if (errorCode != 0)
                {
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, jsonResult["message"]);
                    return;
                }

                // The integer amount is divided by 100 in float before widening to double; for
                // example, 1999 gives a price of about 19.99.
                payPrice = (double)(jsonResult["data"]["amount"].AsInt / 100.0f);

                // The whole data object, serialized back to JSON, is the charge string sent to the
                // native payment call.
                string charge = jsonResult["data"].ToString();
                Debug.Log("data: " + charge);
                NativeBridgeHelper.PayWithCharge(charge);
            }
            else
            {
                // Transport failures show the raw response text after the network-error prefix.
                PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "网络错误:" + responseText);
            }
        });
    }

    /// <summary>
    /// Convenience entry that uses goods_id as the goods value sent to the server.
    /// </summary>
    public void PayCharge(string goods_id, string channel, string itemName, string code = "", string coupon = "")
    {
        string goods = goods_id;

        PayChargeWithGoods(goods_id, goods, channel, itemName, code, coupon);
    }

    // 原生调用js方法 接收支付结果
    public void OnPayResult(string message)
    {
        // The message is either a bare status code or a dash-separated form of status, price,
        // channel and an optional error text; for example, 0-19.99-wx parses to status 0, price
        // 19.99 and channel wx.
        PanelManager.Instance.ClosePanel(UIName.ToastPanel);
        string errMsg = string.Empty;

        // When no goods id was stored, both the goods id and the item name become payFromWeb, so
        // tracking still has a label.
        if (message.Contains("-"))
        {
            string[] results = message.Split('-');
            // double.Parse throws if the second part is not a number, and indexing throws if fewer
            // than three parts exist.
            payPrice = double.Parse(results[1]);
            payChannel = results[2];
            message = results[0];
            if (results.Length > 3)
            {
                errMsg = results[3];
            }
            if (string.IsNullOrEmpty(payGoodsId))
            {
                payGoodsId = "payFromWeb";
                payItemName = "payFromWeb";
            }
        }

        // Status 0 is success: the profile reload runs asynchronously, a ReloadMine event is sent,
        // the pay panel closes and subscribers get true.
        if (message == "0")
        {
            APIRequest.Create(string.Empty).Send(HTTPMethods.Get, "me", null, (apiRequest, isSuccess, responseText) => {
                RequestUserDataComplete(isSuccess, responseText);
            });

            Singleton<EventManager>.Instance.Send("ReloadMine");
            PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "支付成功");
            PanelManager.Instance.ClosePanelWidthAnim(UIName.PayPanel);

            if (onPayCallback != null)
            {
                onPayCallback(true);
            }
        }
        else
        {
            // Analytics ids are chosen by channel: wx maps to one id and any other channel to the
            // other.
            string channelId = payChannel == "wx" ? "pay-504" : "pay-503";
            string trackContent = payItemName + "-" + (payChannel == "wx" ? "微信" : "支付宝");

            // Status 5 is handled as a cancel, with its own ids and a cancel suffix; every other
            // status counts as a failure and appends the raw status text.
            if (message == "5")
            {
                PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "取消支付");
                channelId = payChannel == "wx" ? "pay-506" : "pay-505";
                trackContent += "-取消支付";
            }
            else
            {
                PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "支付失败：" + message);
                trackContent = trackContent + "-支付失败-" + message;
            }

            // The event payload is the item name joined with the UID, which is 0 when not logged
            // in.
            Umeng.Analytics.Event(channelId, payItemName + "-" + Singleton<UserHelper>.Instance.UID);

            LogTracker.Log(trackContent, LogTrackerType.PayError);
        }

        // Runs after both success and failure, so each result ends the association with the parent
        // object.
        parentObj = null;

    }

    //苹果支付
    public void PayWithAppleIAP(GameObject showOnGameObjcet, string identifier)
    {
        // Sends the identifier straight to the bridge with no server order, so price and channel
        // keep earlier values unless the dashed result message supplies them.
        parentObj = showOnGameObjcet;
        NativeBridgeHelper.PayWithCharge(identifier);
    }

    //恢复上次购买信息
    public void restoreIAPProducts(GameObject showOnGameObjcet)
    {
        parentObj = showOnGameObjcet;
        NativeBridgeHelper.restoreIAPProducts();
    }

    #region 支付接口
    /// <summary>
    /// Reads the error field from the parsed response, then copies avatar, nickname, VIP and
    /// receive flags into the shared user data; VIP end time and level are only overwritten when
    /// is_vip is 1. Changes stay in memory, since nothing here writes PlayerPrefs.
    /// </summary>
    private void RequestUserDataComplete(bool isSuccess, string responseText)
    {
        JSONNode jsonResult = JSON.Parse(responseText);
        int code = jsonResult["error"];
        if (isSuccess && code == 0)
        {
            JSONNode jsonData = jsonResult["data"];
            Singleton<UserHelper>.Instance.myUserData.avatar_url = jsonData["avatar_url"];
            Singleton<UserHelper>.Instance.myUserData.nickname = jsonData["username"];
            Singleton<UserHelper>.Instance.myUserData.isVIP = jsonData["is_vip"].AsInt;
            Singleton<UserHelper>.Instance.myUserData.isReceive = jsonData["is_receive"].AsInt;
            if (jsonData["is_vip"].AsInt == 1)
            {
                JSONNode vip_info = jsonData["vip_info"];
                Singleton<UserHelper>.Instance.myUserData.endTime = vip_info["end_time"];
                Singleton<UserHelper>.Instance.myUserData.vipLevel = vip_info["vip_type"].AsInt;
            }
        }
    }
    #endregion
}
