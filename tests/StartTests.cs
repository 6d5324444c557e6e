// Issue: build and start — launch scene, GET start, main scene; retry when the server can't be reached.
using Xunit;

public class StartTests
{
    [Fact]
    public void Launch_sends_start_and_opens_the_main_scene_on_tab_0()
    {
        // An empty dictionary, unlike null, forces a restart, so any settings left by an earlier
        // test are dropped.
        Backend.Start(new Dictionary<string, string>());
        using var app = new HostProcess("Piano");
        app.WaitFor(@"\[MainUIScene\]", 20, "wait 1", "tree");
        var tree = app.Tree();
        Assert.Contains("GET start", string.Join("\n", Backend.Lines));
        Assert.Contains("MainPanel {MainPanel}", tree);
        Assert.Matches(@"BottomTabbar\n\s+0 \[on\]", tree);
        Assert.Matches(@"\n\s+4 \[off\]", tree);             // not in review: the Mine tab shows
        Assert.DoesNotContain("[AppLaunchScene_Piano]", tree);  // the launch scene's roots are switched off
    }

    [Fact]
    public void In_review_the_main_scene_hides_the_mine_tab_and_renames_tab_2()
    {
        // The review flag reaches the server through its environment; the finally block restarts
        // the server without the flag for the tests that follow.
        Backend.Start(new Dictionary<string, string> { ["SERVER_IS_REVIEW"] = "true" });
        try
        {
            using var app = new HostProcess("Guzheng");
            var tree = app.WaitFor(@"\[MainUIScene\]", 20, "wait 1", "tree");
            Assert.DoesNotMatch(@"\n\s+4 \[", tree);
            Assert.Matches("2 \\[off\\]\\n\\s+Background\\n(\\s+CheckMark\\n)?\\s+Text \"考级\"", tree);
        }
        finally { Backend.Start(new Dictionary<string, string>()); }
    }

    [Fact]
    public void Without_the_server_the_retry_text_shows_and_a_click_tries_again()
    {
        // Start then Stop ensures an address exists while nothing listens on it, so the app's
        // start request fails.
        Backend.Start();
        Backend.Stop();
        try
        {
            using var app = new HostProcess("Drum");
            var tree = app.WaitFor("网络连接失败", 20, "wait 1", "tree");
            Assert.Contains("[AppLaunchScene_Drum]", tree);
            Assert.DoesNotContain("[MainUIScene]", tree);
            // The server comes back on the same address. Clicking the retry text makes the app ask
            // again and reach the main scene.
            Backend.Start();
            tree = app.WaitFor(@"\[MainUIScene\]", 20, "click LaunchCanvas/Text", "wait 1", "tree");
            Assert.Contains("MainPanel {MainPanel}", tree);
        }
        finally { Backend.Start(); }
    }
}
