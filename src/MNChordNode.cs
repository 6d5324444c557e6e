/*
 * Places a chord's name label for one chord. initChordNode takes a pooled node and moves it right
 * by the chord's offset plus the cursor offset and up by five space heights. drawChordNode then
 * adds a text child to that node, so initChordNode must run first.
 */
using UnityEngine;
using UnityEngine.UI;

using ZenriRen;

public class MNChordNode : CCNode
{
    // 游标偏移量
    public float cursorOffsetWidth;

    // 渲染Object
    public ChordRender chordRender;

    // 下标索引
    public int chordRenderIndex;

    // 空格高度
    public float spaceHeight;

    // 音符图片
    public Sprite noteHeadSprite;

    // 资源存储节点
    public GameObject spriteNode;

    public MNChordNode() : base()
    {
    }

    public void initChordNode()
    {
        gameObject = ObjectPool.getInstance()["ccNode"] as GameObject;

        // 获取节点偏移量
        var offsetWidthX = chordRender.chordOffsetWidth + cursorOffsetWidth;
        // Five space heights up; for example, spaceHeight 10 gives a node y of 50.
        var offsetWidthY = spaceHeight * 5;
        
        gameObject.name = "ccNode-" + chordRenderIndex;
        gameObject.setAnchorPoint(new Vector2(0, 0));
        gameObject.setPosition(new Vector2(offsetWidthX, offsetWidthY));
    }

    public void drawChordNode(bool vMode = false)
    {
        if (chordRender.markName != null)
        {
            drawChordName(chordRender.markName);
        }
    }

    // 绘制‘和弦和名字’
    private void drawChordName(string chordName)
    {
        if (chordName != null)
        {
            var nameNode = spriteNode.clone<GameObject>(true, "mnChordNameNode");

            nameNode.setText(chordName, false);

            nameNode.setAnchorPoint(new Vector2(0, 0));
            nameNode.setContentSize(new Vector2(100, 40));
            // The label sits 60 units above the node's origin, which is already raised by
            // spaceHeight * 5.
            var pos = new Vector2(0, 60);
            nameNode.setPosition(pos);

            gameObject.addChild(nameNode);
        }
    }
}
