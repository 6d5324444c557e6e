// Issue: main screen — tabs, back key, panels, toasts, dialogs.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Main screen tests in two styles: a HostProcess that runs text commands and returns tree dumps,
/// and in-process calls through InProcess, Engine and the PanelManager singleton. In the in-process
/// tests a destroyed Unity object compares equal to null, so the null checks test for destruction.
/// </summary>
public class MainScreenTests
{
    [Fact]
    public void Tabs_switch_pages_and_escape_twice_quits()
    {
        using var app = new HostProcess("Piano");
        app.WaitFor(@"\[MainUIScene\]", 20, "wait 1", "tree");
        // Tab 4 must put Page4 in place of Page0, the page shown at start, and tab 1 must then
        // replace Page4, so the dump under Pages holds only the current page.
        var tree = app.Run("click Canvas/MainPanel/BottomTabbar/4", "wait 0.3", "tree Canvas/MainPanel/Pages");
        Assert.Contains("Page4", tree);
        Assert.DoesNotContain("Page0", tree);
        tree = app.Run("click Canvas/MainPanel/BottomTabbar/1", "wait 0.3", "tree Canvas/MainPanel/Pages");
        Assert.Contains("Page1", tree);
        Assert.DoesNotContain("Page4", tree);

        // With no panel open, the first Escape must not quit. It shows the toast asking for a
        // second press, and the second press ends the process within the 5000 passed to Exited.
        var first = app.Run("key Escape", "wait 0.3", "tree Canvas/ToastPanel");
        Assert.Contains("再按一次退出程序", first);
        app.Run("key Escape");
        Assert.True(app.Exited(5000));
    }

    [Fact]
    public void Escape_closes_the_top_panel_with_its_slide_before_anything_else()
    {
        InProcess.BootToMain();
        // The settings panel slides in and must reach x = 0 within 0.5 s.
        var settings = PanelManager.Instance.ShowPanleWithAnim(UIName.SettingPanel);
        Engine.RunFor(0.5);
        Assert.Equal(0f, ((RectTransform)settings.transform).anchoredPosition.x, 1);
        // Escape first closes the top panel. After 0.1 s the panel still exists, to the right of
        // 0, while it slides out. It is destroyed and removed from the panel dictionary only once
        // the slide ends.
        Engine.PressKey(KeyCode.Escape);
        Engine.RunFor(0.1);
        Assert.True(settings != null);                       // still sliding out
        Assert.True(((RectTransform)settings.transform).anchoredPosition.x > 0);
        Engine.RunFor(0.5);
        Assert.True(settings == null);
        Assert.False(PanelManager.Instance.GetPanelDic().ContainsKey(UIName.SettingPanel));
        // The panel used up the key press, so it may neither request a quit nor show the
        // second-press toast.
        Assert.False(Engine.QuitRequested);
        Assert.True(InProcess.Find("Canvas/ToastPanel") == null);   // no "press again" toast for that press
    }

    [Fact]
    public void PanelManager_keeps_one_panel_per_name_passes_parameters_and_closes()
    {
        InProcess.BootToMain();
        // Showing a name that is already open destroys the earlier instance. One ToastPanel child
        // remains under Canvas, and the dictionary holds the newer one.
        var first = PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1, "one");
        var second = PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1, "two");
        Engine.RunFor(0.1);
        Assert.True(first == null);                          // the earlier one was destroyed
        var canvas = GameObject.Find("Canvas").transform;
        Assert.Equal(1, Enumerable.Range(0, canvas.childCount).Count(i => canvas.GetChild(i).name == "ToastPanel"));
        Assert.Same(second, PanelManager.Instance.GetPanelDic()[UIName.ToastPanel]);
        // The new panel becomes the last Canvas child, so it draws on top, and its text shows the
        // parameter it was given.
        Assert.Equal(canvas.childCount - 1, second.transform.GetSiblingIndex());
        Assert.Equal("two", second.GetComponentsInChildren<Text>().Select(t => t.text).First(t => t == "two"));

        // ShowNewPanel adds an instance without replacing the tracked one. ClosePanel by name
        // destroys only the tracked panel, and a name with no open panel is ignored.
        var extra = PanelManager.Instance.ShowNewPanel(UIName.ToastPanel, null, 1, "three");
        Assert.Same(second, PanelManager.Instance.GetPanelDic()[UIName.ToastPanel]);
        PanelManager.Instance.ClosePanel(UIName.ToastPanel);
        PanelManager.Instance.ClosePanel(UIName.DialogPanel);   // not open: ignored
        Engine.RunFor(0.1);
        Assert.True(second == null);
        Assert.True(extra != null);                          // a second instance is not tracked by name
        // ClearChordPanelData also removes the untracked instance.
        PanelManager.Instance.ClearChordPanelData();
        Engine.RunFor(0.1);
        Assert.True(extra == null);
    }

    [Fact]
    public void A_text_toast_goes_after_its_time_and_a_loading_toast_stays()
    {
        InProcess.BootToMain();
        // A text toast is still shown at 0.5 s and destroyed by 2 s, which brackets its lifetime.
        ToastPanel.ShowToast("saved");
        var toast = PanelManager.Instance.GetPanelDic()[UIName.ToastPanel];
        Engine.RunFor(0.5);
        Assert.True(toast != null && toast.activeInHierarchy);
        Engine.RunFor(1.5);
        Assert.True(toast == null);

        // Shown without text, the toast is the loading form, which stays past 2.5 s.
        var loading = PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
        Engine.RunFor(2.5);
        Assert.True(loading != null);
        Assert.Contains(loading.GetComponentsInChildren<Text>(), t => t.text == "正在加载...");
    }

    [Fact]
    public void Dialog_buttons_close_it_and_call_back_cancel_0_and_ok_1()
    {
        InProcess.BootToMain();
        // got keeps callback indices in order, so cancel then OK must give [0, 1].
        var got = new List<int>();
        DialogPanel.OnDialogCallback cb = i => got.Add(i);
        // Five parameters: title, content, cancel label, OK label and callback.
        var dialog = PanelManager.Instance.ShowPanle(UIName.DialogPanel, null, "标题", "内容", "取消", "确定", cb);
        Engine.RunFor(0.1);
        HostInput.Click(dialog.transform.Find("Box/CancelButton").gameObject);
        Engine.RunFor(0.1);
        Assert.True(dialog == null);
        // With four parameters the cancel button is hidden.
        dialog = PanelManager.Instance.ShowPanle(UIName.DialogPanel, null, "标题", "内容", "好", cb);
        Engine.RunFor(0.1);
        Assert.False(dialog.transform.Find("Box/CancelButton").gameObject.activeSelf);   // four parameters: OK only
        // Deactivating and reactivating after setActiveParameter reapplies the parameters on the
        // same instance. Five parameters show cancel again and put OK back at x = 130.
        dialog.GetComponent<DialogPanel>().setActiveParameter(new object[] { "标题", "内容", "取消", "确定", cb });
        dialog.SetActive(false);
        dialog.SetActive(true);                              // the same panel again with five: both buttons, OK back in place
        Assert.True(dialog.transform.Find("Box/CancelButton").gameObject.activeSelf);
        Assert.Equal(130f, ((RectTransform)dialog.transform.Find("Box/OkButton")).anchoredPosition.x);
        HostInput.Click(dialog.transform.Find("Box/OkButton").gameObject);
        Engine.RunFor(0.1);
        Assert.Equal(new[] { 0, 1 }, got);
    }

    [Fact]
    public void An_image_loads_from_the_server_fades_in_and_is_then_served_from_memory()
    {
        InProcess.BootToMain();
        var canvas = GameObject.Find("Canvas");
        Image NewImage() { var go = new GameObject("Pic", typeof(RectTransform)); go.transform.SetParent(canvas.transform, false); return go.AddComponent<Image>(); }
        string url = Backend.Url + "files/img/cover-test.png";
        var first = NewImage();
        // The sprite arrives asynchronously within 10 s. Alpha starts below 0.9 and reaches 1
        // within about 0.7 s.
        ImageLoader.Instance.LoadImage(url, first);
        InProcess.Assert(Engine.RunUntil(() => first.sprite != null, 10), "the picture");
        Engine.RunFor(0.1);
        Assert.InRange(first.color.a, 0f, 0.9f);              // fading in
        Engine.RunFor(0.6);
        Assert.Equal(1f, first.color.a, 2);
        // The server log count taken here shows that the second load sends no new request.
        int requests = Backend.Lines.Count(l => l.Contains("cover-test.png"));

        var second = NewImage();
        // A cached URL assigns the same sprite at once, with no frames run.
        ImageLoader.Instance.LoadImage(url, second);
        Assert.Same(first.sprite, second.sprite);             // at once, from the memory cache
        Assert.Equal(requests, Backend.Lines.Count(l => l.Contains("cover-test.png")));
    }
}
