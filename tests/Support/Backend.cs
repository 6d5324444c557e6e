// Starts the backend stand-in (stubs/server) once for the test run, on a free port of this machine.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The server process and its printed lines are static and shared by every test; the assembly
/// attribute above turns off parallel test runs.
/// </summary>
public static class Backend
{
    /// <summary>
    /// Guards Start so two callers cannot launch two servers.
    /// </summary>
    static readonly object s_Lock = new object();
    static Process s_Server;
    /// <summary>
    /// Every line the server printed to stdout or stderr, kept for the whole run. It is locked on
    /// itself because the output callbacks run on other threads.
    /// </summary>
    static readonly List<string> s_Lines = new List<string>();
    public static string Url { get; private set; }

    public static string RepoRoot
    {
        get
        {
            // Walks up from the test binaries' folder to the first folder that holds stubs/server.
            // With no such folder up the chain, dir becomes null and reading FullName throws.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "server"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>Starts the server if it isn't running (or restarts it, on the same address, with other settings).</summary>
    public static string Start(Dictionary<string, string> env = null)
    {
        lock (s_Lock)
        {
            // A running server is reused only when no settings are passed; any env, even an empty
            // one, restarts it.
            if (s_Server != null && !s_Server.HasExited && env == null) return Url;
            Stop();
            // The port is picked once, by binding a listener to port 0 and reading the port the OS
            // assigned, and is then released. Restarts keep the same URL, so hosts already given
            // it still reach the server.
            if (Url == null)
            {
                var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/"; l.Stop();
            }
            // Runs the first AppServer.dll found under the stub's bin folder with dotnet, from
            // that DLL's own folder.
            var dll = Directory.GetFiles(Path.Combine(RepoRoot, "stubs", "server", "bin"), "AppServer.dll", SearchOption.AllDirectories).First();
            var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
            {
                RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(dll)
            };
            psi.Environment["APP_SERVER_URL"] = Url;
            psi.Environment["SERVER_TEST_ADMIN"] = "1";
            // The fixed variables are set first, so entries in env can override them.
            foreach (var kv in env ?? new Dictionary<string, string>()) psi.Environment[kv.Key] = kv.Value;
            s_Server = Process.Start(psi);
            s_Server.OutputDataReceived += (_, e) => { if (e.Data != null) lock (s_Lines) s_Lines.Add(e.Data); };
            s_Server.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (s_Lines) s_Lines.Add(e.Data); };
            s_Server.BeginOutputReadLine(); s_Server.BeginErrorReadLine();
            // Each start adds another exit handler, which kills the server when the test process
            // ends.
            AppDomain.CurrentDomain.ProcessExit += (_, __) => Stop();
            using var http = new HttpClient();
            // Polls GET start up to 100 times, 100 ms apart (about 10 s), and returns the URL on
            // the first success. Connection errors and failing statuses both just retry.
            for (int i = 0; i < 100; i++)
            {
                try { http.GetAsync(Url + "start").Result.EnsureSuccessStatusCode(); return Url; }
                catch { Thread.Sleep(100); }
            }
            throw new Exception("backend stand-in did not start");
        }
    }

    public static void Stop()
    {
        // Kills the whole process tree and waits for it to exit, so the port is free before a
        // restart; Url is kept.
        if (s_Server != null && !s_Server.HasExited) { s_Server.Kill(true); s_Server.WaitForExit(); }
        s_Server = null;
    }

    /// <summary>The lines the server printed so far (each request, and the SMS codes it "sends").</summary>
    public static string[] Lines { get { lock (s_Lines) return s_Lines.ToArray(); } }

    /// <summary>The last SMS code the server printed for a phone number.</summary>
    public static string SmsCode(string phone)
    {
        for (int i = 0; i < 100; i++)
        {
            // Searches the newest line first for the phone number, then non-digits, then a 4 to 6
            // digit code. It retries for about 10 s in case the line is not printed yet, and
            // returns null if none appears.
            var m = Lines.Reverse().Select(x => Regex.Match(x, phone + @"\D+(\d{4,6})")).FirstOrDefault(x => x.Success);
            if (m != null) return m.Groups[1].Value;
            Thread.Sleep(100);
        }
        return null;
    }

    public static string Post(string path, Dictionary<string, string> form, string token = null)
    {
        using var http = new HttpClient();
        var req = new HttpRequestMessage(HttpMethod.Post, Url + path) { Content = new FormUrlEncodedContent(form) };
        if (token != null) req.Headers.Add("token", token);
        // Returns the response body as text whatever the status; the token, when given, goes in a
        // header named token.
        return http.Send(req).Content.ReadAsStringAsync().Result;
    }
}
