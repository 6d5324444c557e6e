// Issue: rhythm-ball game — level list, road from the score, graded taps, fails and revive, restart, ranking upload.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the rhythm-ball game in two ways. The first test goes through a host process and its text
/// commands. The rest run in-process through OpenLevel1 and read the scene's private fields by
/// reflection.
/// </summary>
public class RhythmBallTests
{
    /// <summary>
    /// Path prefix of the game's UI objects; every find, click and tree command below adds a child
    /// path to it.
    /// </summary>
    const string Canvas = "DancingBallScene/Canvas/";

    [Fact]
    public void Signed_in_a_level_from_the_list_plays_fails_on_a_wrong_tap_and_uploads_its_score_for_a_rank()
    {
        // The host must be signed in before the level list is requested; SignIn waits for the main
        // scene and enters the SMS code that Backend reads from the server log.
        using var app = new HostProcess("Piano");
        app.SignIn();
        app.Run("call AIGameEntrance.enterRhythmBall");
        // Until repeats the tree command for up to 15 s until the lock label appears, which shows
        // the list reply has been applied. For the new user, level one then shows a best score of
        // 0 and level two shows a lock mask.
        var list = app.Until("未解锁", 15, "tree " + Canvas + "SelectLevelPanel");
        Assert.Matches("title \"第一关 小星星\"\\n\\s+score \"最高分:0\"", list);
        Assert.Matches("title \"第二关 欢乐颂\"\\n\\s+lockmask\\n\\s+Text \"未解锁\"", list);

        app.Run("click " + Canvas + "SelectLevelPanel/List/Viewport/Content/00", "wait 2");
        // The first tap starts the ball and the next two land 0.56 s and 0.25 s later; the test
        // expects this timing to leave a tap wrong, so the over panel with its revive offer must
        // follow.
        app.Run("click " + Canvas + "GameClick", "wait 0.56", "click " + Canvas + "GameClick", "wait 0.25", "click " + Canvas + "GameClick");
        var over = app.Until("立即复活", 10, "tree " + Canvas + "OverPanel");
        // The score is read from the over panel text so the share panel can be checked against the
        // same number.
        var score = System.Text.RegularExpressions.Regex.Match(over, "当前分数: (\\d+)").Groups[1].Value;
        Assert.Contains("复活(1)", over);                          // one revive for a non-member

        var share = app.Until("排名", 10, "tree " + Canvas + "sharePanelParent");   // after the revive's 5 s
        // The share panel is checked only after the score was posted to the ranking endpoint. The
        // rank must be a positive integer with no leading zero, and the best score equals this
        // run's score because the user is new.
        Assert.Contains(Backend.Lines, l => l.Contains("POST ranking/set_info"));
        Assert.Matches("Title \"得分\"\\n\\s+Text \"" + score + "\"", share);
        Assert.Matches("Title \"排名\"\\n\\s+Text \"[1-9]\\d*\"", share);
        Assert.Contains("我的最高分: " + score, share);
    }

    /// <summary>
    /// Boots in-process, enters the game through its public entrance, and clicks the first list
    /// item once it exists. It waits until the list panel hides, then runs 0.2 s more so the level
    /// has started before the caller reads the scene.
    /// </summary>
    static DancingBallScene OpenLevel1()
    {
        Games.Enter(AIGameEntrance.enterRhythmBall, "DancingBall");
        InProcess.Assert(Engine.RunUntil(() => InProcess.Find(Canvas + "SelectLevelPanel/List/Viewport/Content/00") != null, 10), "levels");
        HostInput.Click(InProcess.Find(Canvas + "SelectLevelPanel/List/Viewport/Content/00"));
        var scene = DancingBallScene.instance;
        InProcess.Assert(Engine.RunUntil(() => !scene.selectLevelPanel.activeSelf, 10), "level 1");
        Engine.RunFor(0.2);
        return scene;
    }

    [Fact]
    public void The_road_turns_only_where_a_note_starts_zigzags_keeps_no_turn_after_a_jump_and_no_step_on_water_and_a_slow_song_keeps_its_speed()
    {
        var scene = OpenLevel1();
        var score = Path.Combine(Backend.RepoRoot, "stubs", "server", "scores", "guzheng_evening.ralvebex");
        var roads = new List<int[]>();
        foreach (int env in new[] { 0, 0, 3 })
        {
            // The environment is set before Init so the road is built for it.
            scene.InitEnvironmentType(env);
            scene.Init(score);
            var codes = scene.ruleBaseArr.ToArray();
            roads.Add(codes);
            var render = Games.Field<ZenriRen.MusicScoreRender>(scene, "musicScoreRender");
            int i = 0;                                               // half the duration value in bricks; only a note's first may turn
            // Walks every measure of the played track in order, so i indexes ruleBaseArr brick by
            // brick. For example, a duration value of 8 covers bricks i to i+3, and only brick i
            // may be non-zero.
            foreach (var m in render.trackRenderArr[scene.trackNum].measureRenderArr)
                foreach (var v in m.gameValueArr1)
                    for (int k = 0; k < v / 2; k++, i++) if (k > 0) Assert.Equal(0, codes[i]);
            // Together these assert that no brick is left over or missing, that the first brick is
            // plain and that code 5 never appears.
            Assert.Equal(i, codes.Length);
            Assert.Equal(0, codes[0]);
            Assert.DoesNotContain(5, codes);

            // Rebuilds each brick from the codes: 1 turns by Cross(dir, up), 2 by its negation, 4
            // also lifts by one unit, and other codes keep the heading. From forward (0,0,1), code
            // 1 gives (-1,0,0).
            int lastTurn = -1;
            Vector3 dir = Vector3.forward, pos = Vector3.zero;
            for (i = 0; i < codes.Length; i++)
            {
                int c = codes[i];
                if (c == 1 || c == 2)
                {
                    // codes[0] is asserted to be 0, so a turn never sits at i = 0 and i - 1 stays
                    // in range.
                    Assert.False(codes[i - 1] == 3 || codes[i - 1] == 4);    // no turn right after a gap or step
                    // Two turns at most four bricks apart, with only plain bricks between them,
                    // must differ. For example, 1,0,0,2 passes and 1,0,0,1 fails; a gap or step
                    // between them lifts the rule.
                    if (lastTurn >= 0 && i - lastTurn <= 4 && codes.Skip(lastTurn + 1).Take(i - lastTurn - 1).All(x => x == 0))
                        Assert.NotEqual(codes[lastTurn], c);                  // turns close together alternate sides
                    lastTurn = i;
                }
                dir = c == 1 ? Vector3.Cross(dir, Vector3.up) : c == 2 ? -Vector3.Cross(dir, Vector3.up) : dir;
                // pos is advanced before the check, so brick 0 with code 0 sits at (0,0,1).
                pos += dir + (c == 4 ? Vector3.up : Vector3.zero);
                var brick = scene.allBrick[i];
                Assert.Equal((pos, dir, c), (brick.pos, brick.dir, brick.roadType));
                Assert.Equal(c != 0 || i == 0, brick.localIndex == 0);    // each turn, gap or step starts a segment
            }
        }
        Assert.Equal(roads[0], roads[1]);                               // the same score gives the same road
        // Environment 0 lays steps (code 4) on this score while environment 3 lays none, yet the
        // brick count is the same, because it follows from the note durations alone.
        Assert.Contains(4, roads[0]);
        Assert.DoesNotContain(4, roads[2]);
        Assert.Equal(roads[0].Length, roads[2].Length);

        // A temporary copy of another score with its tempo doubled gives a fast song for the
        // time-scale check.
        var fast = Path.Combine(Directory.CreateTempSubdirectory("score-").FullName, "fast.ralvebex");   // 6.7 bricks a second
        File.WriteAllText(fast, File.ReadAllText(Path.Combine(Path.GetDirectoryName(score), "piano_twinkle.ralvebex")).Replace("tempo 100", "tempo 200"));
        scene.Init(fast);
        Assert.Equal(0.48f, Games.Field<float>(scene, "timeScaleN"), 2);      // (4 / 6.67) x 0.8
        scene.Init(score);                                              // 2.2 bricks a second: no slowing down
        Assert.Equal(1f, Games.Field<float>(scene, "timeScaleN"));
    }

    [Fact]
    public void A_later_list_reply_with_an_error_keeps_the_levels_it_had_a_locked_one_locked_and_an_open_one_playable()
    {
        var scene = OpenLevel1();
        // Counts the list requests so far, to tell when the back button has sent a new one.
        int asked = Backend.Lines.Count(l => l.StartsWith("POST ranking/get_info"));
        scene.gameId = "no-such-game";                                  // the server answers error 1004
        HostInput.Click(scene.backBtnTrans.gameObject);                 // back to the list, which asks again
        // Waits for the new ranking request in the server log, then half a second more for its
        // error reply to reach the list.
        InProcess.Assert(Engine.RunUntil(() => Backend.Lines.Count(l => l.StartsWith("POST ranking/get_info")) > asked, 10), "the list request");
        Engine.RunFor(0.5);
        HostInput.Click(InProcess.Find(Canvas + "SelectLevelPanel/List/Viewport/Content/01"));   // 第二关: locked
        Engine.RunFor(0.5);
        // The locked level does not open: the list stays up, and the game id and name still belong
        // to level one.
        Assert.True(scene.selectLevelPanel.activeSelf);
        Assert.Equal(("no-such-game", "第一关 小星星"), (scene.gameId, scene.gameName));
        HostInput.Click(InProcess.Find(Canvas + "SelectLevelPanel/List/Viewport/Content/00"));   // 第一关 starts again
        InProcess.Assert(Engine.RunUntil(() => !scene.selectLevelPanel.activeSelf, 10), "level 1 again");
    }

    [Fact]
    public void Taps_grade_by_distance_from_the_brick_centre_and_score_10_6_or_4_and_a_swerve_off_the_road_fails()
    {
        var scene = OpenLevel1();
        // b indexes the same bricks the ball rolls over, and pertime is the seconds per brick.
        var codes = scene.ruleBaseArr;
        float per = Games.Field<float>(scene, "pertime");
        var click = InProcess.Find(Canvas + "GameClick");
        Time.timeScale = 0.33f;                                         // slow motion: frames are short next to the windows
        // try/finally restores the normal time scale even when an assertion fails, so later tests
        // in this process are not slowed.
        try
        {
            HostInput.Click(click);
            Engine.RunFor(0.1);
            // The first tap starts the roll; moveType 1 is the rolling state that the revive test
            // also waits for.
            Assert.Equal(1, scene.moveType);
            // Waits until the game clock reaches t, with 5 ms slack for frame steps, then taps and
            // runs one frame so the tap is graded before the next wait.
            void TapAt(float t)
            {
                InProcess.Assert(Engine.RunUntil(() => Games.Field<float>(scene, "currentTime") >= t - 0.005f, 20), "game time " + t);
                HostInput.Click(click);
                Engine.FrameAndWait();
            }
            // the tap for a turn is due when the ball is at the centre of the brick before it: (index) x pertime
            int straight = -1, taps = 0;
            // Taps each non-plain brick in turn with offsets of 0, 0.08 and 0.12 s, then 0 for
            // every later tap. The loop stops at the first plain brick with plain neighbours after
            // three taps. For example, with pertime 0.3 and the first turn on brick 5, the first
            // tap is at 1.5 s.
            for (int b = 1; straight < 0; b++)
            {
                if (codes[b] != 0)
                {
                    TapAt(b * per + new[] { 0f, 0.08f, 0.12f, 0f }[Math.Min(taps, 3)]);   // perfect, good (0.27), miss (0.4), perfect...
                    taps++;
                }
                else if (taps >= 3 && codes[b - 1] == 0 && codes[b + 1] == 0) straight = b;
            }
            TapAt((straight + 1) * per);                                // on a straight brick: a swerve, graded poor
            InProcess.Assert(Engine.RunUntil(() => scene.overPanel.activeSelf, 20), "the ball to fall");
            // The good tap scores 6, the missed one 4 and every other tap 10. So with five taps
            // the text reads 10 x 3 + 6 + 4 = 40, and the swerve adds nothing.
            Assert.Equal("当前分数: " + (10 * (taps - 2) + 6 + 4), InProcess.Find(Canvas + "OverPanel/Score").GetComponent<Text>().text);
        }
        finally { Time.timeScale = 1; }
    }

    [Fact]
    public void An_untapped_turn_fails_a_revive_resumes_from_that_brick_and_with_none_left_the_result_shows_at_once()
    {
        var scene = OpenLevel1();
        // Only the starting tap is given, so the ball rolls off at the first turn.
        HostInput.Click(InProcess.Find(Canvas + "GameClick"));
        InProcess.Assert(Engine.RunUntil(() => scene.overPanel.activeSelf, 10), "a fall at the first turn");
        Assert.Equal("立即复活？", InProcess.Find(Canvas + "OverPanel/Title").GetComponent<Text>().text);
        // The brick the ball fell from is noted for the resumption check.
        int fellAt = scene.currentBrick.index;

        HostInput.Click(InProcess.Find(Canvas + "OverPanel/ReviveBtn"));
        // After the revive click the countdown shows 3, and the ball stays on the brick it fell
        // from.
        Engine.RunFor(0.2);
        Assert.Equal("3", InProcess.Find(Canvas + "CountTimePanel/Text").GetComponent<Text>().text);
        Assert.Equal(fellAt, scene.currentBrick.index);
        Assert.Equal(fellAt + 1, Games.Field<DancingBallScene.Brick>(scene, "nextBrick").index);   // a tap acts on the brick after it
        // With no tap given, moveType turns to 1 when the countdown ends and to 2 when the ball
        // falls again.
        InProcess.Assert(Engine.RunUntil(() => scene.moveType == 1, 6), "the countdown");
        InProcess.Assert(Engine.RunUntil(() => scene.moveType == 2, 10), "the second fall");
        Engine.RunFor(0.3);
        Assert.False(scene.overPanel.activeSelf);                       // no revive offered: straight to the result
        InProcess.Assert(Engine.RunUntil(() => InProcess.Find(Canvas + "sharePanelParent/GameSharePanel") != null, 10), "result");

        HostInput.Click(InProcess.Find(Canvas + "sharePanelParent/GameSharePanel/Panel/Bottom/Again"));   // a new run at the base speed
        // Again resets the run to moveType 0, waiting for the first tap. Once the ball reaches
        // brick 1, the current speed scale must equal the level's base scale.
        InProcess.Assert(Engine.RunUntil(() => scene.moveType == 0, 5), "the restart");
        HostInput.Click(InProcess.Find(Canvas + "GameClick"));
        InProcess.Assert(Engine.RunUntil(() => scene.currentBrick != null && scene.currentBrick.index >= 1, 5), "the second brick");
        Assert.Equal(Games.Field<float>(scene, "timeScaleN"), Games.Field<float>(scene, "currentTimeScaleN"));
    }
}
