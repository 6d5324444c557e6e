// The host: plays Unity's part for one app (Piano, Guzheng or Drum): loads its launch scene, runs frames in
// real time and reads commands from standard input (see README / DESIGN.md "Start"). It prints the log.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    static readonly object s_Out = new object();

    static void Print(string s) { lock (s_Out) Console.WriteLine(s); }

    static int Main(string[] args)
    {
        // With no argument the host runs Piano. Any name other than the three apps prints usage
        // and exits with code 2.
        string app = args.Length > 0 ? args[0] : "Piano";
        if (!new[] { "Piano", "Guzheng", "Drum" }.Contains(app))
        {
            Console.Error.WriteLine("usage: host Piano|Guzheng|Drum   (commands on stdin: click|down|up|enter|exit PATH, type PATH TEXT, key NAME, wait SECONDS, tree [PATH], call Type.Method [ARG...], quit)");
            return 2;
        }
        // UTF-8 output lets object names and texts outside ASCII print intact.
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        // Maps engine log types to line prefixes. Log lines print bare, Warning and Exception get
        // their own prefix, and every other type, such as Error or Assert, prints as "Error: ".
        Engine.LogMessage += (type, line) => Print(type switch
        {
            LogType.Log => line,
            LogType.Warning => "Warning: " + line,
            LogType.Exception => "Exception: " + line,
            _ => "Error: " + line
        });
        AudioPluginBridge.Start();   // the phone's audio plug-in: native audio results reach AndroidCallbackHelper
        Engine.Boot("AppLaunchScene_" + app);

        // A background thread queues stdin lines, so the frame loop never blocks on ReadLine. At
        // end of input, CompleteAdding lets the loop stop once the queue is drained. IsBackground
        // lets the process exit while ReadLine still waits.
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string l;
            while ((l = Console.In.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        // Commands are echoed only when stdin is redirected, so a piped script's transcript shows
        // each command above its output.
        bool echo = Console.IsInputRedirected;

        // One command between frames; `wait` runs frames itself. Stdin ended or `quit`: stop.
        while (!Engine.QuitRequested)
        {
            // Each pass runs one frame, then takes at most one command. TryTake does not block, so
            // frames keep running while no command is queued.
            Engine.FrameAndWait();
            if (lines.TryTake(out var line))
            {
                line = line.Trim();
                // Blank lines and lines starting with "#" are dropped. The next pass still runs
                // its frame.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (echo) Print("> " + line);
                // Run returns false only for quit. A failing command is printed and the session
                // goes on. For a method invoked by call, the inner exception is shown in place of
                // its reflection wrapper.
                try { if (!Run(line)) break; }
                catch (Exception e) { Print("host: " + (e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e)); }
            }
            else if (lines.IsCompleted) break;
        }
        // Reached on quit, on end of input after the queue is drained, or once
        // Engine.QuitRequested is set.
        Engine.Shutdown();
        return 0;
    }

    static bool Run(string line)
    {
        // Splits off only the first word, so the rest keeps its spaces. For example, "type
        // Canvas/Name Field Bob" gives cmd "type" and rest "Canvas/Name Field Bob".
        var parts = line.Split(' ', 2);
        string cmd = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (cmd)
        {
            case "quit": return false;
            // Seconds are parsed with the invariant culture, so "0.5" reads the same in any
            // locale. A bad number throws and is printed by Main's catch.
            case "wait": Engine.RunFor(double.Parse(rest, CultureInfo.InvariantCulture)); return true;
            // Key names match KeyCode case-insensitively, so "escape" gives KeyCode.Escape.
            case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); return true;
            case "tree": Tree(rest); return true;
            case "call": Call(rest); return true;
            case "type":
                {
                    var (path, text) = SplitPathAndText(rest);
                    var go = Find(path);
                    if (go != null) HostInput.Type(go, text);
                    return true;
                }
            case "click": case "down": case "up": case "enter": case "exit":
                {
                    var go = Find(rest);
                    // A missing path has already been reported by Find, and the command is
                    // dropped.
                    if (go == null) return true;
                    var pos = HostInput.ScreenPoint(go);
                    switch (cmd)
                    {
                        // A click feeds a touch begin at the object's screen point, then the UI
                        // click, then a touch end only when HostInput.Click returns true. Down and
                        // up send their touch phase only on a true result. Enter and exit send no
                        // touch.
                        case "click":
                            Engine.Touch(pos, TouchPhase.Began);
                            if (HostInput.Click(go)) Engine.Touch(pos, TouchPhase.Ended);
                            break;
                        case "down": if (HostInput.Down(go)) Engine.Touch(pos, TouchPhase.Began); break;
                        case "up": if (HostInput.Up(go)) Engine.Touch(pos, TouchPhase.Ended); break;
                        case "enter": HostInput.Enter(go); break;
                        case "exit": HostInput.Exit(go); break;
                    }
                    return true;
                }
        }
        // An unknown command prints usage but returns true, so the session continues.
        Print("host: unknown command '" + cmd + "' (click|down|up|enter|exit PATH, type PATH TEXT, key NAME, wait SECONDS, tree [PATH], call Type.Method [ARG...], quit)");
        return true;
    }

    // "type PATH TEXT": the path is the longest prefix that names an object (names may hold spaces).
    static (string, string) SplitPathAndText(string rest)
    {
        // Tries the longest word prefix first, down to one word, so text keeps at least one word.
        // For "Canvas/Name Field Bob Smith", if "Canvas/Name Field" exists, the text is "Bob
        // Smith". With a single word, or no match, the first word is the path.
        var words = rest.Split(' ');
        for (int n = words.Length - 1; n >= 1; n--)
        {
            var p = string.Join(" ", words.Take(n));
            if (Engine.FindPath(p) != null) return (p, string.Join(" ", words.Skip(n)));
        }
        return (words[0], string.Join(" ", words.Skip(1)));
    }

    static GameObject Find(string path)
    {
        // Callers skip the command on null, since the message is printed here.
        var go = Engine.FindPath(path);
        if (go == null) Print("host: no object " + path);
        return go;
    }

    // ---- tree ----
    static void Tree(string path)
    {
        // With a path, prints that object's subtree from depth 0. Without one, prints each loaded
        // scene that has an active root, with its roots at depth 1.
        if (path.Length > 0)
        {
            var go = Find(path);
            if (go != null) Tree(go, 0);
            return;
        }
        foreach (var (scene, roots) in Engine.LoadedScenes())
        {
            if (!roots.Any(r => r.activeInHierarchy)) continue;
            Print("[" + scene + "]");
            foreach (var r in roots) Tree(r, 1);
        }
    }

    static void Tree(GameObject go, int depth)
    {
        // An inactive object hides its whole subtree.
        if (!go.activeInHierarchy) return;
        var s = new string(' ', depth * 2) + go.name;
        foreach (var c in go.GetComponents<Component>())
        {
            // Null component entries are skipped.
            if (c == null) continue;
            var t = c.GetType();
            // Components from outside the engine assembly show only their type name in braces.
            // Toggle state is printed even when the toggle is disabled. A disabled behaviour adds
            // nothing more. Any non-empty public string property named text is quoted, with
            // newlines written as \n.
            if (t.Assembly != typeof(GameObject).Assembly) { s += " {" + t.Name + "}"; continue; }
            if (c is Toggle tg) s += tg.isOn ? " [on]" : " [off]";
            if (c is Behaviour b && !b.enabled) continue;
            var text = t.GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
            if (text != null && text.PropertyType == typeof(string) && text.GetValue(c) is string v && v.Length > 0)
                s += " \"" + v.Replace("\n", "\\n") + "\"";
        }
        Print(s);
        // Recurses into children, two more spaces per level.
        foreach (Transform child in go.transform) Tree(child.gameObject, depth + 1);
    }

    // ---- call ----
    static void Call(string rest)
    {
        // Tokens keeps quoted arguments whole, with their spaces.
        var words = Tokens(rest);
        if (words.Length == 0) { Print("host: call Type.Method [ARG...]"); return; }
        // The last dot separates method from type, so "A.B.Run" gives type "A.B". A missing or
        // leading dot shows usage.
        int dot = words[0].LastIndexOf('.');
        if (dot <= 0) { Print("host: call Type.Method [ARG...]"); return; }
        string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
        var args = words.Skip(1).ToArray();
        var asms = new[] { "Assembly-CSharp", "Assembly-CSharp-firstpass" }.Select(n => { try { return Assembly.Load(n); } catch { return null; } }).Where(a => a != null);
        // A full-name match wins over a simple-name match. Among equal names, the first type found
        // is used.
        var type = asms.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == typeName)
                   ?? asms.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == typeName);
        if (type == null) { Print("host: no type " + typeName); return; }
        // Takes the first public static method of that name whose given arguments cover every
        // non-optional parameter. For example, Create(string host = "") matches zero or one
        // argument.
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == methodName
            && args.Length <= m.GetParameters().Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        if (method == null) { Print("host: no public static " + typeName + "." + methodName + " taking " + args.Length + " argument(s)"); return; }
        var ps = method.GetParameters();
        // Each argument is converted to its parameter type. Parameters not given take their
        // default values.
        var values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        var result = method.Invoke(null, values);
        // Non-void results print after "= ", with null shown as "null".
        if (method.ReturnType != typeof(void)) Print("= " + (result ?? "null"));
    }

    static object Convert(string s, Type t)
    {
        // The word null gives null for any type. Strings pass unchanged, enums parse
        // case-insensitively, and other types use ChangeType with the invariant culture. A failed
        // conversion throws and is printed by Main.
        if (s == "null") return null;
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    // Words split on spaces; "double quotes" keep spaces.
    static string[] Tokens(string s)
    {
        var list = new System.Collections.Generic.List<string>();
        var cur = new System.Text.StringBuilder();
        bool quoted = false, any = false;
        // A quote toggles quoted mode and is not kept. "any" marks that a token has begun, so ""
        // yields an empty argument and repeated spaces yield none. For example, a "b c" "" gives
        // ["a", "b c", ""].
        foreach (var ch in s)
        {
            if (ch == '"') { quoted = !quoted; any = true; }
            else if (ch == ' ' && !quoted) { if (any) list.Add(cur.ToString()); cur.Clear(); any = false; }
            else { cur.Append(ch); any = true; }
        }
        if (any) list.Add(cur.ToString());
        return list.ToArray();
    }
}
