// The rules the start and every feature scene rest on: AISceneManager's open, parameters and back.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Checks AISceneManager in-process from the main scene: opening a scene with a query string,
/// reading its parameters, going back, and refusing a scene that is not in the build.
/// </summary>
public class SceneManagerTests
{
    [Fact]
    public void Open_with_a_query_string_loads_the_scene_over_the_last_one_and_back_returns()
    {
        InProcess.BootToMain();
        var manager = UnitySingleton<AISceneManager>.Instance;
        // The query string is split into named parameters, and a name not in it reads as null.
        // While the new scene is up, every root of the main scene is switched off.
        manager.Open("WhiteBlocksScene", "loading=1&level=3&name=abc");
        InProcess.Assert(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "WhiteBlocksScene", 10), "WhiteBlocksScene");
        Assert.Equal("3", manager.GetParams("level"));
        Assert.Equal("abc", manager.GetParams("name"));
        Assert.Null(manager.GetParams("missing"));
        var main = SceneManager.GetSceneByName("MainUIScene");
        Assert.All(main.GetRootGameObjects(), go => Assert.False(go.activeSelf));

        // BackScene unloads the opened scene, makes the main scene active again and switches its
        // roots back on.
        manager.BackScene();
        Engine.RunFor(0.2);
        Assert.Equal("MainUIScene", SceneManager.GetActiveScene().name);
        Assert.False(SceneManager.GetSceneByName("WhiteBlocksScene").isLoaded);
        Assert.All(main.GetRootGameObjects(), go => Assert.True(go.activeSelf));
        Assert.Null(manager.GetParams("level"));   // the closed scene's parameters went with it
    }

    [Fact]
    public void Open_of_a_scene_not_in_the_build_changes_nothing()
    {
        InProcess.BootToMain();
        var log = new List<string>();
        Engine.LogMessage += (t, l) => log.Add(l);
        // An unknown scene leaves the main scene active and only logs a message that names the
        // scene.
        UnitySingleton<AISceneManager>.Instance.Open("NoSuchScene", "a=1");
        Engine.RunFor(0.2);
        Assert.Equal("MainUIScene", SceneManager.GetActiveScene().name);
        Assert.Contains(log, l => l.Contains("Don't build this scene : NoSuchScene"));
    }
}
