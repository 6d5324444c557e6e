// Issue: open a score — download, latency test, scene by instrument; the score engine stand-in as ZenriRen reads it.
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZenriRen;

public class OpenScoreTests
{
    /// <summary>
    /// List children are named by two-digit index, such as 05.
    /// </summary>
    const string List = "Canvas/MainPanel/Pages/Page0/ScrollView/Viewport/Content";

    [Fact]
    public void Piano_first_tap_tests_the_latency_then_opens_the_lesson_a_second_tap_goes_straight_there()
    {
        using var app = new HostProcess("Piano");
        app.WaitFor(@"\n\s+05\b", 20, "wait 1", "tree " + List);
        // Without sign-in a score tap opens the sign-in panel.
        Assert.Contains("PhoneField", app.Run("click " + List + "/05", "wait 0.5", "tree Canvas/SigninPanel"));   // the login gate
        app.SignInOnPanel("13800000001");

        // The first tap after sign-in opens the latency panel. Its button runs the test, sets a
        // delay of 0.12, downloads the score by id and opens the notation scene.
        var panel = app.Run("click " + List + "/05", "wait 0.5", "tree Canvas/AudioDelayTestPanel");
        Assert.Contains("声音校准", panel);
        var first = app.WaitFor(@"\[MusicalNotationScene\]", 15, "click Canvas/AudioDelayTestPanel/Button", "wait 3", "tree");
        Assert.Matches(@"\[device\] latency test: .*heard it back", first);
        Assert.Contains("audioProcess_setAudioDelay = 0.12", first);
        Assert.Matches(@"download ok .*/ralvebex/5c2a00000000000000000006\.ralvebex", first);
        Assert.Contains(Backend.Lines, l => l.StartsWith("GET files/ralvebex/5c2a00000000000000000006.ralvebex"));

        app.WaitFor(@"\[MainUIScene\]", 10, "click Canvas/MusicalNotationScene/TopBar/BackButton", "wait 0.5", "tree");
        // A second tap shows no latency test but still reports a download.
        var second = app.WaitFor(@"\[MusicalNotationScene\]", 10, "click " + List + "/05", "wait 1", "tree");
        Assert.DoesNotContain("latency test", second);
        Assert.Contains("download ok", second);

        app.WaitFor(@"\[MainUIScene\]", 10, "click Canvas/MusicalNotationScene/TopBar/BackButton", "wait 0.5", "tree");
        // Entry 03 has no file on the server. It gives the failure toast and opens no scene.
        var missing = app.WaitFor("曲谱下载失败", 10, "click " + List + "/03", "wait 1", "tree Canvas/ToastPanel");
        Assert.Contains("曲谱下载失败！", missing);
        Assert.DoesNotContain("Open Scene", missing);
    }

    [Fact]
    public void Guzheng_opens_numbered_notation_with_the_score_params_and_drum_opens_nothing()
    {
        var path = Path.Combine(AppContext.BaseDirectory, "scores", "guzheng_jasmine.ralvebex");
        var node = JSONNode.Parse("{\"_id\":\"5c2a00000000000000000024\",\"name\":\"茉莉花\",\"is_vip\":1}");
        InProcess.BootToMain("Guzheng");
        // With Guzheng the numbered scene opens, and AISceneManager holds the path, id, name and
        // VIP flag, the flag as the string "1".
        AIGameEntrance.enterNotation(path, node);
        InProcess.Assert(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "NumberedNotationScene", 10), "NumberedNotationScene");
        var manager = UnitySingleton<AISceneManager>.Instance;
        Assert.Equal(path, manager.GetParams("ralvebexPath"));
        Assert.Equal("5c2a00000000000000000024", manager.GetParams("score_id"));
        Assert.Equal("茉莉花", manager.GetParams("score_name"));
        Assert.Equal("1", manager.GetParams("isVipScore"));

        // With Drum nothing opens. The main scene stays active with every root on, and neither
        // notation scene is loaded.
        InProcess.BootToMain("Drum");
        AIGameEntrance.enterNotation(path, node);
        Engine.RunFor(0.5);
        Assert.Equal("MainUIScene", SceneManager.GetActiveScene().name);
        Assert.All(SceneManager.GetSceneByName("MainUIScene").GetRootGameObjects(), go => Assert.True(go.activeSelf));
        Assert.False(SceneManager.GetSceneByName("MusicalNotationScene").isLoaded);
        Assert.False(SceneManager.GetSceneByName("NumberedNotationScene").isLoaded);
    }

    [Fact]
    public void Download_reuses_a_file_already_there_and_reports_a_missing_file_as_failure_without_keeping_it()
    {
        InProcess.BootToMain();
        // A file already under persistentDataPath/ralvebex named by the id is reused. The callback
        // reports ok with its path, the content is unchanged, and no request is logged.
        var dir = Path.Combine(Application.persistentDataPath, "ralvebex");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "5c2a00000000000000000007.ralvebex"), "kept");
        var got = new List<(bool ok, int code, string path)>();
        FileUtil.DownloadCallback cb = (r, ok, code, p) => got.Add((ok, code, p));
        int before = Backend.Lines.Length;

        FileUtil.downloadRalvebex(Backend.Url + "files/ralvebex/5c2a00000000000000000007.ralvebex", cb);
        Engine.RunFor(0.5);
        Assert.True(got[0].ok);
        Assert.Equal("kept", File.ReadAllText(got[0].path));
        Assert.DoesNotContain(Backend.Lines.Skip(before), l => l.Contains("5c2a00000000000000000007"));

        var missing = Backend.Url + "files/ralvebex/5c2a00000000000000000004.ralvebex";
        // A missing file gives false, 404 and a null path both times. Two GETs are logged, so
        // nothing was kept for reuse.
        FileUtil.downloadRalvebex(missing, cb);
        InProcess.Assert(Engine.RunUntil(() => got.Count == 2, 10), "the failure");
        FileUtil.downloadRalvebex(missing, cb);
        InProcess.Assert(Engine.RunUntil(() => got.Count == 3, 10), "the second failure");
        Assert.Equal((false, 404, (string)null), got[1]);
        Assert.Equal((false, 404, (string)null), got[2]);    // nothing kept that a later tap would reuse
        Assert.Equal(2, Backend.Lines.Skip(before).Count(l => l.StartsWith("GET files/ralvebex/5c2a00000000000000000004")));
    }

    [Fact]
    public void Parse_reads_the_score_text_into_measures_beats_positions_digits_times_and_ties()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("score-").FullName, "t.ralvebex");
        // Format: a header with version, tempo, time and key; a track line; measures starting with
        // "|"; and pitch:value items where + joins a chord, r is a rest, ~ a tie and a trailing
        // dot lengthens the value. Key and tempo lines apply from the next measure, and # starts a
        // comment.
        File.WriteAllText(file, string.Join("\n",
            "ralvebex-text 1", "tempo 120", "time 3/4", "key 2",
            "track Right",
            "| 62+66+69:4 r:4 69:8 73~:8",
            "key -3 minor", "tempo 60   # from the next measure on",
            "| 73:2 70:4",
            "track Left", "clef F",
            "| 50:2."));
        ZenriRen.ZenriRen.newRalvebexRender();
        var ms = ZenriRen.ZenriRen.parse(file, 1, -1, 0, new RenderInfor { spaceHeight = 10, baseNoteWidth = 40 }, 0);

        Assert.Equal(2, ms.trackNum);
        Assert.Equal("1=D", ZenriRen.ZenriRen.GetKeyName(ms.key));
        var right = ms.trackRenderArr[0];
        var left = ms.trackRenderArr[1];
        // A lead-in measure of three empty beats (3/4) comes first, so 3 + 4 + 2 beats.
        Assert.Equal(3, right.measureRenderLength);                       // one lead-in measure + two
        Assert.Equal(3 + 4 + 2, right.beatRenderLength);
        Assert.All(right.beatRenderArr.Take(3), b => Assert.Equal(1, b.isEmpty));
        Assert.Equal("1=Cm", ZenriRen.ZenriRen.GetKeyName(right.measureRenderArr[2].key));
        Assert.Equal(60, right.measureRenderArr[2].tempo);

        // The chord D4 F#4 A4 in 1=D: soundArr pairs 0 with each pitch, the G clef positions are
        // -1, 1 and 3, the digits are 1 3 5, and against C they are 2 4 6 with F# marked sharp.
        var chord = right.beatRenderArr[3];
        Assert.Equal(new[] { 62, 66, 69 }, chord.pitchArr);
        Assert.Equal(new[] { 0, 62, 0, 66, 0, 69 }, chord.soundArr);
        Assert.Equal(new sbyte[] { -1, 1, 3 }, chord.noteRenderArr.Select(n => n.positionIndex));   // G clef
        Assert.Equal(new byte[] { 1, 3, 5 }, chord.noteRenderArr.Select(n => n.numbered));         // 1=D
        Assert.Equal(new byte[] { 2, 4, 6 }, chord.noteRenderArr.Select(n => n.numbered1));        // against C
        Assert.Equal(1, chord.noteRenderArr[1].isAsc1);
        var rest = right.beatRenderArr[4];
        Assert.Equal((1, 0, 0), ((int)rest.isEmpty, (int)rest.numbered, rest.length));

        // MIDI 73 reads as digit 7 in D major. After key -3 minor it is digit 2 with a flat, tied
        // to the previous beat. The beat after it is not tied.
        var before = right.beatRenderArr[6].noteRenderArr[0];               // C#5 in D major
        var tied = right.beatRenderArr[7];                                  // Db5 in C minor
        Assert.Equal((5, 7, 0), Read(before));
        Assert.Equal((6, 2, 1), Read(tied.noteRenderArr[0]));
        Assert.Equal((1, 1, 1), ((int)tied.noteRenderArr[0].isDesc, (int)tied.noteRenderArr[0].isTied, (int)tied._isTie));
        Assert.Equal(0, right.beatRenderArr[8].noteRenderArr[0].isTied);
        Assert.True(UtilTools.isTieBeatRender(tied, right.beatRenderArr[6]));
        // Fretted notes tie only if each string keeps its fret, so string 1 moving from 5 to 7
        // breaks the tie.
        var held = new BeatRender { length = 2, noteRenderArr = new[] { Fret(1, 5), Fret(2, 3) } };
        Assert.False(UtilTools.isTieBeatRender(new BeatRender { noteRenderArr = new[] { Fret(1, 7), Fret(2, 3) } }, held));   // string 1 moved on

        var m1 = right.measureRenderArr[1];
        // gameValueArr1 counts sixteenths: quarter, quarter rest and two eighths give 4, 4, 2, 2,
        // and a half and a quarter give 8, 4. gameValueArr2 flags the tied note. groupArr beams
        // the eighths into one group of 2.
        Assert.Equal(new[] { 4, 4, 2, 2 }, m1.gameValueArr1);
        Assert.Equal(new[] { 0, 0, 0, 0 }, m1.gameValueArr2);
        Assert.Equal(new[] { 8, 4 }, right.measureRenderArr[2].gameValueArr1);
        Assert.Equal(new[] { 1, 0 }, right.measureRenderArr[2].gameValueArr2);
        Assert.Equal(new[] { 1, 1, 2 }, m1.parseInfor.groupArr.Take(m1.parseInfor.groupLength));   // the two 8ths beamed

        // The lead-in and the first 3/4 measure at 120 take 1.5 s each, and the half at 60 takes 2
        // s. The last beat starts at 5 s and lasts 1 s, for a total of 6.
        Assert.Equal(1.5f + 1.5f + 2f, right.beatRenderArr[8].beatOffsetTime, 3);   // lead-in, 3/4 at 120, a half at 60
        Assert.Equal(1f, right.beatRenderArr[8].beatTime, 3);
        Assert.Equal(6f, ms.totalTime, 3);
        // Width scales with value, a half being twice a quarter, and measures lie end to end.
        Assert.Equal(2 * chord.beatWidth, tied.beatWidth, 3);
        Assert.Equal(right.measureWidthOffsetArr[1] + right.measureWidthArr[1], right.measureWidthOffsetArr[2], 3);

        Assert.Equal(3, left.measureRenderLength);
        // On the F clef, D3 (50) is at position 4 with digit 1 and octave -1, and the dotted half
        // counts 12.
        var d3 = left.beatRenderArr[3].noteRenderArr[0];                     // D3: middle line of the F clef
        Assert.Equal((4, 1, -1), Read(d3));
        Assert.Equal(new[] { 12 }, left.measureRenderArr[1].gameValueArr1);
        // The left track has no second measure, so it is filled with three empty rests. part is 0
        // for the first track and 1 for the second.
        Assert.Equal(3, left.measureRenderArr[2].length);                    // the missing measure: three rests
        Assert.Equal(1, left.measureRenderArr[2].isEmpty);
        Assert.Equal((0, 1), ((int)right.part, (int)left.part));
    }

    /// <summary>
    /// Read packs position, digit and octave for tuple comparison.
    /// </summary>
    static (int position, int digit, int octave) Read(NoteRender n) => (n.positionIndex, n.numbered, n.octave);
    /// <summary>
    /// Fret builds a tied note with the given string index and fret.
    /// </summary>
    static NoteRender Fret(byte str, byte fret) => new NoteRender { index = str, fret = fret, isTied = 1 };
}
