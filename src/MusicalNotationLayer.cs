/*
 * The staff-notation player of MusicalNotationScene (piano). NotationLayer does the loading,
 * playing, judging and scrolling; this class draws a measure with the MN node classes over a
 * five-line staff, and lights the keys of the coming beats on the scene's virtual keyboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenriRen;

public class MusicalNotationLayer : NotationLayer
{
    /// <summary>
    /// (hand 0 right / 1 left, the pitches of that hand's next beat).
    /// </summary>
    public Action<int, int[]> onGameKeyNeedDown;

    /// <summary>
    /// The sound font MidiPlayer loads: from the MIDI folder of streaming assets, or from the
    /// persistent data path on Android.
    /// </summary>
    protected override string soundFontName { get { return "default.sf2"; } }

    public void initData(string path)
    {
        // loadScore parses the score and builds the view, player and judged beats, then resets. It
        // must run before any playing.
        loadScore(path);
    }

    /// <summary>
    /// 0 右手, 1 左手, 2 双手
    /// </summary>
    public void setHandMode(int hand)
    {
        // Rebuilds the judged beats. On a one-track score, hand 1 matches no track, so nothing is
        // judged.
        changeHandMode(hand);
    }

    public void onKeyDown(int pitch)
    {
        // The press is ignored unless playing outside Listen mode. It counts for the first open
        // beat within the judge window that needs this pitch.
        keyDown(pitch);
    }

    /// <summary>
    /// A key's release is not judged.
    /// </summary>
    public void onKeyUp(int pitch)
    {
    }

    protected override void beatComing(int hand, int[] pitches)
    {
        // The base layer calls this only in keyboard play, about 0.3 s × speed before each judged
        // beat's time.
        if (onGameKeyNeedDown != null) onGameKeyNeedDown(hand, pitches);
    }

    // 五线谱的五根线(不随乐谱滚动)
    protected override void drawStaff(GameObject staff)
    {
        // Five lines are anchored at their left middle, spanning the view width and spaceHeight
        // apart upward from y 0. For example, spaceHeight 10 puts them at y 0, 10, 20, 30, 40.
        // They sit on the fixed staff and do not scroll.
        for (int i = 0; i < 5; i++)
        {
            GameObject line = spriteNode.createWithSpriteFrame(MNSpriteSet.Instance.unit44, false);
            line.name = "staffLine";
            line.setAnchorPoint(new Vector2(0, 0.5f));
            line.setContentSize(new Vector2(viewWidth, 1));
            line.setPosition(new Vector2(0, i * spaceHeight));
            staff.addChild(line);
        }
    }

    protected override void drawMeasure(GameObject row, TrackRender trackRender, int m, List<CCNode> nodes)
    {
        MNSpriteSet spriteSet = MNSpriteSet.Instance;
        // Called for each measure entering the view. Every node goes into nodes, so the base layer
        // can parent it to the row and later return it to its pool.
        MeasureRender measureRender = trackRender.measureRenderArr[m];

        MNMeasureNode measureNode = new MNMeasureNode();
        measureNode.spaceHeight = spaceHeight;
        measureNode.cursorOffsetWidth = cursorOffsetWidth;
        measureNode.baseNoteWidth = MusicNotationConfig.baseNoteWidth;
        measureNode.spriteNode = spriteNode;
        measureNode.spriteSet = spriteSet;
        measureNode.beatRenderArr = trackRender.beatRenderArr;
        measureNode.beatCount = trackRender.beatRenderArr.Length;
        measureNode.measureRender = measureRender;
        measureNode.measureRenderArr = trackRender.measureRenderArr;
        measureNode.measureCount = trackRender.measureRenderArr.Length;
        measureNode.headNum = headNum;
        measureNode.initMeasureNode();
        // The measure node is drawn half a space up.
        measureNode.drawMeasureNode(0, spaceHeight / 2);
        nodes.Add(measureNode);

        // The measure's beats are the slice of beatRenderArr starting at beatOffsetLength, length
        // long. For example, offset 8 and length 4 gives beats 8 to 11.
        for (int i = measureRender.beatOffsetLength; i < measureRender.beatOffsetLength + measureRender.length; i++)
        {
            MNBeatNode beatNode = new MNBeatNode();
            beatNode.spaceHeight = spaceHeight;
            beatNode.cursorOffsetWidth = cursorOffsetWidth;
            beatNode.spriteNode = spriteNode;
            beatNode.spriteSet = spriteSet;
            beatNode.beatRender = trackRender.beatRenderArr[i];
            beatNode.beatRenderArr = trackRender.beatRenderArr;
            beatNode.beatCount = trackRender.beatRenderArr.Length;
            beatNode.initBeatNode();
            beatNode.drawBeatNode();
            nodes.Add(beatNode);
        }

        // Each effect kind is drawn once, in the measure holding its starting beat, even when it
        // runs past that measure.
        drawEffects(trackRender.octaveABRenderArr, r => r.beatRenderStartIndex, trackRender, measureRender, nodes);
        drawEffects(trackRender.crescendoRenderArr, r => r.beatRenderStartIndex, trackRender, measureRender, nodes);
        drawEffects(trackRender.letRingRenderArr, r => r.beatRenderStartIndex, trackRender, measureRender, nodes);
        drawEffects(trackRender.vibratoRenderArr, r => r.beatRenderStartIndex, trackRender, measureRender, nodes);
        drawEffects(trackRender.trillRenderArr, r => r.beatRenderStartIndex, trackRender, measureRender, nodes);
        drawEffects(trackRender.torusRenderArr, r => r.beatRenderStartIndex, trackRender, measureRender, nodes);

        // A score without chords ends here. Each chord is drawn with the quarter note head, in the
        // measure of its beat.
        if (trackRender.chordRenderArr == null) return;
        for (int i = 0; i < trackRender.chordRenderArr.Length; i++)
        {
            if (!inMeasure(measureRender, trackRender.chordRenderArr[i].beatRenderIndex)) continue;
            MNChordNode chordNode = new MNChordNode();
            chordNode.cursorOffsetWidth = cursorOffsetWidth;
            chordNode.chordRender = trackRender.chordRenderArr[i];
            chordNode.chordRenderIndex = i;
            chordNode.spaceHeight = spaceHeight;
            chordNode.noteHeadSprite = spriteSet.noteHeadQuarter;
            chordNode.spriteNode = spriteNode;
            chordNode.initChordNode();
            chordNode.drawChordNode();
            nodes.Add(chordNode);
        }
    }

    // 跨拍子的效果(八度、渐强渐弱、延音、抖音、颤音、圆滑线)画在它开始的小节
    private void drawEffects<T>(T[] arr, Func<T, int> startOf, TrackRender trackRender, MeasureRender measureRender, List<CCNode> nodes) where T : struct
    {
        // A null effect array draws nothing. The effect's index in its array goes to effectIndex.
        if (arr == null) return;
        for (int i = 0; i < arr.Length; i++)
        {
            if (!inMeasure(measureRender, startOf(arr[i]))) continue;
            MNEffectNode effectNode = new MNEffectNode();
            effectNode.cursorOffsetWidth = cursorOffsetWidth;
            effectNode.effectRender = arr[i];
            effectNode.effectIndex = i;
            effectNode.spaceHeight = spaceHeight;
            effectNode.spriteSet = MNSpriteSet.Instance;
            effectNode.spriteNode = spriteNode;
            effectNode.beatRenderArr = trackRender.beatRenderArr;
            effectNode.initEffectNode();
            nodes.Add(effectNode);
        }
    }
}
