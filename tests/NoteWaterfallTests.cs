// Issue: note-waterfall game — falling rows, taps in order sound and score, misses end the run, revive resumes it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class NoteWaterfallTests
{
    /// <summary>
    /// Appending an index to Rows gives one row, numbered from 0 in play order.
    /// </summary>
    const string Rows = "Canvas/WhiteBlocksScene/BlockArea/BlockParent/WhiteBlockBeatItem";

    [Fact]
    public void Blocks_tapped_in_order_sound_their_notes_and_score_and_a_tap_on_a_white_cell_ends_the_run()
    {
        using var app = new HostProcess("Piano");
        app.Until(@"\[MainUIScene\]", 20, "tree");
        app.Run("call AIGameEntrance.enterNoteWaterfall");
        // The countdown showing "1", plus 1.1 s more, means the run has started before the taps.
        app.Until("ShowTime \"1\"", 10, "tree Canvas/WhiteBlocksScene/ShowTime");       // the countdown's last second
        // Rows 0 and 1 tapped in order each sound MIDI note 60 and score 3, giving 6.
        var log = app.Run("wait 1.1", "down " + Rows + "0/WhiteBlockNoteItem", "down " + Rows + "1/WhiteBlockNoteItem", "wait 0.1", "tree Canvas/WhiteBlocksScene/Score");
        Assert.Equal(2, log.Split("[midi] note on 60").Length - 1);     // 小星星 starts C C
        Assert.Contains("Score \"6\"", log);
        // A white check cell ends the run. The over panel shows the score so far and a revive
        // button.
        var over = app.Run("down " + Rows + "2/CheckNotes/CheckNoteItem", "wait 0.6", "tree Canvas/WhiteBlocksScene/OverPanel");
        Assert.Contains("score \"6 分\"", over);
        Assert.Contains("revive", over);
    }

    /// <summary>
    /// Start enters the game in process and waits until isRun, set once the countdown ends.
    /// </summary>
    static WhiteBlockGameManager Start()
    {
        Games.Enter(AIGameEntrance.enterNoteWaterfall, "WhiteBlocksScene");
        var game = WhiteBlockGameManager.panelManager;
        InProcess.Assert(Engine.RunUntil(() => game.isRun, 5), "the countdown");
        return game;
    }

    /// <summary>
    /// Down presses the block cell of a row by default; CheckNotes/CheckNoteItem is the white cell.
    /// </summary>
    static bool Down(int row, string cell = "WhiteBlockNoteItem") => HostInput.Down(InProcess.Find(Rows + row + "/" + cell));

    [Fact]
    public void Only_the_lowest_untapped_block_counts_once_for_3_and_holding_a_long_block_to_its_end_adds_4()
    {
        var game = Start();
        var notes = new List<string>();
        Engine.LogMessage += (t, l) => { if (l.StartsWith("[midi] note on")) notes.Add(l); };
        float y0 = game.blockParent.anchoredPosition.y;
        // A tap on row 1 before row 0 scores and sounds nothing, while the rows keep falling.
        Down(1);                                                        // out of order: nothing
        Engine.RunFor(0.1);
        Assert.True(game.blockParent.anchoredPosition.y < y0);          // the rows fall
        Assert.Equal((0, 0), (game.scoreNum, notes.Count));
        // Each row is pressed twice and counts only once: six rows give 6 × 3 = 18 and six notes.
        for (int row = 0; row < 6; row++)                               // each tapped twice, as soon as it comes in
        {
            InProcess.Assert(Engine.RunUntil(() => InProcess.Find(Rows + row) != null, 2), "row " + row);
            Down(row); Engine.FrameAndWait(); Down(row);
        }
        Engine.RunFor(0.1);
        Assert.Equal(18, game.scoreNum);
        Assert.Equal(new[] { 60, 60, 67, 67, 69, 69 }, notes.Select(l => int.Parse(l.Split(' ')[3])));

        // Row 6 is in noteSliderIndexDic, the long blocks. The press adds 3 (21), and holding to
        // the end adds 4 (25).
        InProcess.Assert(Engine.RunUntil(() => InProcess.Find(Rows + "6") != null, 5), "the half note's row");
        Assert.True(game.noteSliderIndexDic.ContainsKey(InProcess.Find(Rows + "6")));   // a half note is a long block
        Down(6);
        Engine.RunFor(0.1);
        Assert.Equal(21, game.scoreNum);
        InProcess.Assert(Engine.RunUntil(() => game.scoreNum == 25, 3), "the hold to finish");
    }

    [Fact]
    public void A_white_cell_or_a_block_leaving_the_bottom_stops_the_run_a_revive_resumes_and_without_one_the_game_ends()
    {
        var game = Start();
        var over = game.overPanelTran.gameObject;
        // A white cell ends the run at 0 points.
        Down(0, "CheckNotes/CheckNoteItem");
        InProcess.Assert(Engine.RunUntil(() => over.activeSelf, 2), "the over panel");
        Assert.False(game.isRun);
        Assert.Equal("0 分", game.overPanelTran.Find("score").GetComponent<Text>().text);

        // Revive hides the over panel, restarts the countdown at 3 and sets the block parent's y
        // to 200 so the row to play is above the bottom again.
        HostInput.Click(game.overPanelTran.Find("revive").gameObject);
        Engine.RunFor(0.1);
        Assert.False(over.activeSelf);
        Assert.Equal("3", InProcess.Find("Canvas/WhiteBlocksScene/ShowTime").GetComponent<Text>().text);
        Assert.Equal(200f, game.blockParent.anchoredPosition.y, 1);     // the row to play is put back above the bottom
        InProcess.Assert(Engine.RunUntil(() => game.isRun, 4), "the 3-2-1 countdown");

        // With no taps, row 0 leaves the bottom and ends the run with curCollisionIndex still 0.
        // Revive is offered until the chance runs out and isShowTime is set.
        InProcess.Assert(Engine.RunUntil(() => over.activeSelf, 4), "the untapped row to end the run");
        Assert.Equal(0, game.curCollisionIndex);
        Assert.True(game.overPanelTran.Find("revive").gameObject.activeSelf);
        InProcess.Assert(Engine.RunUntil(() => game.isShowTime, 6), "the revive chance to run out (4 s)");
        Assert.False(game.overPanelTran.Find("revive").gameObject.activeSelf);
    }
}
