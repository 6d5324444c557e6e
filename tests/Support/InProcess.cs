// Runs the app in the test's own process through the Unity stand-in's player loop, for the rules
// that the host's text can't show (what a scene holds, what a callback got).
using UnityEngine;
using UnityEngine.SceneManagement;

public static class InProcess
{
    /// <summary>Starts an app from its launch scene, as the host does, and runs until the main scene is active.</summary>
    public static void BootToMain(string app = "Piano")
    {
        Environment.SetEnvironmentVariable("APP_SERVER_URL", Backend.Start());
        Environment.SetEnvironmentVariable("APP_DATA_DIR", Directory.CreateTempSubdirectory("app-data-").FullName);
        Engine.Boot("AppLaunchScene_" + app);
        Assert(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainUIScene", 20), "main scene");
        Engine.RunFor(0.3);
    }

    public static void Assert(bool ok, string what)
    {
        if (!ok) throw new Xunit.Sdk.XunitException("timed out waiting for " + what);
    }

    public static GameObject Find(string path) => Engine.FindPath(path);
}
