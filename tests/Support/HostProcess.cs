// Runs the app as the README does: the host program for one app, commands on its standard input.
using System.Diagnostics;
using System.Text.RegularExpressions;

/// <summary>
/// Runs one app in the host program and uses its standard input as the command channel. All output
/// lines go into one list, and _mark divides what earlier Run calls already returned from the rest.
/// </summary>
public sealed class HostProcess : IDisposable
{
    readonly Process _p;
    readonly List<string> _out = new List<string>();
    int _mark;
    /// <summary>
    /// A shared counter, so every sentinel command is unique across host processes.
    /// </summary>
    static int s_Sentinel;
    public string DataDir { get; }

    public HostProcess(string app, string dataDir = null, Dictionary<string, string> env = null)
    {
        // Each host gets its own fresh data folder unless one is passed in.
        DataDir = dataDir ?? Directory.CreateTempSubdirectory("app-data-").FullName;
        var host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
        var psi = new ProcessStartInfo("dotnet", "\"" + host + "\" " + app)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory
        };
        // If no server was started yet, one is started here so the host gets its address.
        psi.Environment["APP_SERVER_URL"] = Backend.Url ?? Backend.Start();
        psi.Environment["APP_DATA_DIR"] = DataDir;
        psi.Environment["APP_LOG"] = "all";
        foreach (var kv in env ?? new Dictionary<string, string>()) psi.Environment[kv.Key] = kv.Value;
        _p = Process.Start(psi);
        _p.OutputDataReceived += (_, e) => { if (e.Data != null) lock (_out) _out.Add(e.Data); };
        _p.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (_out) _out.Add(e.Data); };
        _p.BeginOutputReadLine(); _p.BeginErrorReadLine();
    }

    /// <summary>Sends commands and returns what the host printed while it ran them.</summary>
    public string Run(params string[] commands)
    {
        // A wait command with a numbered duration acts as a sentinel; for example, the twelfth
        // call sends wait 0.000012. Its echo, "> " plus the command, marks where this batch's
        // output ends.
        string sentinel = "wait 0.00" + Interlocked.Increment(ref s_Sentinel).ToString("D4");
        foreach (var c in commands) _p.StandardInput.WriteLine(c);
        _p.StandardInput.WriteLine(sentinel);
        _p.StandardInput.Flush();
        var sw = Stopwatch.StartNew();
        // Polls every 20 ms for up to 60 s. The lines from _mark up to the echo are returned, and
        // _mark moves past the echo.
        while (sw.Elapsed.TotalSeconds < 60 && !_p.HasExited)
        {
            lock (_out)
            {
                int i = _out.IndexOf("> " + sentinel, _mark);
                if (i >= 0) { var s = string.Join("\n", _out.Skip(_mark).Take(i - _mark)); _mark = i + 1; return s; }
            }
            Thread.Sleep(20);
        }
        // If the host exits or the time runs out, everything not yet returned is handed back.
        lock (_out) { var s = string.Join("\n", _out.Skip(_mark)); _mark = _out.Count; return s; }
    }

    /// <summary>Runs frames until the output (from now on) matches, or the time is up; returns what came.</summary>
    public string WaitFor(string pattern, double seconds = 10, params string[] commands)
    {
        // Only output produced by this call is matched. It keeps adding 0.2 s waits until the
        // pattern appears or the time is up, so the result may still not match.
        var all = Run(commands);
        var sw = Stopwatch.StartNew();
        while (!Regex.IsMatch(all, pattern) && sw.Elapsed.TotalSeconds < seconds) all += "\n" + Run("wait 0.2");
        return all;
    }

    public string Tree(string path = "") => Run("tree " + path);

    public string All { get { lock (_out) return string.Join("\n", _out); } }

    public bool Exited(int ms) => _p.WaitForExit(ms);

    public void Dispose()
    {
        // Asks the host to quit and kills it with its children if it has not exited within 3 s;
        // errors while closing are ignored.
        try { if (!_p.HasExited) { _p.StandardInput.WriteLine("quit"); if (!_p.WaitForExit(3000)) _p.Kill(true); } } catch { }
    }
}
