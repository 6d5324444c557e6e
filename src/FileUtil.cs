/*
 * Fetches score files (.ralvebex) into Application.persistentDataPath + "/ralvebex/", named by the
 * last segment of their URL. A file already there is reused and reported at once. The callback
 * gets the HTTP status code (0 when no reply came) and the local path on success.
 */
using System;
using System.IO;
using BestHTTP;
using UnityEngine;

public class FileUtil
{
    /// <summary>
    /// Every call in this file passes null for the request.
    /// </summary>
    public delegate void DownloadCallback(APIRequest request, bool success, int code, string path);

    public static void downloadRalvebex(string url, DownloadCallback callback)
    {
        Uri uri;
        // An empty or non-absolute URL fails at once with code 0 and no path, without sending
        // anything.
        if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
        {
            Debug.LogWarning("[ralvebex] bad url: " + url);
            callback(null, false, 0, null);
            return;
        }

        string dir = Application.persistentDataPath + "/ralvebex/";
        // The name comes from the URL path only, so the query is left out:
        // ".../s/abc.ralvebex?v=2" gives "abc.ralvebex". A path ending in "/" falls back to a hex
        // name built from the URL's hash.
        string name = Path.GetFileName(uri.LocalPath);
        if (string.IsNullOrEmpty(name))
        {
            name = url.GetHashCode().ToString("x8") + ".ralvebex";
        }
        string path = dir + name;

        // Any file already at that path is reported as a 200 success, without asking the server.
        if (File.Exists(path))
        {
            callback(null, true, 200, path);
            return;
        }

        HTTPRequest request = new HTTPRequest(uri, (req, resp) =>
        {
            if (req.State == HTTPRequestStates.Finished && resp != null && resp.IsSuccess)
            {
                try
                {
                    // The directory is created only when saving. A failed write reports failure
                    // with the server's status code.
                    Directory.CreateDirectory(dir);
                    File.WriteAllBytes(path, resp.Data);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[ralvebex] save failed " + path + ": " + e.Message);
                    callback(null, false, resp.StatusCode, null);
                    return;
                }
                callback(null, true, resp.StatusCode, path);
            }
            else
            {
                Debug.LogWarning("[ralvebex] download failed " + url + ": " + req.State);
                // When no reply arrived, the code is 0.
                callback(null, false, resp != null ? resp.StatusCode : 0, null);
            }
        });
        request.DisableCache = true;
        request.SetHeader("token", Singleton<UserHelper>.Instance.TOKEN);
        request.SetHeader("uid", Singleton<UserHelper>.Instance.UID);
        request.Send();
    }
}
