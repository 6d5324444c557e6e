// Issue: tuner — the microphone's pitch is filtered, matched to a string of the preset, and shown by cursor and offset.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TunerTests
{
    const string Panel = "Canvas/TunerPanel/";

    [Fact]
    public void A_tone_at_a_strings_pitch_picks_that_string_and_marks_it_in_tune()
    {
        using var app = new HostProcess("Guzheng", env: new Dictionary<string, string> { ["APP_MIC_WAV"] = Games.Wav(440) });
        app.Until(@"\[MainUIScene\]", 20, "tree");
        app.Run("call AIGameEntrance.enterTuner");
        var tree = app.Until("SuccessMark", 10, "tree " + Panel + "ScrollView/Viewport/Content/13");
        Assert.Contains("Text \"8\"\n", tree);                           // 8弦 a1 = A4
        Assert.Contains("NoText \"a1\"", tree);
    }

    static TunerPanel Open()
    {
        Games.Enter(AIGameEntrance.enterTuner, "TunerScene", "Guzheng");   // no WAV: the microphone hears silence
        InProcess.Assert(Engine.RunUntil(() => Games.Field<object>(AndroidCallbackHelper.instance, "tunerCallback") != null, 5), "the tuner's start");
        return UnityEngine.Object.FindObjectOfType<TunerPanel>();
    }

    static string Hear(params float[] hz)                                // the phone's pitch messages, as its audio plug-in sends them
    {
        foreach (var f in hz) { AndroidCallbackHelper.instance.onTunerResult(f.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",-20"); Engine.FrameAndWait(); }
        return InProcess.Find(Panel + "CursorBg/CursorText/Text").GetComponent<Text>().text;
    }

    static (float, float, float) Rgb(Color c) => (c.r, c.g, c.b);      // the alpha fades out on its own

    static string Selected => InProcess.Find(Panel + "CurContentText").GetComponent<Text>().text;

    [Fact]
    public void Of_the_last_three_readings_it_takes_those_in_range_and_needs_two_near_their_median()
    {
        Open();
        Assert.Equal(("0", ""), (Hear(), Selected));                     // silence: nothing
        Assert.Equal("+5", Hear(445));                                  // fewer than three readings pass as heard
        Assert.Equal("8弦 a1", Selected);
        Assert.Equal("+5", Hear(445, 3000));                            // out of range (55-2200 Hz): left out
        Assert.Equal("+5", Hear(452));                                  // 445 and 452: none within 1 Hz of 448.5
        Assert.Equal("+12", Hear(452));                                 // 452 and 452
        Assert.Equal("+12", Hear(430));                                 // 452 452 430: the two near the median
        Assert.Equal("+4", Hear(444));                                  // 452 430 444: none near, spread < 20 Hz: the median
    }

    [Fact]
    public void Auto_mode_follows_the_string_heard_after_800_ms_and_a_chosen_string_stays_until_auto_is_back()
    {
        Open();
        Assert.Equal("+6", Hear(300));
        Assert.Equal("11弦 d1", Selected);
        Hear(445, 445);                                                 // another string within 800 ms: not followed
        Assert.Equal("11弦 d1", Selected);
        Engine.RunFor(0.9);
        Assert.Equal("+5", Hear(445));
        Assert.Equal("8弦 a1", Selected);

        HostInput.Click(InProcess.Find(Panel + "ScrollView/Viewport/Content/20"));   // choose 1弦 d3 (1174.66 Hz)
        Assert.Equal("1弦 d3", Selected);
        Assert.Equal("手动", InProcess.Find(Panel + "AutoToggle/AutoText").GetComponent<Text>().text);
        Assert.Equal("-729", Hear(445, 445, 445));
        Assert.Equal("1弦 d3", Selected);
        HostInput.Click(InProcess.Find(Panel + "AutoToggle"));
        Assert.Equal(("自动", ""), (InProcess.Find(Panel + "AutoToggle/AutoText").GetComponent<Text>().text, Selected));
    }

    [Fact]
    public void The_cursor_moves_120_px_per_window_half_red_sharp_yellow_flat_eases_small_changes_and_goes_green_in_tune()
    {
        var tuner = Open();
        var cursor = (RectTransform)tuner.cursorObj.transform;
        float edge = Mathf.Sqrt(440f * 493.88f), step = 120f / (edge - 440f);   // a1's window reaches halfway to b1
        Hear(440 + 5);
        Assert.Equal(5 * step, cursor.anchoredPosition.x, 1);
        Assert.Equal(Rgb(ColorUtils.HexToColor("f53254")), Rgb(tuner.cursorObj.GetComponent<Image>().color));
        Hear(446);                                                       // within 2 Hz of the last jump: a quarter of the way
        Assert.Equal(5 * step + (6 * step - 5 * step) / 4, cursor.anchoredPosition.x, 1);
        Hear(420, 420, 420);
        Assert.Equal(-20 * step, cursor.anchoredPosition.x, 1);
        Assert.Equal(Rgb(Color.yellow), Rgb(tuner.cursorObj.GetComponent<Image>().color));

        Hear(440.5f, 440.5f, 440.5f);                                   // within 1 Hz: in tune
        Assert.Equal(0f, cursor.anchoredPosition.x, 1);
        Assert.Equal(Rgb(ColorUtils.HexToColor("2BD57B")), Rgb(tuner.cursorObj.GetComponent<Image>().color));
        Assert.True(InProcess.Find(Panel + "ScrollView/Viewport/Content/13/SuccessMark").activeSelf);
        Engine.RunFor(1);
        Assert.Equal("", Selected);                                     // auto mode lets go of the string
        Engine.RunFor(1.5);                                              // the success animation is over
        Assert.Equal(0, DG.Tweening.DOTween.Kill(tuner.successCircleObj.transform));   // its endless spin went with it
    }
}
