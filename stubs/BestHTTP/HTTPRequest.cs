// Stand-in for BestHTTP's HTTPRequest, HTTPRequestStates and ConnectionBase (HttpClient underneath; only hosts on this machine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Caching;
using BestHTTP.Forms;

namespace BestHTTP
{
    // Order matters: callers compare with "<" (Initial < Queued < Processing < Finished < ...).
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public abstract class ConnectionBase { }

    public class HTTPRequest
    {
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            UseCookies = false,
            AllowAutoRedirect = false,
            ConnectTimeout = TimeSpan.FromSeconds(20),
        }) { Timeout = Timeout_Infinite };
        private static TimeSpan Timeout_Infinite { get { return System.Threading.Timeout.InfiniteTimeSpan; } }

        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<Tuple<string, byte[], string, string>> binaries = new List<Tuple<string, byte[], string, string>>();
        private readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private int finishing;
        private volatile bool aborted;

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public bool DisableCache { get; set; }
        public object Tag { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public byte[] RawData { get; set; }
        public HTTPFormUsage FormUsage { get; set; }
        public TimeSpan Timeout { get; set; }
        public TimeSpan ConnectTimeout { get; set; }

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
            // ConnectTimeout is stored but never read; connecting always uses the shared client's
            // fixed 20 s, unlike BestHTTP, which applies this property to each request.
            ConnectTimeout = TimeSpan.FromSeconds(20);
        }

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddBinaryData(string fieldName, byte[] content, string fileName = null, string mimeType = null)
        {
            binaries.Add(Tuple.Create(fieldName, content, fileName ?? fieldName, mimeType ?? "application/octet-stream"));
        }

        public void SetHeader(string name, string value) { headers[name] = new List<string> { value }; }

        public void AddHeader(string name, string value)
        {
            List<string> list;
            if (!headers.TryGetValue(name, out list)) headers[name] = list = new List<string>();
            list.Add(value);
        }

        // Starts the request; the callback runs on the thread whose SynchronizationContext was current here.
        public HTTPRequest Send()
        {
            var ctx = SynchronizationContext.Current;
            State = HTTPRequestStates.Queued;
            // Only file and loopback addresses are served: any other host finishes at once with
            // state Error and no network traffic, whereas BestHTTP sends requests to remote hosts.
            if (!Uri.IsFile && !Uri.IsLoopback)
            {
                UnityEngine.Debug.Log("[http] not sent (host is not this machine): " + MethodType + " " + Uri.OriginalString);
                Finish(ctx, HTTPRequestStates.Error, null, new Exception("Host not reachable from this machine: " + Uri.Host));
                return this;
            }
            string cacheFile = (MethodType == HTTPMethods.Get && !DisableCache && !Uri.IsFile) ? HTTPCacheService.FileFor(Uri) : null;
            Task.Run(() => Run(ctx, cacheFile));
            return this;
        }

        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished) return;
            aborted = true;
            cts.Cancel();
            Finish(SynchronizationContext.Current, HTTPRequestStates.Aborted, null, null);
        }

        private async Task Run(SynchronizationContext ctx, string cacheFile)
        {
            try
            {
                if (Uri.IsFile)
                {
                    string path = Uri.LocalPath;
                    bool ok = File.Exists(path);
                    Finish(ctx, HTTPRequestStates.Finished, new HTTPResponse(ok ? 200 : 404, ok ? "OK" : "Not Found", ok ? File.ReadAllBytes(path) : new byte[0], null, false), null);
                    return;
                }
                // A cached reply is returned whenever its file exists, with no expiry or
                // revalidation, whereas BestHTTP's cache follows the server's caching headers.
                if (cacheFile != null && File.Exists(cacheFile))
                {
                    Finish(ctx, HTTPRequestStates.Finished, new HTTPResponse(200, "OK", File.ReadAllBytes(cacheFile), null, true), null);
                    return;
                }
                cts.CancelAfter(Timeout);
                Uri target = Uri;
                for (int redirects = 0; ; redirects++)
                {
                    using (var msg = BuildMessage(target))
                    using (var resp = await client.SendAsync(msg, cts.Token).ConfigureAwait(false))
                    {
                        int code = (int)resp.StatusCode;
                        // Redirects are followed at most five times and only to this machine,
                        // where BestHTTP also follows them to other hosts.
                        if (code >= 300 && code < 400 && resp.Headers.Location != null && redirects < 5)
                        {
                            target = new Uri(target, resp.Headers.Location);
                            if (!target.IsLoopback) throw new Exception("Redirect off this machine refused: " + target);
                            continue;
                        }
                        byte[] data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        var hdrs = new Dictionary<string, List<string>>();
                        foreach (var h in resp.Headers.Concat(resp.Content.Headers))
                            hdrs[h.Key.ToLowerInvariant()] = h.Value.ToList();
                        var response = new HTTPResponse(code, resp.ReasonPhrase, data, hdrs, false);
                        if (cacheFile != null && response.IsSuccess) HTTPCacheService.Store(cacheFile, data);
                        Finish(ctx, HTTPRequestStates.Finished, response, null);
                        return;
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                Finish(ctx, aborted ? HTTPRequestStates.Aborted : HTTPRequestStates.TimedOut, null, e);
            }
            catch (Exception e)
            {
                Finish(ctx, HTTPRequestStates.Error, null, e);
            }
        }

        private HttpRequestMessage BuildMessage(Uri target)
        {
            var method = MethodType == HTTPMethods.Merge ? new HttpMethod("MERGE") : new HttpMethod(MethodType.ToString().ToUpperInvariant());
            var msg = new HttpRequestMessage(method, target);
            if (binaries.Count > 0 || (FormUsage == HTTPFormUsage.Multipart && fields.Count > 0))
            {
                var mp = new MultipartFormDataContent();
                foreach (var f in fields) mp.Add(new StringContent(f.Value), f.Key);
                foreach (var b in binaries)
                {
                    var part = new ByteArrayContent(b.Item2);
                    part.Headers.ContentType = MediaTypeHeaderValue.Parse(b.Item4);
                    mp.Add(part, b.Item1, b.Item3);
                }
                msg.Content = mp;
            }
            else if (fields.Count > 0)
                msg.Content = new FormUrlEncodedContent(fields);
            else if (RawData != null)
                msg.Content = new ByteArrayContent(RawData);
            foreach (var h in headers)
            {
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                {
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return msg;
        }

        // Hands the result to the caller's thread once; an Abort made before it is delivered wins.
        private void Finish(SynchronizationContext ctx, HTTPRequestStates state, HTTPResponse response, Exception error)
        {
            if (Interlocked.Exchange(ref finishing, 1) == 1) return;
            SendOrPostCallback deliver = _ =>
            {
                if (aborted) { State = HTTPRequestStates.Aborted; Response = null; }
                else { State = state; Response = response; Exception = error; }
                if (Callback != null) Callback(this, Response);
            };
            if (ctx != null) ctx.Post(deliver, null); else deliver(null);
        }
    }
}
