// Issue: become a member — goods, pay sheet, payment result (the billing stand-in never pays).
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Membership tests against the test backend: buying a plan, routing by member type, the WeChat
/// option on the pay sheet, and parsing of payment result strings.
/// </summary>
public class MembershipTests
{
    /// <summary>
    /// Tab opens the bottom tab whose page holds MinePanel, and Mine is that panel's path.
    /// </summary>
    const string Tab = "click Canvas/MainPanel/BottomTabbar/4", Mine = "Canvas/MainPanel/Pages/Page4/MinePanel";

    [Fact]
    public void A_plan_bought_through_the_pay_sheet_makes_an_order_but_the_unpaid_answer_leaves_a_non_member()
    {
        using var app = new HostProcess("Piano");
        app.WaitFor(@"\[MainUIScene\]", 20, "wait 1", "tree");
        // Before sign-in, Card01 opens the sign-in panel, not the pay page. The test backs out and
        // signs in before going on.
        Assert.Contains("PhoneField", app.Run(Tab, "wait 0.5", "click " + Mine + "/Panel/Card01", "wait 0.5", "tree Canvas/SigninPanel"));
        app.Run("click Canvas/SigninPanel/TitleBar/GoBackButton", "wait 0.6");
        app.SignIn();
        // uid and token come from the app's stored prefs. They are used to match server log lines
        // and to query the server as this user.
        var prefs = AccountTests.Prefs(app);
        string uid = prefs["KEY_UID"].GetString(), token = prefs["KEY_TOKEN"].GetString();

        // Each regex checks, in dump order, a plan's name, its duration, its price and its Rebate
        // value.
        var goods = app.WaitFor("年度会员", 10, "click " + Mine + "/Panel/Card01", "wait 1", "tree Canvas/PayPanel");
        Assert.Matches(@"Text ""月度会员""\n.*Date ""30天""\n\s+Text ""¥25""\n\s+Rebate ""¥30""", goods);
        Assert.Matches(@"Text ""年度会员""\n.*Date ""365天""\n\s+Text ""¥198""\n\s+Rebate ""¥268""", goods);
        var sheet = app.Run("click Canvas/PayPanel/Scroll View/Viewport/Content/OrderItemBtn1/Panel/Button", "wait 0.5", "tree Canvas/PayModalPanel");
        Assert.Matches(@"Alipay\n.*\n\s+Wxpay\n.*\n\s+Cancel", sheet);

        // Alipay on the ¥198 plan makes the server log an unpaid order of 19800 fen. The device
        // sheet reports not paid, and the app shows the failure toast, sends event pay-503 and
        // tries an HTTP PayError report that is not sent.
        var paid = app.WaitFor(@"\[http\] not sent", 15, "click Canvas/PayModalPanel/Panel/PayType/Alipay");
        Assert.Contains("支付失败：fail", app.Tree("Canvas/ToastPanel"));
        Assert.Contains(Backend.Lines, l => Regex.IsMatch(l, @"^\[pay\] order \d+ uid " + uid + " 年度会员 19800 fen via alipay: unpaid"));
        Assert.Matches(@"\[android\] payment sheet for \{.*""amount"":19800.*\}: not paid", paid);
        Assert.Contains("[umeng] event pay-503 5c2d00000000000000000002-" + uid, paid);
        Assert.Matches(@"\[http\] not sent \(host is not this machine\): Get https://\S+Type=PayError", paid);   // LogTracker

        // After backing out, the Mine top panel still offers membership and has no VipPanel. The
        // server's me record keeps is_vip 0.
        var mine = app.WaitFor("开通会员", 10, "click Canvas/PayPanel/TitleBar/BackButton", "wait 1", "tree " + Mine + "/TopPanel");
        Assert.DoesNotContain("VipPanel", mine);
        Assert.Contains("\"is_vip\":0", Me(token));
    }

    /// <summary>
    /// Me returns the backend's me record for a token, blocking on the request.
    /// </summary>
    static string Me(string token)
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Add("token", token);
        return http.GetStringAsync(Backend.Url + "me").Result;
    }

    [Fact]
    public void Members_go_to_their_privileges_and_trial_members_to_payment()
    {
        using var app = new HostProcess("Piano");
        app.SignIn();
        string uid = AccountTests.Prefs(app)["KEY_UID"].GetString();
        // The user becomes a type 1 member for 30 days. end_time is read from the reply whether it
        // is quoted or not.
        var vip = Backend.Post("test/set_vip", new() { ["uid"] = uid, ["vip_type"] = "1", ["days"] = "30" });
        long end = long.Parse(Regex.Match(vip, @"""end_time"":""?(\d+)").Groups[1].Value);

        // A type 1 member sees VIP text, and Card01 opens privileges showing the end time as a
        // local date, with no pay page.
        Assert.Contains("VipText \"VIP 会员\"", app.WaitFor("VIP 会员", 10, Tab, "wait 1", "tree " + Mine + "/TopPanel"));
        var privileges = app.WaitFor("到期时间", 10, "click " + Mine + "/Panel/Card01", "wait 0.6", "tree Canvas/PrivilegePanel");
        Assert.Contains("到期时间\\n" + DateTimeOffset.FromUnixTimeSeconds(end).ToLocalTime().ToString("yyyy-MM-dd"), privileges);
        Assert.DoesNotContain("PayPanel", app.Tree("Canvas"));

        // Type 2 shows as a trial member. The app only notices after closing Settings, which
        // reloads Mine from me.
        Backend.Post("test/set_vip", new() { ["uid"] = uid, ["vip_type"] = "2", ["days"] = "7" });
        var trial = app.WaitFor("试用会员", 10, "click Canvas/PrivilegePanel/TitleBar/BackButton", "wait 0.6",
            "click " + Mine + "/Panel/Card4", "wait 0.6", "click Canvas/SettingPanel/TitleBar/GoBackButton", "wait 1", "tree " + Mine + "/TopPanel");
        Assert.Contains("VipText \"试用会员\"", trial);                         // closing Settings reloads Mine from `me`
        // A trial member's Card01 goes to the pay page, not to privileges.
        var route = app.WaitFor("月度会员", 10, "click " + Mine + "/Panel/Card01", "wait 1", "tree Canvas");
        Assert.Contains("PayPanel {PayPanel_Process}", route);
        Assert.DoesNotContain("PrivilegePanel", route);
    }

    [Fact]
    public void The_pay_sheet_offers_wechat_only_where_start_says_so()
    {
        try
        {
            // Each round restarts the backend with the start flag and boots again. Only "1" shows
            // WeChat, while Alipay and Cancel always show. The finally block restarts the backend
            // without overrides so later tests get its defaults.
            foreach (var (flag, wx) in new[] { ("1", true), ("0", false) })
            {
                Backend.Start(new() { ["SERVER_IS_SUPPORT_WX_PAY"] = flag });
                InProcess.BootToMain();
                var sheet = PanelManager.Instance.ShowPanle(UIName.PayModalPanel).transform.Find("Panel/PayType");
                Engine.RunFor(0.1);
                Assert.Equal(wx, sheet.Find("Wxpay").gameObject.activeSelf);
                Assert.True(sheet.Find("Alipay").gameObject.activeSelf && sheet.Find("Cancel").gameObject.activeSelf);
            }
        }
        finally { Backend.Start(new Dictionary<string, string>()); }
    }

    [Fact]
    public void OnPayResult_reads_code_price_channel_and_reports_cancel_and_failure_by_channel()
    {
        InProcess.BootToMain();
        var log = new List<string>();
        var results = new List<bool>();
        // Lines are unescaped so URL-encoded report queries match as plain text. The list is
        // locked because log messages may arrive off the test thread.
        Action<LogType, string> onLog = (t, l) => { lock (log) log.Add(Uri.UnescapeDataString(l)); };
        Engine.LogMessage += onLog;
        PayHelper.Instance.onPayCallback += ok => results.Add(ok);
        // Pay feeds one result string to OnPayResult, waits 0.5 s and returns the first non-empty
        // toast text followed by the log lines from that call.
        string Pay(string message)
        {
            lock (log) log.Clear();
            PayHelper.Instance.OnPayResult(message);
            Engine.RunFor(0.5);
            var toast = PanelManager.Instance.GetPanelDic()[UIName.ToastPanel];
            lock (log) return string.Join("\n", log.Prepend(toast.GetComponentsInChildren<Text>().First(t => t.text.Length > 0).text));
        }
        try
        {
            // The string reads as code-price-channel. "5-25-wx" is code 5 on WeChat, which is
            // reported as a cancel: event pay-506 and a PayError message naming WeChat.
            var cancel = Pay("5-25-wx");
            Assert.StartsWith("取消支付", cancel);
            Assert.Matches(@"\[umeng\] event pay-506 payFromWeb-\d+", cancel);
            Assert.Contains("Type=PayError&Message=payFromWeb-微信-取消支付&", cancel);

            // Code 1 on alipay is a failure. The toast and the report carry 1, with event pay-503,
            // and any text after the channel does not change this.
            var failed = Pay("1-198-alipay-err");
            Assert.StartsWith("支付失败：1", failed);
            Assert.Contains("pay-503 payFromWeb-", failed);
            Assert.Contains("Message=payFromWeb-支付宝-支付失败-1&", failed);

            // A string without dashes is also a failure, with the whole string as the code and
            // Alipay as the channel. None of these three calls the pay callback.
            var bare = Pay("fail");                                         // what the billing stand-in answers
            Assert.StartsWith("支付失败：fail", bare);
            Assert.Contains("Message=payFromWeb-支付宝-支付失败-fail&", bare);
            Assert.Empty(results);

            int me = Backend.Lines.Count(l => l == "GET me");
            // Code 0 is success: a success toast, no event or PayError, one true to the callback,
            // and a later GET me, awaited for up to 5.
            var success = Pay("0-25-alipay");                               // only a test can hand in a success
            Assert.StartsWith("支付成功", success);
            Assert.DoesNotContain("[umeng] event", success);
            Assert.DoesNotContain("PayError", success);
            Assert.Equal(new[] { true }, results);
            Assert.True(Engine.RunUntil(() => Backend.Lines.Count(l => l == "GET me") > me, 5));   // the server logs it on its own time
        }
        finally { Engine.LogMessage -= onLog; }
    }
}
