/*
 * Sends one usage record as an HTTP GET to the log service's web-tracking endpoint. The fields go
 * into the query string after the API version, and the request is fire-and-forget with no
 * callback. logEnable gates every call.
 */
using BestHTTP;
using System;
using UnityEngine;

/// <summary>
/// 埋点上传日志到 SLS
/// </summary>
public class LogTracker
{
    private const string project = "your-sls-project";
    private const string logstore = "unity_debug";
    private const string serviceAddr = "cn-hangzhou.sls.aliyuncs.com";

    private static bool logEnable = true;

    public static void Log(string logString, LogTrackerType type)
    {
        if (!logEnable)
            return;

        var param = string.Empty;

        // Every field starts with "&" because the URL already carries "?APIVersion=0.6.0" before
        // the parameters are appended.
        param += "&Type=" + WWW.EscapeURL(type.ToString());
        param += "&Message=" + WWW.EscapeURL(logString);

        param += "&UID=" + Singleton<UserHelper>.Instance.UID;
        param += "&Phone=" + Singleton<UserHelper>.Instance.TELPHONE;
        param += "&Device_Model=" + WWW.EscapeURL(SystemInfo.deviceModel);
        param += "&Version=" + WWW.EscapeURL(Application.version);

        //拼凑url
        var url = "https://" + project + "." + serviceAddr + "/logstores/" + logstore + "/track?APIVersion=0.6.0" + param;
        sendRequest(url);
    }

    private static void sendRequest(string url)
    {
        var request = new HTTPRequest(new Uri(url), HTTPMethods.Get)
        {
            DisableCache = true,
        };
        request.Send();
    }
}
