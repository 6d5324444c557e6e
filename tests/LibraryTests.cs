// Issue: music library — home and its paging, tabs, banners, more collections, collection detail, search, favourites.
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test runs the app through HostProcess against Backend, then checks the printed tree and the
/// requests in Backend.Lines.
/// </summary>
public class LibraryTests
{
    const string P0 = "Canvas/MainPanel/Pages/Page0", Rows = P0 + "/ScrollView/Viewport/Content";
    const string Banners = Rows + "/Banner(Clone)/Viewport/Content", Detail = "Canvas/CollectionsDetailPanel";
    /// <summary>
    /// The Collct entry has to be followed directly by its Image line.
    /// </summary>
    const string Heart = @"\s+Collct \{ClickListener\}\n\s+Image";   // the heart's mark is shown
    /// <summary>
    /// This relies on the heart sitting three lines below a row's title in the tree.
    /// </summary>
    static string Hearted(string score) => $"TitleText \"{score}\"\n.*\n.*\n" + Heart;

    static HostProcess Boot(string app = "Piano")
    {
        var host = new HostProcess(app);
        host.WaitFor(@"\[MainUIScene\]", 20, "wait 1");
        // Home counts as loaded once its first row exists.
        TreeWith(host, Rows, "00 {UIWarpContentItem}");
        return host;
    }

    /// <summary>Runs frames until the tree at path shows text (or 10 s pass); returns that tree.</summary>
    static string TreeWith(HostProcess app, string path, string text, params string[] first)
    {
        // The commands in first run once; only the tree is polled.
        app.Run(first);
        // The text is matched literally, not as a regex.
        return app.Until(Regex.Escape(text), 10, "tree " + path);
    }

    /// <summary>A finger put down on an item and lifted above the list: the list is dragged up past its end.</summary>
    static void Drag(HostProcess app, string item, string above) => app.Run("down " + item, "enter " + above, "up " + above, "wait 2");

    /// <summary>The requests the server got since mark (mark = Backend.Lines.Length before).</summary>
    static string Sent(int mark) => string.Join("\n", Backend.Lines.Skip(mark).Where(l => l.StartsWith("GET ")));

    static void SignIn(HostProcess app, string phone)
    {
        // The sign-in panel has to be up before the phone is entered.
        TreeWith(app, "Canvas/SigninPanel", "PhoneField");
        app.SignInOnPanel(phone);
        app.Run("wait 0.6");
    }

    [Fact]
    public void Home_shows_what_the_server_serves_and_a_drag_appends_pages_until_the_total_is_shown()
    {
        using var app = Boot();
        var tree = app.Tree(Rows);
        // The first page fills rows 00 to 07 and no more.
        Assert.Matches("00 .*\n(.*\n)*?\\s+TitleText \"欢乐颂\"(.*\n)*\\s+07 .*\n(.*\n)*?\\s+TitleText \"两只老虎\"", tree);
        Assert.DoesNotContain("08 {UIWarpContentItem}", tree);
        // Four banners are listed, 00 to 03.
        Assert.Contains("03 {UIWarpContentItem}", TreeWith(app, Banners, "03"));
        Assert.Matches("More \"更多\"(.*\n)*.*钢琴名曲全集(.*\n)*.*睡前儿歌", tree);

        int mark = Backend.Lines.Length;
        // Dragging past the end requests page 1.
        Drag(app, Rows + "/07", P0 + "/TitleBar");
        tree = app.Tree(Rows);
        Assert.Contains("GET score/home?type=0&category=recommend&page=1", Sent(mark));
        // Page 1's titles come after page 0's, which are kept.
        Assert.Matches("TitleText \"欢乐颂\"(.*\n)*.*生日快乐(.*\n)*.*晨光(.*\n)*.*夏夜", tree);   // appended, page 0 kept

        mark = Backend.Lines.Length;                                  // all 14 are loaded now
        Drag(app, Rows + "/10", P0 + "/TitleBar");
        // Rows end at 13, so 14 in total, with no new request.
        Assert.Matches("11 .*\n(.*\n)*?\\s+TitleText \"City Lights\"(.*\n)*\\s+13 .*\n(.*\n)*?\\s+TitleText \"Blue Sky\"", app.Tree(Rows));
        Assert.DoesNotContain("score/home", Sent(mark));
    }

    [Fact]
    public void Type_and_category_tabs_reload_the_list_from_page_0_replacing_it()
    {
        using var app = Boot();
        int mark = Backend.Lines.Length;
        const string P1 = "Canvas/MainPanel/Pages/Page1";
        var tree = TreeWith(app, P1, "晨光", "click Canvas/MainPanel/BottomTabbar/1");
        // The type tab lists the categories 流行, 古典 and 儿歌.
        Assert.Matches("0 \"流行\"(.*\n)*.*1 \"古典\"(.*\n)*.*2 \"儿歌\"", tree);
        Assert.Contains("流行热曲", tree);

        app.Run("click " + P1 + "/TabbarPanel/Content/2");
        tree = TreeWith(app, P1 + "/ScrollView", "小星星");
        Assert.Equal(new[] { "小星星", "玛丽有只小羊羔", "两只老虎", "生日快乐" },
            Regex.Matches(tree, "TitleText \"(.*)\"").Select(m => m.Groups[1].Value));   // replaced, not appended to 流行
        Assert.Contains("睡前儿歌", tree);
        // Only the 儿歌 blocks are left.
        Assert.Equal(2, Regex.Matches(tree, @"(ScoresTitle|Compilations)\(Clone\)").Count);   // 流行's blocks are gone

        app.Run("click Canvas/MainPanel/BottomTabbar/2");
        tree = TreeWith(app, "Canvas/MainPanel/Pages/Page2", "C大调音阶");
        Assert.Matches("0 \"一级\"(.*\n)*.*1 \"二级\"", tree);
        // The type tab loads an empty category, 儿歌 loads "children", and the second bottom tab
        // loads type 1. Each request starts at page 0.
        Assert.Matches(@"GET score/home\?type=0&category=&page=0\n(.*\n)*GET score/home\?type=0&category=children&page=0\n(.*\n)*GET score/home\?type=1&category=&page=0", Sent(mark));
    }

    [Fact]
    public void Banner_taps_open_a_url_payment_behind_sign_in_and_a_collection()
    {
        using var app = Boot();
        TreeWith(app, Banners, "03");
        // Banner 00 opens a page on the test server through the platform's URL call; any port
        // matches.
        Assert.Matches(@"\[android\] openURL http://127\.0\.0\.1:\d+/files/page/spring-event", app.Run("click " + Banners + "/00", "wait 0.3"));

        app.Run("click " + Banners + "/02");
        SignIn(app, "13800000041");                      // the login check opened the sign-in panel
        // The first tap only brought up sign-in; tapping again once signed in opens payment.
        Assert.Contains("PayPanel {", TreeWith(app, "Canvas", "PayPanel", "click " + Banners + "/02"));
        // Escape closes the pay panel before the next banner.
        app.Run("key Escape", "wait 0.6");

        app.Run("click " + Banners + "/03");
        // Banner 03 opens a collection that lists 14 scores.
        var tree = TreeWith(app, Detail, "包含曲目（14）");
        Assert.Contains("NameText \"钢琴名曲全集\"", tree);
    }

    [Fact]
    public void More_lists_the_collections_page_by_page()
    {
        using var app = Boot();
        const string L = "Canvas/MusicLibraryListPanel";
        int mark = Backend.Lines.Length;
        app.Run("click " + Rows + "/Compilations(Clone)/Title/More");
        var tree = TreeWith(app, L, "浪漫旋律");
        // The first page shows items 00 to 07.
        Assert.Matches("00 .*\n.*\n.*\n\\s+Text \"钢琴名曲全集\"(.*\n)*\\s+07 ", tree);
        Assert.DoesNotContain("初学必弹", tree);

        // The drag requests page 1 of the collections.
        Drag(app, L + "/ScrollView/Viewport/Content/07", L + "/TitleBar");
        Assert.Contains("08 {UIWarpContentItem}", TreeWith(app, L, "初学必弹"));
        Assert.Matches(@"GET score/collections\?type=0&category=recommend&page=0\n(.*\n)*GET score/collections\?type=0&category=recommend&page=1", Sent(mark));
    }

    [Fact]
    public void Collection_detail_pages_its_scores_and_its_heart_toggles_the_favourite_after_sign_in()
    {
        using var app = Boot();
        int mark = Backend.Lines.Length;
        app.Run("click " + Banners + "/03");
        var tree = TreeWith(app, Detail, "两只老虎");
        // The collection's second page is not loaded yet.
        Assert.DoesNotContain("生日快乐", tree);
        Drag(app, Detail + "/Scroll View/Viewport/Content/07", Detail + "/TitleBar");
        Assert.Contains("13 {UIWarpContentItem}", TreeWith(app, Detail, "Blue Sky"));
        Assert.Contains("GET score/collections/5c2b00000000000000000001?page=1", Sent(mark));

        app.Run("click " + Detail + "/Header/Collct");
        SignIn(app, "13800000042");
        tree = TreeWith(app, Detail, "收藏成功", "click " + Detail + "/Header/Collct");
        // The heart is shown after the first tap, and gone after the second tap further down.
        Assert.Matches("Line\n" + Heart, tree);
        app.Run("wait 2");                                                 // the toast goes
        tree = TreeWith(app, Detail, "已取消收藏", "click " + Detail + "/Header/Collct");
        Assert.DoesNotMatch("Line\n" + Heart, tree);
        // Two taps send two requests to the same route; like_type 0 is used for the collection.
        Assert.Equal(2, Regex.Matches(Sent(mark), @"like/like/\?like_type=0&item_id=5c2b00000000000000000001").Count);
    }

    [Fact]
    public void Search_shows_hot_keywords_pages_results_and_an_empty_list_for_no_match()
    {
        // Search is checked in the guzheng app.
        using var app = Boot("Guzheng");
        const string S = "Canvas/MusicLibrarySearchPanel", Input = S + "/SearchBar/InputField";
        int mark = Backend.Lines.Length;
        app.Run("click " + P0 + "/TitleBar/SearchButton");
        var tree = TreeWith(app, S, "茉莉花");
        Assert.Matches("KeywordPanel\n(.*\n)*.*茉莉花(.*\n)*.*渔舟唱晚(.*\n)*.*高山流水", tree);
        // Hot keywords come from the server when the panel opens.
        Assert.Contains("GET hot/search/", Sent(mark));

        // Tab 0 searches collections; typing submits the text.
        app.Run("click " + S + "/ToggleGroup/0", "type " + Input + " 群星");
        tree = TreeWith(app, S + "/ScrollView", "07 {");
        Assert.Contains("古曲名作", tree);
        Assert.DoesNotContain("每日练习", tree);
        Drag(app, S + "/ScrollView/Viewport/Content/07", S + "/SearchBar");
        Assert.Contains("08 {UIWarpContentItem}", TreeWith(app, S + "/ScrollView", "每日练习"));
        mark = Backend.Lines.Length;                                      // a type switch after paging starts at page 0
        app.Run("click " + S + "/ToggleGroup/1", "wait 1");
        // Tab 1 searches scores again from page 0.
        Assert.Contains("text=群星&score_type=scores&page=0", Sent(mark));
        Assert.Contains("ScrollView {", app.Tree(S + "/ScrollView"));     // shown, though no score is by 群星
        app.Run("click " + S + "/ToggleGroup/0", "wait 1");

        mark = Backend.Lines.Length;
        // An empty field is logged but sends no request.
        Assert.Matches("search \n", app.Run("type " + Input + " ", "wait 1"));   // an empty field is ignored
        Assert.DoesNotContain("score/search", Sent(mark));
        app.Run("type " + Input + " xyz不存在", "wait 1.5");
        // No match leaves Content empty.
        Assert.Matches(@"ScrollView \{.*\n\s+Viewport\n\s+Content\s*$", app.Tree(S + "/ScrollView"));
        // Tab 0 sends score_type=collections.
        Assert.Contains("score_type=collections&page=0", Sent(mark));
    }

    [Fact]
    public void A_score_heart_asks_for_sign_in_then_toggles_and_every_list_shows_the_state()
    {
        using var app = Boot();
        int mark = Backend.Lines.Length;
        app.Run("click " + Rows + "/00/Collct");
        SignIn(app, "13800000043");
        Assert.DoesNotContain("like/like", Sent(mark));                     // the gate sent nothing

        var tree = TreeWith(app, P0, "收藏成功", "click " + Rows + "/00/Collct");
        // The score's heart shows once the server answers.
        Assert.Matches(Hearted("欢乐颂"), tree);
        app.Run("click " + Banners + "/03");                               // the collection shows it favourited
        Assert.Matches(Hearted("欢乐颂"), TreeWith(app, Detail, "欢乐颂"));
        // Waiting 2 s lets the earlier toast clear before the next check looks for one.
        app.Run("key Escape", "wait 2");

        tree = TreeWith(app, P0, "已取消收藏", "click " + Rows + "/00/Collct");
        Assert.DoesNotMatch(Hearted("欢乐颂"), tree);
        // Scores use like_type 1, while collections use 0.
        Assert.Equal(2, Regex.Matches(Sent(mark), @"like/like/\?like_type=1&item_id=5c2a00000000000000000001").Count);
    }

    [Fact]
    public void With_the_server_down_each_library_request_closes_its_loading_toast()
    {
        using var app = Boot();
        const string S = "Canvas/MusicLibrarySearchPanel";
        // Signing in and opening detail and search first means each later request is reachable by
        // a single tap while the server is down.
        app.Run("click " + Rows + "/00/Collct");
        SignIn(app, "13800000045");
        app.Run("click " + Banners + "/03");
        TreeWith(app, Detail, "欢乐颂", "wait 0.5");
        app.Run("click " + Detail + "/TitleBar/SearchButton", "wait 1", "type " + S + "/SearchBar/InputField 贝多芬");
        TreeWith(app, S + "/ScrollView", "欢乐颂");

        var stuck = new List<string>();                  // the steps after which a toast still shows
        // Waits up to 5 s for the app to log the route's failed request, then notes a toast still
        // up 0.2 s later, together with the step that triggered it.
        void Fails(string route, params string[] commands)
        {
            app.WaitFor(@"\[api\] Get " + Regex.Escape(route) + @"\S* failed", 5, commands);
            if (app.Run("wait 0.2", "tree Canvas/ToastPanel").Contains("ToastPanel {")) stuck.Add(route + " after " + commands[^1]);
        }
        // The server stays down only inside try; finally restarts it for later tests.
        Backend.Stop();
        try
        {
            Fails("like/like/", "click " + S + "/ScrollView/Viewport/Content/00/Collct");
            Fails("score/search", "type " + S + "/SearchBar/InputField 莫扎特");
            Fails("like/like/", "click " + S + "/SearchBar/CancelButton", "wait 0.5", "click " + Detail + "/Scroll View/Viewport/Content/00/Collct");
            Fails("like/like/", "click " + Detail + "/Header/Collct");
            Fails("like/like/", "click " + Detail + "/TitleBar/BackButton", "wait 0.5", "click " + Rows + "/00/Collct");
            Fails("score/collections/", "click " + Banners + "/03");
            Fails("hot/search/", "click " + Detail + "/TitleBar/BackButton", "wait 0.5", "click " + P0 + "/TitleBar/SearchButton");
            Fails("score/collections", "click " + S + "/SearchBar/CancelButton", "wait 0.5", "click " + Rows + "/Compilations(Clone)/Title/More");
            Fails("score/home", "click Canvas/MusicLibraryListPanel/TitleBar/BackButton", "wait 0.5", "click Canvas/MainPanel/BottomTabbar/1");
            Fails("like", "click Canvas/MainPanel/BottomTabbar/4", "wait 0.5", "click Canvas/MainPanel/Pages/Page4/MinePanel/Panel/Card1");
        }
        finally { Backend.Start(); }
        // All stuck toasts are gathered before failing, so one run reports them all.
        Assert.True(stuck.Count == 0, "a toast stays: " + string.Join("\n", stuck));
    }

    [Fact]
    public void My_favourites_lists_the_users_collections_and_scores()
    {
        const string Phone = "13800000044";
        Backend.Start();
        // Requesting an SMS code comes before logging in with it.
        Backend.Post("txsms", new() { ["phone"] = Phone });
        var token = Regex.Match(Backend.Post("login", new() { ["phone"] = Phone, ["code"] = Backend.SmsCode(Phone) }), "\"token\":\"(\\w+)\"").Groups[1].Value;
        using (var http = new HttpClient())
            foreach (var q in new[] { "like_type=0&item_id=5c2b00000000000000000003", "like_type=1&item_id=5c2a00000000000000000005" })
                http.Send(new HttpRequestMessage(HttpMethod.Get, Backend.Url + "like/like/?" + q) { Headers = { { "token", token } } });

        using var app = Boot();
        // The first tap on Card1 opens sign-in, not the list.
        app.Run("click Canvas/MainPanel/BottomTabbar/4", "wait 0.5", "click Canvas/MainPanel/Pages/Page4/MinePanel/Panel/Card1");
        SignIn(app, Phone);
        int mark = Backend.Lines.Length;
        // Once signed in, Card1 opens the favourites.
        app.Run("click Canvas/MainPanel/Pages/Page4/MinePanel/Panel/Card1");
        var tree = TreeWith(app, "Canvas/CollectPanel", "卡农");
        Assert.Contains("GET like", Sent(mark));
        // The default tab shows the liked score and no other score.
        Assert.DoesNotContain("欢乐颂", tree);
        app.Run("click Canvas/CollectPanel/ToggleGroup/0");
        // Tab 0 lists the liked collection, and the score is gone.
        tree = TreeWith(app, "Canvas/CollectPanel/ScrollView", "古典入门");
        Assert.DoesNotContain("卡农", tree);
    }
}
