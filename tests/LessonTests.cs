// Issues: piano lesson (staff notation) and guzheng lesson (numbered notation) — render, listen, the VIP gate and
// lock, play with key presses / the microphone, the key range bar, scoring, the result panel; the judging, scoring and slicing rules.
using System.Diagnostics;
using System.Text.RegularExpressions;
using GameScoreSpace;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using ZenriRen;

/// <summary>
/// Lesson tests combine end-to-end runs of the app against Backend with direct calls on the
/// notation layers, the audio judging helpers and the scorer.
/// </summary>
public class LessonTests
{
    const string List = "Canvas/MainPanel/Pages/Page0/ScrollView/Viewport/Content";
    /// <summary>
    /// S is the staff lesson scene (piano) and N is the numbered notation scene (guzheng).
    /// </summary>
    const string S = "Canvas/MusicalNotationScene", N = "Canvas/NumberedNotationScene";
    const string Melody = "60 60 67 67 69 69 67 65 65 64 64 62 62 60";   // piano_twinkle's right hand (100 bpm)

    /// <summary>Signs in a new user (made VIP first by the server's test route if asked) and opens a library row's lesson.</summary>
    static HostProcess Open(string app, string row, bool vip, Dictionary<string, string> env = null)
    {
        // The server has to run before a phone can be made VIP or used to sign in.
        Backend.Start();
        // Next(10000000, 99999999) adds eight digits, making an 11-digit phone for a new user on
        // each run.
        string phone = "137" + System.Random.Shared.Next(10000000, 99999999);
        if (vip) Assert.Contains("\"is_vip\":1", Backend.Post("test/set_vip", new Dictionary<string, string> { ["phone"] = phone }));
        var host = new HostProcess(app, null, env);
        // The row name has to start its own line in the list tree as a whole word, so a row like
        // "05" cannot match inside a longer name.
        host.WaitFor(@"\n\s+" + row + @"\b", 20, "wait 1", "tree " + List);
        // Signing in starts before the row is opened, through the login check that shows the
        // sign-in panel.
        host.Run("call UtilTools.checkLoginForAction", "wait 0.5");
        host.SignInOnPanel(phone);
        // Opening a row shows the latency test panel first; Until repeats the click until its
        // title appears.
        host.Until("声音校准", 15, "click " + List + "/" + row, "wait 1", "tree Canvas/AudioDelayTestPanel");
        string scene = app == "Piano" ? "MusicalNotationScene" : "NumberedNotationScene";
        // The panel's button loads the lesson scene, and the app logs "isDone" once loading
        // finishes.
        InProcess.Assert(host.WaitFor(scene + " isDone", 20, "click Canvas/AudioDelayTestPanel/Button").Contains(scene + " isDone"), scene);
        host.Run("wait 0.5");
        return host;
    }

    /// <summary>
    /// Only notes at velocity 80 on the given track count, which are the notes from listen
    /// playback; pressed keys sound at 127.
    /// </summary>
    static IEnumerable<string> Notes(string log, int track) =>
        Regex.Matches(log, @"note on (\d+) vel 80 track " + track + " ").Select(m => m.Groups[1].Value);

    [Fact]
    public void Piano_free_score_renders_its_measures_and_listen_plays_the_notes_in_time()
    {
        using var app = Open("Piano", "05", vip: false);
        var layer = app.Tree(S + "/Layer");
        Assert.Equal(2 * 5, Regex.Matches(layer, @"\n\s+staffLine").Count);         // a five-line staff per hand
        Assert.Matches(@"Track0\n\s+ccNode-0\n\s+imageNode \{UISkewImage\}", layer);
        // The melody has 14 notes, so there are at least 14 note heads.
        Assert.True(Regex.Matches(layer, @"imageNode-doColor").Count >= 14);       // the note heads
        Assert.DoesNotContain("LockNode", layer);

        app.Run("click " + S + "/TopBar/PlayButton");
        var clock = Stopwatch.StartNew();
        // At 100 bpm a four-beat measure takes 60 / 100 × 4 = 2.4 s, and the first note waits for
        // it.
        var log = app.WaitFor("note on 60 vel 80 track 0", 15);
        Assert.InRange(clock.Elapsed.TotalSeconds, 1.2, 10);                        // after the 2.4 s lead-in measure
        // The log keeps growing until playback reports where it stopped.
        log += app.WaitFor(@"stop at \d", 30);
        Assert.Equal(Melody.Split(' '), Notes(log, 0));
        // Five measures of 2.4 s each come to 12 s, hence the 12 to 13.5 s range.
        Assert.InRange(double.Parse(Regex.Match(log, @"stop at ([\d.]+) s").Groups[1].Value), 12, 13.5);   // 5 measures
    }

    [Fact]
    public void Piano_study_and_play_ask_a_non_member_to_pay_and_a_vip_score_is_locked_after_its_preview()
    {
        using var app = Open("Piano", "04", vip: false);                            // 卡农: a VIP score
        Assert.Contains("LockNode", app.Tree(S + "/Layer/Content"));
        var log = app.WaitFor(@"stop at \d", 20, "click " + S + "/TopBar/PlayButton");
        Assert.InRange(double.Parse(Regex.Match(log, @"stop at ([\d.]+) s").Groups[1].Value), 4.7, 6.5);   // measures 1-2 of 4
        // The toast appears once the preview stops.
        Assert.Contains("VIP曲谱预览结束", app.Run("wait 0.3", "tree Canvas/ToastPanel"));

        var dialog = app.Run("click " + S + "/TopBar/GameModeButton/Button", "wait 0.3",
            "click " + S + "/GameModePanel/button_study", "wait 0.5", "tree " + S + "/DialogPanel");
        Assert.Contains("VIP会员才能使用该功能", dialog);
        // After cancelling, choosing play puts up the dialog again, and the mode button still
        // reads 试听.
        var top = app.Run("click " + S + "/DialogPanel/Box/CancelButton", "wait 0.3", "click " + S + "/GameModePanel/button_play",
            "wait 0.5", "tree " + S + "/TopBar/GameModeButton");
        Assert.Contains("试听", top);
        var pay = app.WaitFor("开通会员", 10, "click " + S + "/DialogPanel/Box/OkButton", "wait 1", "tree Canvas/PayPanel/TitleBar");
        Assert.Contains("开通会员", pay);
        // Confirming leaves the lesson scene for the pay panel.
        Assert.DoesNotContain("[MusicalNotationScene]", app.Tree());
    }

    [Fact]
    public void Piano_member_plays_with_key_presses_and_the_result_panel_shows_the_server_ranking()
    {
        using var app = Open("Piano", "04", vip: true);                             // a VIP score is whole for a member
        Assert.DoesNotContain("LockNode", app.Tree(S + "/Layer/Content"));
        // The keyboard toggle, the third hand toggle and play mode are all set before the top bar
        // is read.
        var top = app.Run("click " + S + "/TopBar/GameModeButton/Button", "wait 0.3", "click " + S + "/GameModePanel/button_play", "wait 0.5",
            "click " + S + "/TopBar/Buttons/KeyboardButton/Button", "wait 0.3", "click " + S + "/PlayModePanel/Toggle1", "click " + S + "/PlayModePanel/OKButton",
            "wait 0.3", "click " + S + "/TopBar/Buttons/HandButton/Button", "wait 0.3", "click " + S + "/HandModelPanel/Toggle3",
            "click " + S + "/HandModelPanel/OKButton", "wait 0.3", "tree " + S + "/TopBar");
        Assert.Matches(@"虚拟键盘[\s\S]*右手[\s\S]*弹奏", top);

        // Waiting 2.35 s lets the first key land just before the first beat at 2.4 s.
        var keys = new List<string> { "click " + S + "/TopBar/PlayButton", "wait 2.35" };
        // A "0" keeps a beat's time with no key press, so the listen notes alone do not decide
        // which notes sound.
        foreach (var pitch in "60 60 67 67 69 69 67 0 65 65 64 64 62 62 60".Split(' '))
        {
            // Each virtual key is named by its pitch plus 12, so 60 enters and exits key "72". One
            // enter and exit is one press.
            if (pitch != "0") keys.AddRange(new[] { "enter", "exit" }.Select(e => e + " " + S + "/VirtualKeyboard/Harpsichord/" + (int.Parse(pitch) + 12)));
            keys.Add("wait 0.57");
        }
        var log = app.WaitFor(@"stop at \d", 30, keys.ToArray());
        Assert.Contains("note on 67 vel 127", log);                                // a pressed key sounds
        // The rank text appears only after the server's ranking arrives.
        var panel = app.Until(@"RankText ""排名:\d+""", 10, "tree " + S + "/ResultPanel");
        Assert.Matches(@"RankText ""排名:\d+""", panel);
        Assert.Matches(@"scoreText\n\s+Text ""[1-9]\d*""", panel);
        Assert.Matches(@"Score\n\s+Text ""[1-9]\d*""", app.Tree(S));
        // The score was posted to the server, not only shown.
        Assert.Contains(Backend.Lines, l => l.StartsWith("POST ranking/scores"));
    }

    [Fact]
    public void Dragging_the_key_range_bar_scrolls_the_zoomed_keyboard_by_the_drag()
    {
        InProcess.BootToMain();
        // The score is opened directly with non-VIP info, so there is no server or sign-in.
        AIGameEntrance.enterMusicNotation(Path.Combine(AppContext.BaseDirectory, "scores", "piano_twinkle.ralvebex"),
            SimpleJSON.JSON.Parse("{\"_id\":\"5c2a00000000000000000005\",\"name\":\"t\",\"is_vip\":0}"));
        InProcess.Assert(Engine.RunUntil(() => InProcess.Find(S + "/TopBar") != null, 20), "the lesson");
        Engine.RunFor(0.5);
        foreach (var b in new[] { "/TopBar/Buttons/KeyboardButton/Button", "/PlayModePanel/Toggle1", "/PlayModePanel/OKButton" })
        { HostInput.Click(InProcess.Find(S + b)); Engine.RunFor(0.3); }
        var keys = (RectTransform)InProcess.Find(S + "/VirtualKeyboard/Harpsichord").transform;
        InProcess.Find(S + "/VirtualKeyboard/NoticeBoard/Magnification").GetComponent<UnityEngine.UI.Slider>().value = 26;   // 26 keys: twice the screen
        var bar = InProcess.Find(S + "/VirtualKeyboard/NoticeBoard/Harpsichords");
        HostInput.Down(bar);
        HostInput.Drag(new Vector2(100, 0));
        // The keyboard moves opposite to the drag, by the same distance, to within 1.
        Assert.Equal(-100, keys.anchoredPosition.x, 1);
        HostInput.Drag(new Vector2(100, 0));
        // Drags add up: a second 100 px drag gives -200.
        Assert.Equal(-200, keys.anchoredPosition.x, 1);
        HostInput.Up(bar);
    }

    [Fact]
    public void Guzheng_free_score_renders_digits_listen_plays_and_study_asks_for_membership()
    {
        using var app = Open("Guzheng", "06", vip: false);                          // 沂蒙山小调: twinkle in D
        var layer = app.Tree(N + "/Layer");
        // The numbered score names its key as 1=D.
        Assert.Contains("mnChordNameNode \"1=D\"", layer);
        // The lazy matches only require the digits 1 1 5 5 6 in this order on the melody track.
        Assert.Matches(@"Track0[\s\S]*?noteNumNode-1 [\s\S]*?noteNumNode-1 [\s\S]*?noteNumNode-5 [\s\S]*?noteNumNode-5 [\s\S]*?noteNumNode-6 ", layer);

        var log = app.WaitFor("note on 71 vel 80 track 0", 20, "click " + N + "/TopBar/PlayButton");
        // With D = 62 as 1, degree 5 is 69 and degree 6 is 71.
        Assert.Equal(new[] { "62", "62", "69", "69", "71" }, Notes(log, 0));
        // Playback is paused before the mode panel opens.
        app.Run("click " + N + "/PauseButton", "wait 0.5");
        var dialog = app.Run("click " + N + "/TopBar/GameModeButton/Button", "wait 0.3",
            "click " + N + "/GameModePanel/button_study", "wait 0.5", "tree " + N + "/DialogPanel");
        Assert.Contains("VIP会员才能使用该功能", dialog);
    }

    [Fact]
    public void Guzheng_member_plays_into_the_microphone_and_ends_in_the_result_panel()
    {
        // APP_MIC_WAV points the app at the WAV built by TwinkleInD as the microphone input.
        using var app = Open("Guzheng", "06", vip: true, new Dictionary<string, string> { ["APP_MIC_WAV"] = TwinkleInD() });
        app.Run("click " + N + "/TopBar/GameModeButton/Button", "wait 0.3", "click " + N + "/GameModePanel/button_play", "wait 0.5");
        var log = app.WaitFor(@"stop at \d", 40, "click " + N + "/TopBar/PlayButton");
        // The log shows that the recording was fed to the pitch detector.
        Assert.Contains("microphone hears", log);
        var panel = app.Until(@"RankText ""排名:\d+""", 10, "tree " + N + "/ResultPanel");
        Assert.Matches(@"content_1\n\s+scoreText ""[1-9]", panel);                 // beats heard on time
        Assert.Matches(@"scoreText\n\s+Text ""[1-9]\d*""", panel);
    }

    [Fact]
    public void Numbered_notation_signs_each_note_of_a_chord_by_its_own_accidental()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("score-").FullName, "t.ralvebex");
        File.WriteAllText(file, "ralvebex-text 1\ntrack Melody\n| 61+64:4 63:4 r:2\n");   // C#4 under E4, D#4
        InProcess.BootToMain("Guzheng");
        // The layer is built on its own outside the scene, with a RectTransform so it has a size.
        var layer = new GameObject("Layer", typeof(RectTransform)).AddComponent<NumberedNotationLayer>();
        ((RectTransform)layer.transform).sizeDelta = new Vector2(1334, 600);                  // a phone's width in view
        layer.initData(file, "");
        Engine.RunFor(0.2);
        // Only accidental sprites are kept. C#4 and D#4 each bring a sharp and E4 brings none, so
        // there are exactly two.
        Assert.Equal(new[] { "sharp", "sharp" }, layer.GetComponentsInChildren<MyUI.UISkewImage>()
            .Select(i => i.sprite?.name).Where(n => n is "sharp" or "b" or "reset"));
        // Frames run after Destroy so that the object is actually removed.
        UnityEngine.Object.Destroy(layer.gameObject);
        Engine.RunFor(0.1);
    }

    /// <summary>The melody of guzheng_twinkle_d as sung into the microphone: 90 bpm after one lead-in measure.</summary>
    static string TwinkleInD()
    {
        // The audio is mono, 16-bit, at 16000 samples per second.
        const int rate = 16000;
        // notes sound 70 ms after their beats: the 120 ms delay the latency test reports, less the ~50 ms the device takes to hear one
        double beat = 60.0 / 90, t = 4 * beat + 0.07;
        // The buffer holds the lead-in and 18 beats: the melody takes 14 notes with two halves,
        // which is 16 beats, leaving two beats of silence.
        var samples = new short[(int)(rate * (t + 18 * beat))];
        foreach (var n in "62 62 69 69 71 71 69:2 67 67 66 66 64 64 62:2".Split(' '))
        {
            var parts = n.Split(':');
            // This is equal temperament with MIDI 69 = 440 Hz; 62 comes out near 293.7 Hz. A ":2"
            // note lasts two beats.
            double hz = 440 * Math.Pow(2, (int.Parse(parts[0]) - 69) / 12.0), len = (parts.Length > 1 ? 2 : 1) * beat;
            // Each tone fills 90% of its length and the rest stays silent, so repeated notes are
            // heard as separate attacks.
            for (int i = 0; i < (int)(len * 0.9 * rate); i++)
                samples[(int)(t * rate) + i] = (short)(12000 * Math.Sin(2 * Math.PI * hz * i / rate));
            t += len;
        }
        var path = Path.Combine(Directory.CreateTempSubdirectory("wav-").FullName, "twinkle-d.wav");
        using var w = new BinaryWriter(File.Create(path));
        // This is the RIFF header. 36 covers the fmt chunk and the header fields after the size,
        // plus two bytes per sample.
        w.Write("RIFF"u8); w.Write(36 + samples.Length * 2); w.Write("WAVEfmt "u8);
        // The fmt chunk gives 16 bytes, PCM (1), one channel, the rate, the byte rate (rate × 2),
        // a 2-byte block and 16 bits.
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write("data"u8); w.Write(samples.Length * 2);
        foreach (var s in samples) w.Write(s);
        return path;
    }

    [Fact]
    public void A_key_is_judged_by_its_offset_from_the_beat_and_a_beat_left_unplayed_is_a_miss()
    {
        // Within ±3 units (60 ms) a key is on time (5). Late by 4 gives 4, early by 4 gives 1, and
        // an unplayed beat gives 0.
        Assert.Equal(new[] { 5, 5, 4, 1, 0 }, new[] { (1, 3), (1, -3), (1, 4), (1, -4), (0, 0) }
            .Select(x => AudioProcess.AudioProcess.getNewStatus(x.Item1, x.Item2)));   // 20 ms units
        // In this case the result is the two distinct pitches in ascending order.
        Assert.Equal(new[] { MyDll.PitchUtil.getFreNew(62), MyDll.PitchUtil.getFreNew(69) },
            OpaqueAudioSFFT.AudioSFFT.convertPitchArrToFreArr(new[] { 69, 62, 69, 69 }));   // one note on three strings: heard once
        Assert.Equal(new[] { MyDll.PitchUtil.getFreNew(50) },
            OpaqueAudioSFFT.AudioSFFT.convertSoundArrToFreArr(new byte[] { 50, 45, 40 }, new[] { 1, 0, 2, 5, 3, 10 }));
        InProcess.BootToMain();
        var layer = new GameObject("Layer", typeof(RectTransform)).AddComponent<MusicalNotationLayer>();
        layer.initData(Path.Combine(AppContext.BaseDirectory, "scores", "piano_twinkle.ralvebex"));
        layer.setPlayMode(PlayMode.VirtualKeyboard);
        layer.setGameMode(GameMode.Play);
        layer.setHandMode(0);
        // The layer only takes on the mode changes after Reset.
        layer.Reset();                                                 // as the scene does after each change
        GameScore score = null;
        var lit = new List<int[]>();
        layer.onGameScoreUpdate = g => score = g;
        layer.onGameKeyNeedDown = (hand, pitches) => lit.Add(pitches);
        layer.Play();
        // A frame runs after the MIDI clock passes t so the layer can judge what happened by then.
        void At(float t) { InProcess.Assert(Engine.RunUntil(() => MidiPlayer.curTime() >= t, 10), "t=" + t); Engine.Frame(); }
        At(2.4f - 0.25f); layer.onKeyDown(60);                        // beat 60 at 2.4 s: early
        At(3.0f); layer.onKeyDown(61); layer.onKeyDown(60);            // a wrong key counts for nothing; 60 at 3.0 s: on time
        At(3.6f + 0.25f); layer.onKeyDown(67);                         // 67 at 3.6 s: late
        At(4.2f + 0.6f);                                               // 67 at 4.2 s: not played
        layer.Pause();
        Assert.Equal(new[] { 60 }, lit[0]);
        // Four beats were judged: early, on time, late and missed.
        Assert.Equal(4, score.involveCount);
        // Counts by status index 0 to 5: one miss, one early, one late and one on time.
        Assert.Equal(new[] { 1, 1, 0, 0, 1, 1 }, score.statusExclusiveCountArr.Take(6));
        // early 60 + on time 100 + late 80; the miss adds 0.
        Assert.Equal(60 + 100 + 80, score.curTotalScore);
        UnityEngine.Object.Destroy(layer.gameObject);
        Engine.RunFor(0.1);
    }

    [Fact]
    public void The_scorer_adds_status_scores_and_streak_bonuses_counts_each_status_and_grades()
    {
        // The scorer's state is static, so it is cleared before and after use.
        GameScoreClass.free();
        GameScore last = null;
        GameScoreClass.OnGameScoreUpdate = g => last = g;
        // Score values are indexed by status: early 60, late 80, on time 100, and 0 for the rest.
        GameScoreClass.init(new float[] { 0, 60, 0, 0, 80, 100 });
        GameScoreClass.addRule(new[] { new float[] { 4, 3, 50 } }, 1);   // every 3 in a row at late or better: +50
        // Statuses 5 and 4 give 100 and 80. The third status in a row at 4 or above gives 100 + 50
        // = 150. Then 0 breaks the streak, 1 gives 60 without streaking, and 5 starts a new streak
        // at 100. The total is 490.
        Assert.Equal(new float[] { 100, 80, 150, 0, 60, 100 }, new float[] { 5, 4, 5, 0, 1, 5 }.Select(GameScoreClass.update));
        Assert.Equal(490, last.curTotalScore);
        // Status 5 was given three times, and statuses 0, 1 and 4 once each.
        Assert.Equal(new[] { 1, 1, 0, 0, 1, 3 }, last.statusExclusiveCountArr.Take(6));
        // After resetData the total starts again from 0, so one on-time key totals 100.
        GameScoreClass.resetData();
        Assert.Equal(100, GameScoreClass.update(5));
        Assert.Equal(100, last.curTotalScore);
        GameScoreClass.OnGameScoreUpdate = null;
        GameScoreClass.free();

        int level = -1;
        // At 0.95 the second value decides between A+ (0.6) and A (0.5).
        Assert.Equal(new[] { "A+", "A", "B", "D", "F" }, new[] { (0.95f, 0.6f), (0.95f, 0.5f), (0.85f, 0.1f), (0.65f, 1f), (0.3f, 1f) }
            .Select(x => GameScoreClass.CalGameLevel(x.Item1, x.Item2, ref level)));
    }

    [Fact]
    public void Slicing_keeps_the_lead_in_and_the_chosen_measures_moved_to_follow_it()
    {
        // The renderer is set up before parsing and freed at the end.
        ZenriRen.ZenriRen.newRalvebexRender();
        var info = new RenderInfor { spaceHeight = 16, baseNoteWidth = 48 };
        var file = Path.Combine(AppContext.BaseDirectory, "scores", "piano_twinkle.ralvebex");
        // Passing 1 here gives the parsed score a lead-in measure at index 0; the 0 passed further
        // down does not.
        var ms = ZenriRen.ZenriRen.parse(file, 1, -1, 0, info, 0);
        var sliced = ZenriRen.ZenriRen.sliceMusicScoreRender(ms, 1, 2, 3);      // measures 2-3 of 4
        var track = sliced.trackRenderArr[0];
        // The slice keeps the lead-in and the two chosen measures.
        Assert.Equal(3, track.measureRenderArr.Length);
        // The first beat of measure index 1 is found at that measure's beat offset.
        var first = track.beatRenderArr[track.measureRenderArr[1].beatOffsetLength];
        // Measure 2 of the melody starts on 69, after 60 60 67 67 in measure 1.
        Assert.Equal(new[] { 69 }, NotationLayer.beatPitches(track, first));
        // One lead-in measure at 100 bpm lasts 2.4 s.
        Assert.Equal(2.4f, first.beatOffsetTime, 2);                               // right after the lead-in
        var head = track.measureRenderArr[0];
        // The chosen measures are moved left to start where the lead-in ends.
        Assert.Equal(head.measureOffsetWidth + head.measureWidth, track.measureRenderArr[1].measureOffsetWidth, 1);
        // 4.8 s is where the chosen part began: lead-in 2.4 s plus measure 1's 2.4 s.
        Assert.Equal(4.8f, ZenriRen.ZenriRen.slicedOffsetTime, 2);
        // Three measures of 2.4 s make 7.2 s.
        Assert.Equal(7.2f, sliced.totalTime, 2);
        var bare = ZenriRen.ZenriRen.sliceMusicScoreRender(ZenriRen.ZenriRen.parse(file, 0, -1, 0, info, 0), 0, 2, 3).trackRenderArr[0];
        // Measure 2 holds 69 69 67 (three beats) and measure 3 holds 65 65 64 64 (four beats).
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 1 }, bare.beatRenderArr.Select(b => b.measureRenderIndex));   // no lead-in: from measure 0
        ZenriRen.ZenriRen.ralvebex_free();
    }
}
