// Issue: account — sign in, Mine page, profile, settings, feedback, messages.
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Tab is a whole click command for the fourth bottom tab, while Mine is a bare path. In ends
    /// with a slash so that field names can be added straight onto it.
    /// </summary>
    const string Tab = "click Canvas/MainPanel/BottomTabbar/4", Mine = "Canvas/MainPanel/Pages/Page4/MinePanel", In = "Canvas/SigninPanel/";

    /// <summary>What the app keeps in PlayerPrefs (the stand-in's file in the data dir).</summary>
    internal static Dictionary<string, JsonElement> Prefs(HostProcess app) =>
        JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path.Combine(app.DataDir, "PlayerPrefs.json")));

    [Fact]
    public void Sign_in_after_a_wrong_number_and_a_wrong_code_fills_the_mine_page_and_saves_the_session()
    {
        // The last four digits matter here. The display name checked later is built from them, so
        // "13811118001" is expected to show as "用户8001".
        const string phone = "13811118001";
        using var app = new HostProcess("Piano");
        // Later commands need the main scene loaded. This blocks until the scene marker shows in
        // the tree dump.
        app.WaitFor(@"\[MainUIScene\]", 20, "wait 1", "tree");
        var mine = app.Run(Tab, "wait 0.5", "tree " + Mine + "/TopPanel");
        Assert.Contains("Name \"您尚未登录\"", mine);
        Assert.Contains("SigninBtn", mine);

        // "12345678901" has 1 then 2 as its first digits, which fails the phone pattern. The code
        // button therefore stays disabled, and the click sends no request.
        var form = app.Run("click " + Mine + "/TopPanel/SigninBtn", "wait 0.5", "type " + In + "PhoneField 12345678901",
            "click " + In + "AuthCodeButton", "wait 0.5", "tree Canvas/SigninPanel");
        Assert.Contains("TopErrorText \"请输入正确的手机号\"", form);
        Assert.DoesNotContain("AuthCodeRequest", form);                       // the button stays off
        // The server is stopped inside try/finally so that a failing assert still restarts it for
        // the rest of the test.
        Backend.Stop();
        try
        {
            // The code 123456 was never requested. With the server down, the login attempt itself
            // is logged as failed.
            app.WaitFor("LoginRequest : False", 15, "type " + In + "PhoneField " + phone, "type " + In + "AuthCodeField 123456", "click " + In + "OkButton");
            Assert.Contains("网络错误", app.Run("wait 0.3", "tree Canvas/ToastPanel"));   // a failed sign-in says so
        }
        finally { Backend.Start(); }
        // With the server back, the same number gets a successful code request.
        app.WaitFor("AuthCodeRequest : True", 15, "type " + In + "PhoneField " + phone, "click " + In + "AuthCodeButton");
        // While the countdown runs, the button text is a bracketed number such as "(59)".
        Assert.Matches(@"AuthCodeButton\n\s+Text ""\(\d+\)""", app.Run("wait 1.2", "tree Canvas/SigninPanel"));   // the countdown
        Assert.DoesNotContain("AuthCodeRequest", app.Run("type " + In + "PhoneField " + phone, "click " + In + "AuthCodeButton", "wait 1"));   // no second code meanwhile
        // This picks a six-digit code that always differs from the real one. If the SMS code is
        // 111111, the wrong code becomes 222222.
        string code = Backend.SmsCode(phone), wrong = code == "111111" ? "222222" : "111111";

        // Three digits are below the five-digit minimum checked in the form test. The panel
        // rejects the code locally, and no login request is made.
        var shortCode = app.Run("type " + In + "AuthCodeField 123", "click " + In + "OkButton", "wait 0.3", "tree Canvas/SigninPanel");
        Assert.Contains("BottomErrorText \"请输入正确的验证码\"", shortCode);
        Assert.DoesNotContain("LoginRequest", shortCode);
        // A well-formed but wrong code does reach the server. The toast then shows the server's
        // refusal.
        app.WaitFor("LoginRequest", 15, "type " + In + "AuthCodeField " + wrong, "click " + In + "OkButton");
        Assert.Contains("验证码错误或已过期", app.Tree("Canvas/ToastPanel"));        // the server's message

        // The uid is taken from the sign-in log line, so the saved prefs can be compared against
        // it.
        var done = app.WaitFor(@"profile sign-in \d+", 15, "type " + In + "AuthCodeField " + code, "click " + In + "OkButton");
        string uid = System.Text.RegularExpressions.Regex.Match(done, @"profile sign-in (\d+)").Groups[1].Value;
        // The waited-for output is joined with a fresh tree dump, so the asserts below search
        // both.
        mine = app.WaitFor("开通会员", 10, "wait 1", "tree " + Mine + "/TopPanel") + app.Tree(Mine + "/TopPanel");
        Assert.Contains("Name \"用户8001\"", mine);
        Assert.Matches(@"NobodyPanel \{ClickListener\}\n\s+Text ""开通会员""", mine);
        Assert.DoesNotContain("SigninBtn", mine);
        // The session is saved in three keys. The logged-in flag is 1, the uid matches the log,
        // and the token is at least 16 word characters.
        var prefs = Prefs(app);
        Assert.Equal(1, prefs["KEY_IS_LOGGEDIN"].GetInt32());
        Assert.Equal(uid, prefs["KEY_UID"].GetString());
        Assert.Matches(@"^\w{16,}$", prefs["KEY_TOKEN"].GetString());
    }

    [Fact]
    public void After_a_restart_the_session_holds_and_the_mine_page_refills_from_me()
    {
        // The data directory outlives the first process. The second process then reads the same
        // PlayerPrefs file.
        string dataDir;
        using (var app = new HostProcess("Piano"))
        {
            app.SignIn();
            var prefs = Prefs(app);
            // The name is changed on the server only, with the saved token. Showing it after the
            // restart proves the page refills from the server rather than from prefs.
            Backend.Post("user/username", new() { ["username"] = "改名了" }, prefs["KEY_TOKEN"].GetString());
            dataDir = app.DataDir;
        }
        using var again = new HostProcess("Piano", dataDir);
        var boot = again.WaitFor(@"\[MainUIScene\]", 20, "wait 1", "tree");
        Assert.Matches(@"\[umeng\] profile sign-in \d+", boot);          // UserHelper read the saved session
        var mine = again.WaitFor("改名了", 10, Tab, "wait 1", "tree " + Mine + "/TopPanel") + again.Tree(Mine + "/TopPanel");
        Assert.Contains("Name \"改名了\"", mine);                              // from GET me, not the saved name
        Assert.Matches(@"Icon\n\s+Image", mine);
        Assert.DoesNotContain("SigninBtn", mine);
        // When signed in, Card4 opens settings. A signed-out app would show the sign-in panel
        // instead.
        Assert.DoesNotContain("SigninPanel", again.Run("click " + Mine + "/Panel/Card4", "wait 0.5", "tree Canvas"));
    }

    [Fact]
    public void Edit_profile_refuses_no_change_then_sends_the_new_name_and_the_picked_avatar()
    {
        using var app = new HostProcess("Piano");
        app.SignIn();
        string uid = Prefs(app)["KEY_UID"].GetString(), e = "Canvas/EditPanel/";
        app.Run(Tab, "wait 0.5", "click " + Mine + "/TopPanel", "wait 0.5");
        // Earlier traffic is counted first, so the later check only looks at posts made by this
        // test.
        int renames = Backend.Lines.Count(l => l.StartsWith("POST user/username"));
        // Both an empty name and one with a space and punctuation must be treated as no change.
        foreach (var name in new[] { "", "a b!" })
            Assert.Contains("您未做任何更改", app.Run("type " + e + "NamePanel/InputField " + name, "click " + e + "TitleBar/RightButton", "wait 1", "tree Canvas/ToastPanel"));
        Assert.Equal(renames, Backend.Lines.Count(l => l.StartsWith("POST user/username")));   // an empty or invalid name is no change
        // Twenty-one characters exceed the 1 to 20 range. This is the one bad name that is sent,
        // so the server's refusal can be seen.
        app.Run("type " + e + "NamePanel/InputField " + new string('名', 21), "click " + e + "TitleBar/RightButton");
        Assert.Contains("昵称长度应为1-20个字", app.Until("昵称长度", 10, "tree Canvas/ToastPanel"));   // the server's refusal, and the panel stays
        Assert.Contains("RightButton", app.Run("wait 0.5", "tree " + e + "TitleBar"));

        // Tapping the avatar opens the platform photo picker, which logs the PNG it returns.
        var picked = app.Run("type " + e + "NamePanel/InputField 小明", "click " + e + "IconPanel/Icon/Image", "wait 0.5");
        Assert.Matches(@"\[android\] photo picker: picked .*\.png", picked);
        app.WaitFor("小明", 15, "click " + e + "TitleBar/RightButton", "wait 1", "tree " + Mine + "/TopPanel");
        var lines = string.Join("\n", Backend.Lines);
        Assert.Contains("POST user/username", lines);
        Assert.Contains("POST user/avatar", lines);
        // The avatar file path starts with the uid and a dash. That shows the profile response
        // pointed at the upload.
        Assert.Contains("GET files/avatar/" + uid + "-", lines);             // `me` handed back the uploaded avatar
        Assert.Contains("Name \"小明\"", app.Tree(Mine + "/TopPanel"));
        Assert.Equal("小明", Prefs(app)["KEY_NICKNAME"].GetString());

        // The edit panel is reopened and a new avatar picked, so that saving has an upload to
        // attempt while the server is down.
        app.Run("click " + Mine + "/TopPanel", "wait 0.5", "click " + e + "IconPanel/Icon/Image", "wait 0.5");
        Backend.Stop();
        try
        {
            var failed = app.Run("click " + e + "TitleBar/RightButton", "wait 1", "tree Canvas/ToastPanel", "tree " + e + "TitleBar");
            Assert.Contains("网络错误", failed);                                 // a failed upload says so, and the panel stays
            Assert.Contains("RightButton", failed);
        }
        finally { Backend.Start(); }
    }

    [Fact]
    public void Settings_switch_push_clear_the_cache_and_sign_out_for_good()
    {
        using var app = new HostProcess("Piano");
        app.SignIn();
        // A file is put in the ralvebex folder so that clearing the cache has something to delete.
        Directory.CreateDirectory(Path.Combine(app.DataDir, "ralvebex"));
        File.WriteAllText(Path.Combine(app.DataDir, "ralvebex", "old.ralvebex"), "score");
        const string s = "Canvas/SettingPanel/";
        app.Run(Tab, "wait 0.5", "click " + Mine + "/Panel/Card4", "wait 0.5");
        // Switch posts are counted before the click, so exactly one new post can be required.
        int before = Backend.Lines.Count(l => l.StartsWith("POST message/is_receive"));
        app.WaitFor("设置成功", 10, "click " + s + "Panel2/SwitchButton", "wait 0.5", "tree Canvas/ToastPanel");
        Assert.Equal(before + 1, Backend.Lines.Count(l => l.StartsWith("POST message/is_receive")));

        // The HTTP cache must hold files beforehand. Otherwise the emptiness check after cleaning
        // would prove nothing.
        Assert.NotEmpty(Directory.EnumerateFiles(Path.Combine(app.DataDir, "HTTPCache")));
        Assert.Contains("DtaSizeText \"0.00M\"", app.Run("click " + s + "Panel3/CleanButton", "wait 0.3", "tree " + s + "Panel3"));
        Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(app.DataDir, "ralvebex")));
        // Either outcome passes here: the cache folder is removed, or it is left empty.
        Assert.False(Directory.Exists(Path.Combine(app.DataDir, "HTTPCache")) && Directory.EnumerateFiles(Path.Combine(app.DataDir, "HTTPCache")).Any());

        // The bare Button under the settings panel signs out.
        var off = app.Run("click " + s + "Button", "wait 1", "tree " + Mine + "/TopPanel");
        Assert.Contains("[umeng] profile sign-off", off);
        Assert.Contains("Name \"您尚未登录\"", off);
        // Signing out removes the logged-in key outright rather than setting it to 0.
        Assert.False(Prefs(app).ContainsKey("KEY_IS_LOGGEDIN"));             // a restart starts signed out
        Assert.Contains("PhoneField", app.Run("click " + Mine + "/Panel/Card4", "wait 0.5", "tree Canvas/SigninPanel"));
    }

    [Fact]
    public void Feedback_ignores_an_empty_form_then_sends_reasons_and_text()
    {
        using var app = new HostProcess("Piano");
        // This test never signs in, so feedback is logged under uid 0.
        app.WaitFor(@"\[MainUIScene\]", 20, "wait 1", "tree");
        const string f = "Canvas/FeedbackPanel/";
        // Submit is tried with nothing filled in, then with two characters of text only. Neither
        // counts as a valid form.
        var empty = app.Run(Tab, "wait 0.5", "click " + Mine + "/Panel/Card3", "wait 0.5", "click " + f + "SubmitButton",
            "type " + f + "MessagePanel/InputField ab", "click " + f + "SubmitButton", "wait 0.5");
        Assert.DoesNotContain("submitBtnClick", empty);                       // the button is off for both
        // TopPanel/1 is the first reason toggle. With a reason ticked, one character of text is
        // enough to submit.
        var sent = app.WaitFor("反馈成功", 10, "click " + f + "TopPanel/1", "type " + f + "MessagePanel/InputField 好",
            "click " + f + "SubmitButton", "wait 0.5", "tree Canvas/ToastPanel");
        Assert.Contains("反馈成功", sent);
        Assert.Contains("[complaint] uid 0 [曲谱错误] 好", Backend.Lines);         // a reason alone, though short text came after
        // Ticking the same reason twice leaves it unticked. The longer text alone then makes the
        // form valid.
        app.Run("wait 2", "click " + Mine + "/Panel/Card3", "wait 0.5", "type " + f + "MessagePanel/InputField 曲谱加载太慢了",
            "click " + f + "TopPanel/1", "click " + f + "TopPanel/1", "click " + f + "SubmitButton");
        app.WaitFor("反馈成功", 10, "wait 0.5", "tree Canvas/ToastPanel");
        Assert.Contains("[complaint] uid 0 [] 曲谱加载太慢了", Backend.Lines);      // the text alone, though a reason was ticked and unticked after
    }

    [Fact]
    public void Messages_are_listed_marked_read_and_each_link_type_does_its_own_thing()
    {
        string dataDir;
        const string rows = "Canvas/MessageCenterPanel/Scroll View/Viewport/Content/";
        // The repository's server seed is copied and extended with eight plain messages, m4 to
        // m11. Their push times rise by one second each.
        var seed = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(Backend.RepoRoot, "stubs", "server", "seed.json")))!;
        for (int i = 4; i < 12; i++)                                          // more than the list's 9 rows, plain messages
            seed["messages"]!.AsArray().Add(new System.Text.Json.Nodes.JsonObject { ["id"] = "m" + i, ["link_type"] = 0, ["url"] = "", ["message_data"] = "消息" + i, ["push_time"] = 1545400000 + i });
        string seedFile = Path.Combine(Directory.CreateTempSubdirectory("seed-").FullName, "seed.json");
        File.WriteAllText(seedFile, seed.ToJsonString());
        // The server is restarted on the temporary seed. The finally block restarts it with no
        // overrides so other tests get the default data.
        Backend.Start(new() { ["SERVER_SEED"] = seedFile });
        try
        {
            using (var app = new HostProcess("Piano"))
            {
                app.SignIn();
                dataDir = app.DataDir;
                // An image under BackButton is the unread dot.
                Assert.Matches(@"BackButton\n\s+Image", app.Run(Tab, "wait 0.5", "tree Canvas/MainPanel/Pages/Page4/TitleBar"));   // the dot
                // Rows are named by two-digit index. Waiting for "03 " ensures the first four rows
                // exist.
                var list = app.WaitFor("03 ", 10, "click Canvas/MainPanel/Pages/Page4/TitleBar/BackButton", "wait 1", "tree Canvas/MessageCenterPanel");
                Assert.Matches(@"00 \{UIWarpContentItem\} \{ClickListener\}\n\s+Msg ""本周新增曲谱已上线，快去看看吧。""", list);
                Assert.Contains("Msg \"系统维护通知：12月20日凌晨2点至4点暂停服务。\"", list);
                Assert.Contains("POST message/set_read", Backend.Lines);
                // Row 00 links to a page served by the local server, which the platform layer
                // opens.
                Assert.Matches(@"\[android\] openURL http://127\.0\.0\.1:\d+/files/page/new-scores", app.Run("click " + rows + "00", "wait 0.3"));
                // Rows 02 and 03 must neither open a URL nor show the pay panel.
                var none = app.Run("click " + rows + "02", "click " + rows + "03", "wait 0.5", "tree Canvas");
                Assert.DoesNotContain("openURL", none);
                Assert.DoesNotContain("PayPanel", none);
                Assert.Contains("月度会员", app.WaitFor("月度会员", 10, "click " + rows + "01", "wait 1", "tree Canvas/PayPanel"));
                // A pointer drag from row 08 up to the title bar scrolls the list, so later rows
                // come into view.
                app.Run("click Canvas/PayPanel/TitleBar/BackButton", "wait 1", "down " + rows + "08", "enter Canvas/MessageCenterPanel/TitleBar",
                    "up Canvas/MessageCenterPanel/TitleBar", "wait 2");
                Assert.Matches(@"09 \{UIWarpContentItem\} \{ClickListener\}\n\s+Msg ""消息9""", app.Tree(rows));   // the rows of 00 and 01, reused
                // Rows 09 and 10 hold plain messages. Clicking them must not carry over the link
                // behaviour of the rows they reuse.
                var reused = app.Run("click " + rows + "09", "click " + rows + "10", "wait 1", "tree Canvas");
                Assert.DoesNotContain("openURL", reused);
                Assert.DoesNotContain("PayPanel", reused);
            }
            // The second process reuses the data directory. The set_read post from the first run
            // means no dot should show.
            using var again = new HostProcess("Piano", dataDir);
            again.WaitFor(@"\[MainUIScene\]", 20, "wait 1", "tree");
            Assert.DoesNotMatch(@"BackButton\n\s+Image", again.Run(Tab, "wait 0.5", "tree Canvas/MainPanel/Pages/Page4/TitleBar"));   // all read
            // The server is stopped after boot, so only the message-list load fails.
            Backend.Stop();
            Assert.Contains("网络错误", again.Run("click Canvas/MainPanel/Pages/Page4/TitleBar/BackButton", "wait 1", "tree Canvas/ToastPanel"));   // a failed load says so
        }
        finally { Backend.Start(new Dictionary<string, string>()); }
    }

    [Fact]
    public void Sign_in_form_follows_the_phone_and_code_patterns()
    {
        InProcess.BootToMain();
        // This runs inside the test process, without the host app. The panel is shown directly,
        // and a short engine run lets it initialise.
        var panel = PanelManager.Instance.ShowPanle(UIName.SigninPanel).transform;
        Engine.RunFor(0.1);
        var send = panel.Find("AuthCodeButton").GetComponent<Button>();
        // Each phone must be 11 digits and start with 1, and only some following digits pass. Here
        // 139, 145, 166 and 199 are accepted, while 146, 154, 174 and 167 are refused. Ten or
        // twelve digits, or a leading 2, also fail.
        foreach (var (phone, ok) in new[] { ("13912345678", true), ("14512345678", true), ("14612345678", false), ("15412345678", false),
                     ("17412345678", false), ("16612345678", true), ("16712345678", false), ("19912345678", true), ("1391234567", false),
                     ("139123456789", false), ("23912345678", false) })
        {
            // Each typed value replaces the field, and the send button and top error must always
            // disagree.
            HostInput.Type(panel.Find("PhoneField").gameObject, phone);
            Assert.True(ok == send.interactable, phone);
            Assert.True(ok != panel.Find("TopErrorText").gameObject.activeSelf, phone);
        }
        var login = panel.Find("OkButton").GetComponent<Button>();
        // A code must be five or six digits only. Four, seven, or one containing a letter all
        // disable login and show the bottom error.
        foreach (var (code, ok) in new[] { ("12345", true), ("123456", true), ("1234", false), ("1234567", false), ("12a456", false) })
        {
            HostInput.Type(panel.Find("AuthCodeField").gameObject, code);
            Assert.True(ok == login.interactable, code);
            Assert.True(ok != panel.Find("BottomErrorText").gameObject.activeSelf, code);
        }
        // Clearing the field hides the error rather than showing one.
        HostInput.Type(panel.Find("AuthCodeField").gameObject, "");
        Assert.False(panel.Find("BottomErrorText").gameObject.activeSelf);     // empty is no error
    }
}
