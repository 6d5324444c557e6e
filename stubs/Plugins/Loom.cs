// Stand-in for the Loom threading snippet: RunAsync runs the action on a worker thread.
using System;
using System.Threading;

public class Loom
{
    public static Thread RunAsync(Action action)
    {
        var thread = new Thread(() =>
        {
            try { action(); }
            catch (Exception e) { UnityEngine.Debug.LogError(e.ToString()); }
        });
        thread.IsBackground = true;
        thread.Start();
        return thread;
    }
}
