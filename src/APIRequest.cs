/*
 * Client for the app's backend API over BestHTTP. The URL is the base address plus the relative
 * path as given; GET puts the parameters into the query string and POST sends them as form
 * fields (multipart when a file is attached). Every call carries the user's token and uid as
 * headers, together with the instrument and the headers the native side supplies. The callback
 * runs on the main thread with success = an HTTP 2xx reply and the body text; otherwise with a
 * short error text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BestHTTP;
using UnityEngine;

public class APIRequest
{
    public delegate void Callback(APIRequest request, bool success, string text);

    private const string DEFAULT_SERVER_URL = "http://127.0.0.1:5080/";

    private string baseUrl;
    private HTTPRequest httpRequest;

    /// <summary>
    /// The base address comes from APP_SERVER_URL; a non-empty host replaces it.
    /// </summary>
    public static APIRequest Create(string host = "")
    {
        APIRequest request = new APIRequest();
        string url = string.IsNullOrEmpty(host) ? Environment.GetEnvironmentVariable("APP_SERVER_URL") : host;
        if (string.IsNullOrEmpty(url))
        {
            url = DEFAULT_SERVER_URL;
        }
        request.baseUrl = url.EndsWith("/") ? url : url + "/";
        return request;
    }

    public APIRequest Send(HTTPMethods method, string path, Dictionary<string, string> args, Callback cb, string filePath = null)
    {
        string url = baseUrl + path;
        if (method == HTTPMethods.Get && args != null && args.Count > 0)
        {
            url += (url.Contains("?") ? "&" : "?") + BuildQuery(args);
        }

        httpRequest = new HTTPRequest(new Uri(url), method, (req, resp) =>
        {
            bool success = req.State == HTTPRequestStates.Finished && resp != null && resp.IsSuccess;
            string text;
            if (success)
            {
                text = resp.DataAsText;
            }
            else if (resp != null)
            {
                text = "HTTP " + resp.StatusCode + " " + resp.Message;
            }
            else
            {
                text = req.Exception != null ? req.Exception.Message : req.State.ToString();
            }

            if (!success)
            {
                Debug.LogWarning("[api] " + method + " " + path + " failed: " + text);
            }

            if (cb != null)
            {
                cb(this, success, text);
            }
        });
        httpRequest.DisableCache = true;

        httpRequest.SetHeader("token", Singleton<UserHelper>.Instance.TOKEN);
        httpRequest.SetHeader("uid", Singleton<UserHelper>.Instance.UID);
        httpRequest.SetHeader("instrument", Singleton<ApplicationData>.Instance.instrumentTypeInt.ToString());
        foreach (KeyValuePair<string, string> header in NativeBridgeHelper.getRequestHeaderDict())
        {
            httpRequest.SetHeader(header.Key, header.Value);
        }

        if (method != HTTPMethods.Get && args != null)
        {
            foreach (KeyValuePair<string, string> arg in args)
            {
                httpRequest.AddField(arg.Key, arg.Value);
            }
        }

        if (!string.IsNullOrEmpty(filePath))
        {
            if (File.Exists(filePath))
            {
                httpRequest.AddBinaryData("file", File.ReadAllBytes(filePath), Path.GetFileName(filePath));
            }
            else
            {
                Debug.LogWarning("[api] upload file not found: " + filePath);
            }
        }

        httpRequest.Send();
        return this;
    }

    private static string BuildQuery(Dictionary<string, string> args)
    {
        StringBuilder query = new StringBuilder();
        foreach (KeyValuePair<string, string> arg in args)
        {
            if (query.Length > 0)
            {
                query.Append('&');
            }
            query.Append(Uri.EscapeDataString(arg.Key)).Append('=').Append(Uri.EscapeDataString(arg.Value ?? string.Empty));
        }
        return query.ToString();
    }
}
