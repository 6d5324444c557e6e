/*
 * The numbered-notation (jianpu) player of NumberedNotationScene (guzheng). NotationLayer does the
 * loading, playing, judging and scrolling; this class draws a measure with the NN node classes and
 * registers the digit pools ("noteNumNode-0".."noteNumNode-9") that NNBeatNode puts on the discs.
 */
using System.Collections.Generic;
using MyUI;
using UnityEngine;
using ZenriRen;

public class NumberedNotationLayer : NotationLayer
{
    protected override string soundFontName { get { return "guzheng.sf2"; } }

    /// <summary>
    /// audioPath: an accompaniment audio file; the scene gives none.
    /// </summary>
    public void initData(string path, string audioPath)
    {
        loadScore(path);
    }

    public void setHandMode(HandMode handMode)
    {
        // The enum's numeric value is passed straight to changeHandMode, so HandMode's member
        // values must match what that method expects.
        changeHandMode((int)handMode);
    }

    // 数字节点已带有它的数字(NNBeatNode 不再设置图片)
    protected override void createPools(ObjectPool pool)
    {
        // This builds one pool per digit 0 to 9, each holding 40 copies, and names each pool by
        // its digit so a lookup of "noteNumNode-" plus the digit finds it.
        for (int i = 0; i < 10; i++)
        {
            GameObject numNode = new GameObject("noteNumNode-" + i, typeof(RectTransform));
            UISkewImage image = numNode.AddComponent<UISkewImage>();
            Sprite sprite;
            // When the sprite set has no entry for this digit, the image is left without a sprite
            // and keeps its default size.
            if (NNSpriteSet.Instance.noteNumSpriteMap.TryGetValue(i.ToString(), out sprite))
            {
                image.sprite = sprite;
                image.SetNativeSize();
            }
            pool.createPool("noteNumNode-" + i, 40, numNode);
        }
    }

    /// <summary>
    /// This adds the measure node to nodes first, then one beat node for each beat in measure m, in
    /// beat order.
    /// </summary>
    protected override void drawMeasure(GameObject row, TrackRender trackRender, int m, List<CCNode> nodes)
    {
        NNSpriteSet spriteSet = NNSpriteSet.Instance;
        MeasureRender measureRender = trackRender.measureRenderArr[m];

        NNMeasureNode measureNode = new NNMeasureNode();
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
        // The measure is drawn at x 0 and half the space height, so a spaceHeight of 40 places it
        // at y 20.
        measureNode.drawMeasureNode(0, spaceHeight / 2);
        nodes.Add(measureNode);

        // A measure's beats are a contiguous slice of beatRenderArr, so an offset of 8 and a
        // length of 4 cover beats 8 to 11.
        for (int i = measureRender.beatOffsetLength; i < measureRender.beatOffsetLength + measureRender.length; i++)
        {
            NNBeatNode beatNode = new NNBeatNode();
            beatNode.beatRenderArr = trackRender.beatRenderArr;
            beatNode.beatRender = trackRender.beatRenderArr[i];
            beatNode.spriteNode = spriteNode;
            beatNode.spriteSet = spriteSet;
            beatNode.cursorOffsetWidth = cursorOffsetWidth;
            // initBeatNode must run before drawBeatNode because drawing uses the state it sets.
            beatNode.initBeatNode();
            beatNode.drawBeatNode();
            nodes.Add(beatNode);
        }
    }
}
