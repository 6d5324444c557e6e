/*
 * Draws one lyric under the score. initLyricsNode takes a pooled node and moves it right by the
 * lyric's offset plus the cursor offset. drawLyricsNode then adds a text label cloned from
 * spriteNode to that node, so initLyricsNode must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using ZenriRen;

public class MNLyricsNode : CCNode
{
    // 游标偏移量
    public float cursorOffsetWidth;

    // 拍子的集合
    public BeatRender[] beatRenderArr;

    // 歌词数组
    public LyricsRender[] lyricsRenderArr;

    // 渲染 lyricsRender
    public LyricsRender lyricsRender;

    // 特效下标
    public int lyricsIndex;

    // 资源存储节点
    public GameObject spriteNode;

    // 文本字号大小，不用返回
    public static int LyricsFontSize = 26;

    // 半径
    private float radius;

    public MNLyricsNode() : base()
    {

    }


    /** 初始化 */
    public void initLyricsNode()
    {
        // 获得node对象实例
        gameObject = ObjectPool.getInstance()["ccNode"] as GameObject;

        // 获取节点偏移量
        var offsetWidthX = lyricsRender.lyricsOffsetWidth + cursorOffsetWidth;

        // 设置公共属性
        gameObject.name = "ccNode-" + lyricsRender.lyricsRenderIndex;
        gameObject.setAnchorPoint(new Vector2(0, 0));
        // The node stays at y 0; the label itself is lowered inside drawLyricsNode.
        gameObject.setPosition(new Vector2(offsetWidthX, 0));
    }

    /**
     * 绘制歌词
     */
    
    public void drawLyricsNode(bool verticalMode = false)
    {
        var lyrics = lyricsRender.data;
        GameObject child = null;

        // Null data draws nothing. Whitespace-only data still creates a label, with empty text
        // after Trim.
        if (lyrics != null)
        {
            child = spriteNode.clone<GameObject>(true, "lyricsNode");
            child.name = "lyricsNode";

            // Every label sits at y -100 relative to its node, whatever the beat heights are, so
            // all lyrics line up.
            float negativeHeight = -100; // 只为统一显示
            float extraMargin = 0; // 额外的边距

            // The label keeps the width setText reports for the trimmed text, but its height is
            // forced to 40.
            Vector2 uiSize = child.setText(lyrics.Trim(), false);
            // 设置 textBody 的高度
            uiSize.y = 40;

            child.setAnchorPoint(new Vector2(0, 0));
            child.setContentSize(uiSize);

            if (verticalMode)
            {   // 垂直模式
                // Vertical mode centres the label on radius plus extraMargin: a 60-wide label
                // starts 30 units left of that point. Horizontal mode starts the label at that
                // point.
                child.setPosition(new Vector2(radius + extraMargin - uiSize.x / 2, negativeHeight));
            }
            else
            {   // 横向模式
                child.setPosition(new Vector2(radius+ extraMargin, negativeHeight));
            }

            gameObject.addChild(child);
        }
    }

}
