// What the game tests share: signing in through the app's own SigninPanel, a sine WAV for the microphone
// stand-in, and opening a game scene in-process through its public entrance.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Games
{
    /// <summary>Signs in as a new user through the app's SigninPanel (the SMS code is read from the server's log).</summary>
    public static void SignIn(this HostProcess app)
    {
        app.Until(@"\[MainUIScene\]", 20, "tree");
        app.Run("call UtilTools.checkLoginForAction", "wait 0.5");
        app.SignInOnPanel("139" + System.Random.Shared.Next(10000000, 99999999));
    }

    /// <summary>Signs in through the SigninPanel that is open: the phone, the code the server "sent" to it, OK.</summary>
    public static void SignInOnPanel(this HostProcess app, string phone)
    {
        const string p = "Canvas/SigninPanel/";
        app.Run("type " + p + "PhoneField " + phone, "click " + p + "AuthCodeButton");
        var done = app.WaitFor("LoginRequest : True", 10, "type " + p + "AuthCodeField " + Backend.SmsCode(phone), "click " + p + "OkButton");
        InProcess.Assert(done.Contains("LoginRequest : True"), "sign-in");
    }

    /// <summary>Repeats the commands (a few frames apart) until what one round printed matches; returns that round.</summary>
    public static string Until(this HostProcess app, string pattern, double seconds, params string[] commands)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        string got;
        while (!System.Text.RegularExpressions.Regex.IsMatch(got = app.Run(commands), pattern) && DateTime.UtcNow < end) app.Run("wait 0.1");
        return got;
    }

    /// <summary>One second of a 16-bit mono sine (silence for 0 Hz), as a file.</summary>
    public static string Wav(double hz)
    {
        const int rate = 32000;
        var path = Path.Combine(Directory.CreateTempSubdirectory("wav-").FullName, hz + ".wav");
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF"u8); w.Write(36 + rate * 2); w.Write("WAVEfmt "u8);
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write("data"u8); w.Write(rate * 2);
        for (int i = 0; i < rate; i++) w.Write((short)(12000 * Math.Sin(2 * Math.PI * hz * i / rate)));
        return path;
    }

    /// <summary>Boots the app and enters a game through its AIGameEntrance call, as the games hub would.</summary>
    public static void Enter(Action entrance, string scene, string app = "Piano")
    {
        InProcess.BootToMain(app);
        entrance();
        InProcess.Assert(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene, 15), scene);
        Engine.RunFor(0.5);
    }

    /// <summary>A private field of the app's object, for what neither the screen nor the log shows.</summary>
    public static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
}
