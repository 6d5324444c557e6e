/*
 * Draws one notation effect (octave shift, hairpin, let-ring, vibrato, trill or arc) as child
 * sprites of a pooled node. initEffectNode tests the boxed effectRender against each render type
 * in turn, unboxes it into the matching private field and calls that type's draw method. Each draw
 * method places its sprites relative to the beats in beatRenderArr, mostly through
 * calMaxOrMinPositionY, and reads spriteSet, spriteNode and spaceHeight. Those public fields must
 * therefore be set before initEffectNode runs. The node is named and moved to its horizontal
 * offset after drawing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using ZenriRen;

public class MNEffectNode : CCNode
{
    // 游标偏移量
    public float cursorOffsetWidth;

    // 渲染 effectRender
    public System.ValueType effectRender;

    // 特效的下标
    public int effectIndex;

    // 空格高度
    public float spaceHeight;

    // 资源存储集合
    public MNSpriteSet spriteSet;

    // 资源存储节点
    public GameObject spriteNode;

    // 拍子的集合
    public BeatRender[] beatRenderArr;

    // 八度转换，对应启示及结束的小节
    private OctaveABRender _octaveAbRender;

    // Crescendo 渐强、渐弱
    private ZenriRen.CrescendoRender _crescendoRender;

    // LetRing 延音线
    private ZenriRen.LetRingRender _letRingRender;

    // Vibrato 抖音
    private ZenriRen.VibratoRender _vibratoRender;

    // Trill 颤音
    private ZenriRen.TrillRender _trillRender;

    // Torus 圆角
    private ZenriRen.TorusRender _torusRender;

    // 音符头部的宽度
    private float headWidth;

    // 全局的比例
    float globalScale = MusicNotationConfig.globalScale;

    public MNEffectNode() : base()
    {

    }

    /** 初始化 */
    public void initEffectNode()
    {
        // x stays 0 and type stays empty when effectRender matches none of the six types. In that
        // case no child is drawn and the node is named "ccNode-" followed only by effectIndex.
        float offsetWidthX = 0;
        var type = string.Empty;

        // 获得node对象实例
        gameObject = ObjectPool.getInstance()["ccNode"] as GameObject;

        // 标准音符的宽度为音符的头部宽度
        headWidth = spriteSet.noteHeadWhole.rect.width;

        // 根据渲染的类型初始化当前特效的绘制
        if (effectRender is OctaveABRender)
        {
            type = "OctaveABRender";
            // Unboxing copies the render struct into the field the draw method reads, so this
            // assignment must precede the draw call. Changes to the copy do not reach
            // effectRender.
            _octaveAbRender = (OctaveABRender) effectRender;
            offsetWidthX = _octaveAbRender.offsetWidth + cursorOffsetWidth;

            drawOctaveABRender();
        }
        else if (effectRender is CrescendoRender)
        {
            type = "CrescendoRender";
            _crescendoRender = (CrescendoRender) effectRender;
            offsetWidthX = _crescendoRender.offsetWidth + cursorOffsetWidth;

            drawCrescendoRender();
        }
        else if (effectRender is LetRingRender)
        {
            type = "LetRingRender";
            _letRingRender = (LetRingRender) effectRender;
            offsetWidthX = _letRingRender.offsetWidth + cursorOffsetWidth;

            drawLetRingRender();
        }
        else if (effectRender is VibratoRender)
        {
            type = "VibratoRender";
            _vibratoRender = (VibratoRender) effectRender;
            offsetWidthX = _vibratoRender.offsetWidth + cursorOffsetWidth;

            drawVibratoRender();
        }
        else if (effectRender is TrillRender)
        {
            type = "TrillRender";
            _trillRender = (TrillRender) effectRender;
            offsetWidthX = _trillRender.offsetWidth + cursorOffsetWidth;

            drawTrillRender();
        }
        else if (effectRender is TorusRender)
        {
            type = "TorusRender";
            _torusRender = (TorusRender) effectRender;
            offsetWidthX = _torusRender.offsetWidth + cursorOffsetWidth;

            drawTorusRender();
        }

        // 设置公共属性
        gameObject.name = "ccNode-" + type + effectIndex;
        gameObject.setAnchorPoint(new Vector2(0, 0));
        // Only x is offset here; every effect sprite gets its own y from beat positions, so the
        // node stays at y 0.
        gameObject.setPosition(new Vector2(offsetWidthX, 0));
    }

    /**
     * 绘制八度上下转换的特效
     */
    void drawOctaveABRender()
    {
        // A value of 0 draws nothing. Values 1 to 4 pick 8va, 8vb, 15ma or 15mb, and any other
        // nonzero value keeps the 8va sprite assigned as the default just below.
        if (_octaveAbRender.value != 0)
        {
            Sprite sprite = spriteSet.octave8va;
            GameObject node8va;
            GameObject extendLine, endLine;
            Vector2 extendLinePos;
            // The marker is drawn at 80% of the global scale. The same factor turns its pixel
            // width into spriteOriginWidth, so the extension line starts where the scaled marker
            // ends.
            float scale = 0.8f * globalScale;

            if (_octaveAbRender.value == 1)
            {
                sprite = spriteSet.octave8va;
            }
            else if (_octaveAbRender.value == 2)
            {
                sprite = spriteSet.octave8vb;
            }
            else if (_octaveAbRender.value == 3)
            {
                sprite = spriteSet.octave15ma;
            }
            else if (_octaveAbRender.value == 4)
            {
                sprite = spriteSet.octave15mb;
            }

            // 8va\8vb\15ma\15mb 精灵原始宽度
            var spriteOriginWidth = sprite.rect.width * scale;

            // 延音线高度等于-octave
            extendLinePos.x = 0;
            // Two space heights above the highest covered beat; calMaxOrMinPositionY never returns
            // less than spaceHeight * 4 plus half a note head.
            extendLinePos.y = calMaxOrMinPositionY(1, _octaveAbRender.beatRenderStartIndex, _octaveAbRender.beatRenderEndIndex) + spaceHeight * 2;

            node8va = spriteNode.createWithSpriteFrame(sprite, true);
            node8va.setAnchorPoint(new Vector2(0, 0.5f));
            node8va.setScale(scale);
            node8va.setPosition(extendLinePos);
            gameObject.addChild(node8va);

            // 绘制延音线
            if (_octaveAbRender.width != 0 && _octaveAbRender.width - spriteOriginWidth + headWidth > 0)
            {
                // 绘制延长线的长度，处去原始的的精灵头部，减掉头部
                float extendLineWidth = _octaveAbRender.width - spriteOriginWidth + headWidth;

                // Example: width 200, marker rect width 50 and globalScale 1 give
                // spriteOriginWidth 40. With headWidth 20 the line is 200 - 40 + 20 = 180 wide,
                // starts at x 40, and the end tick sits at x 220. The headWidth term lengthens it
                // by one whole-note head.
                extendLine = spriteNode.createWithSpriteFrame(spriteSet.extendLine, true);
                // The tiled image type repeats the line texture along the width set below instead
                // of stretching a single copy.
                extendLine.setSkewImageType(Image.Type.Tiled);
                extendLine.setAnchorPoint(new Vector2(0, 0.5f));
                extendLine.setPosition(new Vector2(sprite.rect.width * scale, extendLinePos.y));
                extendLine.setContentSizeX(extendLineWidth);
                gameObject.addChild(extendLine);

                // 绘制结束符
                endLine = spriteNode.createWithSpriteFrame(spriteSet.unit44, true);
                // Anchored at y 1, this 2 by 10 end tick hangs down from the line's height, unlike
                // the let-ring tick, which is centred on its line.
                endLine.setAnchorPoint(new Vector2(0, 1));
                endLine.setPosition(new Vector2(sprite.rect.width * scale + extendLineWidth, extendLinePos.y));
                endLine.setContentSize(new Vector2(2, 10));
                gameObject.addChild(endLine);
            }
        }
    }

    /**
     * 绘制渐强、渐弱特效
     */
    void drawCrescendoRender()
    {
        if (_crescendoRender.value != 0)
        {
            // Value 1 selects the crescendo sprite; any other nonzero value selects the diminuendo
            // sprite.
            var sprite = _crescendoRender.value == 1 ? spriteSet.crescendo : spriteSet.diminendo;
            
            // Drawn half a space below the lowest covered beat and sized to the render's width.
            // The explicit -1 bypasses the beat-direction rule in _drawSimpleEffect.
            _drawSimpleEffect(sprite,
                    _crescendoRender.beatRenderStartIndex, _crescendoRender.beatRenderEndIndex,
                    _crescendoRender.width,
                    spaceHeight * 0.5f,
                    -1);
        }
    }

    /**
     * 绘制延音线特效
     */
    void drawLetRingRender()
    {
        if (_letRingRender.value != 0)
        {
            float scale = 0.8f * globalScale;

            var sprite = spriteSet.letRing;
            GameObject line;
            GameObject extendLine, endLine;
            Vector2 extendLinePos;

            // 延音线高度等于-octave
            extendLinePos.x = 0;
            // The let-ring marker uses the same height rule as the octave marker: two spaces above
            // the highest covered beat.
            extendLinePos.y = calMaxOrMinPositionY(1, _letRingRender.beatRenderStartIndex, _letRingRender.beatRenderEndIndex) + spaceHeight * 2;

            // 延音线精灵原始宽度
            var spriteOriginWidth = sprite.rect.width * scale;

            line = spriteNode.createWithSpriteFrame(sprite, true);
            line.setAnchorPoint(new Vector2(0, 0.5f));
            line.setScale(scale);
            line.setPosition(extendLinePos);
            gameObject.addChild(line);

            // 绘制延音线
            if (_letRingRender.width != 0)
            {
                // 绘制延长线的长度，处去原始的的精灵头部，减掉头部
                float extendLineWidth = _letRingRender.width - spriteOriginWidth + headWidth;

                // 线的宽度小于0时直接忽略不处理
                if (extendLineWidth > 0)
                {
                    // Same geometry as the octave line. Example: width 150, letRing rect width 40,
                    // globalScale 1 and headWidth 20 give spriteOriginWidth 32, a line of 150 - 32
                    // + 20 = 138, and an end tick at x 170.
                    extendLine = spriteNode.createWithSpriteFrame(spriteSet.extendLine, true);
                    extendLine.setSkewImageType(Image.Type.Tiled);
                    extendLine.setAnchorPoint(new Vector2(0, 0.5f));
                    extendLine.setPosition(new Vector2(spriteOriginWidth, extendLinePos.y));
                    extendLine.setContentSizeX(extendLineWidth);
                    gameObject.addChild(extendLine);

                    // 绘制结束符
                    endLine = spriteNode.createWithSpriteFrame(spriteSet.unit44, true);
                    // This 2 by 20 end tick is centred vertically on the line.
                    endLine.setAnchorPoint(new Vector2(0, 0.5f));
                    endLine.setPosition(new Vector2(spriteOriginWidth + extendLineWidth, extendLinePos.y));
                    endLine.setContentSize(new Vector2(2, 20));
                    gameObject.addChild(endLine);
                }
            }
        }
    }

    // Vibrato 抖音
    void drawVibratoRender()
    {
        if (_vibratoRender.value != 0)
        {
            // Value 1 selects the first vibrato sprite; any other nonzero value selects the
            // second.
            var sprite = _vibratoRender.value == 1 ? spriteSet.vibrato1 : spriteSet.vibrato2;
            
            // Placed 1.5 spaces above the highest covered beat. The tiled type repeats the wave
            // along the render's width instead of stretching it.
            _drawSimpleEffect(sprite,
                    _vibratoRender.beatRenderStartIndex, _vibratoRender.beatRenderEndIndex,
                    _vibratoRender.width,
                    spaceHeight * 1.5f,
                    1, Image.Type.Tiled);
        }
    }

    // Trill 颤音
    void drawTrillRender()
    {
        if (_trillRender.value != 0)
        {
            // Uses the full global scale, not the 0.8 factor applied to the octave and let-ring
            // markers.
            float scale = globalScale;

            var sprite = spriteSet.tr;
            GameObject node, line;
            Vector2 trillPos;

            // 颤音高度等于beat的最大高度+空格高度
            trillPos.x = 0;
            // 1.5 spaces above the highest covered beat, the same gap the vibrato uses.
            trillPos.y = calMaxOrMinPositionY(1, _trillRender.beatRenderStartIndex, _trillRender.beatRenderEndIndex) + spaceHeight * 1.5f;
            
            // 颤音精灵原始宽度
            var spriteOriginWidth = sprite.rect.width * scale;

            node = spriteNode.createWithSpriteFrame(sprite, true);
            node.setAnchorPoint(new Vector2(0, 0.5f));
            node.setScale(scale);
            node.setPosition(trillPos);
            gameObject.addChild(node);

            // 绘制颤音线
            if (_trillRender.width != 0 && _trillRender.width - spriteOriginWidth + headWidth > 0)
            {
                // 绘制颤音线的长度，减掉头部 x2， 抖音的头部
                float trillLineWidth = _trillRender.width - spriteOriginWidth + headWidth;

                // Multiplies the width by (2 - globalScale). With globalScale 0.8, a computed
                // width of 100 becomes 120 before the line's scale is set to 0.8 below; at
                // globalScale 1 the width is unchanged.
                trillLineWidth = trillLineWidth + (1.0f - globalScale) * trillLineWidth;

                line = spriteNode.createWithSpriteFrame(spriteSet.tr2, true);
                line.setSkewImageType(Image.Type.Tiled);
                line.setAnchorPoint(new Vector2(0, 0.5f));
                line.setPosition(new Vector2(spriteOriginWidth, trillPos.y));
                line.setContentSizeX(trillLineWidth);
                line.setScale(globalScale);
                gameObject.addChild(line);
            }
        }
    }

    // Torus 圆角
    void drawTorusRender()
    {
        if (_torusRender.value != 0)
        {
            // 起点
            int beatRenderStartIndex;
            // 终点
            int beatRenderEndIndex;

            // 起始方向
            int beatRenderStartDirection;
            // 结束方向
            int beatRenderEndDirection;

            int useBeatRenderStartIndex;
            int useBeatRenderEndIndex;

            var sprite = this.spriteSet.tile;
            BeatRender renderArr;
            Vector2 pos, extendPos;
            float width;

            float rotationX = 0;
            float rotationZ = 0;

            beatRenderStartIndex = this._torusRender.beatRenderStartIndex;
            // The arc ends on the beat after the render's end index, clamped to the last beat; the
            // start index is used as given.
            beatRenderEndIndex = this._torusRender.beatRenderEndIndex + 1;

            if (beatRenderEndIndex >= this.beatRenderArr.Length)
            {
                beatRenderEndIndex = this.beatRenderArr.Length - 1;
            }

            // A negative start direction takes the first branch, which sets the ends above the
            // beats and flips the sprite. Zero or positive takes the branch below the beats.
            beatRenderStartDirection = beatRenderArr[beatRenderStartIndex].direction;
            beatRenderEndDirection = beatRenderArr[beatRenderEndIndex].direction;
            useBeatRenderStartIndex = beatRenderStartIndex;
            useBeatRenderEndIndex = beatRenderEndIndex;

            // Both ends start half a whole-note head in from the node's x.
            extendPos.x = spriteSet.noteHeadWhole.rect.width / 2;

            width = this._torusRender.width;

            /** 根据不同的情况计算渲染曲线的高度和角度 */
            if (beatRenderStartDirection < 0)
            {
                // Rotating 180 degrees about X mirrors the arc sprite vertically for the case
                // placed above the beats.
                rotationX = -180;

                extendPos.y = beatRenderArr[beatRenderStartIndex].startY + spaceHeight * 3 / 4;

                if(beatRenderEndDirection < 0) {
                    pos.y = beatRenderArr[beatRenderEndIndex].startY + spaceHeight * 3 / 4;
                } else {
                    // An end beat with a non-negative direction is joined at its endY, without the
                    // three-quarter-space offset.
                    pos.y = beatRenderArr[beatRenderEndIndex].endY;
                }
                
                renderArr = new BeatRender();
                // Starting at Single.MinValue matters when there are no interior beats (end index
                // equals start + 1). The peak then stays far below both ends, neither test below
                // passes, and the default tile sprite is kept.
                renderArr.startY = Single.MinValue;
                
                for (int i = useBeatRenderStartIndex+1; i < useBeatRenderEndIndex; i++)
                {
                    var beatRender = this.beatRenderArr[i];

                    renderArr.startY = System.Math.Max(renderArr.startY, System.Math.Max(beatRender.startY, beatRender.endY));
                }

                renderArr.startY = renderArr.startY + spaceHeight / 2;
                // Example: ends at 40 and 30 with an interior peak of 95 give gaps of 55 and 65.
                // Neither reaches 100, but one reaches 50, so tile80 is chosen.
                if (renderArr.startY > extendPos.y && renderArr.startY > pos.y)
                {   // 括起来的小节比所有的都要高
                    if (renderArr.startY - extendPos.y >= 100 || renderArr.startY - pos.y >= 100)
                    {
                        sprite = spriteSet.tile120;
                    }
                    else if (renderArr.startY - extendPos.y >= 50 || renderArr.startY - pos.y >= 50)
                    {
                        sprite = spriteSet.tile80;
                    }
                    else
                    {
                        sprite = spriteSet.tile50;
                    }
                }
                else if(renderArr.startY > extendPos.y || renderArr.startY > pos.y) 
                {   // 有一个值比 renderArr.startY 高，这个时候用 tile50
                    // The peak clears only one of the two ends, so the smallest arc sprite is
                    // used.
                    sprite = spriteSet.tile50;
                }
            }
            else
            {
                extendPos.y = beatRenderArr[beatRenderStartIndex].startY - spaceHeight * 3 / 4;

                if(beatRenderEndDirection < 0) {
                    pos.y = beatRenderArr[beatRenderEndIndex].endY - spaceHeight * 3 / 4;
                } else {
                    pos.y = beatRenderArr[beatRenderEndIndex].startY - spaceHeight * 3 / 4;
                }
                
                renderArr = new BeatRender();
                // Mirror of the upper case: start at Single.MaxValue and track the lowest interior
                // point. With no interior beats, the default tile sprite is kept.
                renderArr.startY = Single.MaxValue;
                
                for (int i = useBeatRenderStartIndex+1; i < useBeatRenderEndIndex; i++)
                {
                    var beatRender = this.beatRenderArr[i];

                    renderArr.startY = Math.Min(renderArr.startY, Math.Min(beatRender.startY, beatRender.endY));
                }

                renderArr.startY = renderArr.startY - spaceHeight / 2;
                if (renderArr.startY < extendPos.y && renderArr.startY < pos.y)
                {   // 括起来的小节比所有的都要高
                    // Gaps are taken as absolute values because here the extreme lies below the
                    // ends.
                    if (Math.Abs(renderArr.startY - extendPos.y) >= 100 || Math.Abs(renderArr.startY - pos.y) >= 100)
                    {
                        sprite = spriteSet.tile120;
                    }
                    else if (Math.Abs(renderArr.startY - extendPos.y) >= 50 || Math.Abs(renderArr.startY - pos.y) >= 50)
                    {
                        sprite = spriteSet.tile80;
                    }
                    else
                    {
                        sprite = spriteSet.tile50;
                    }
                }
                else if(renderArr.startY < extendPos.y || renderArr.startY < pos.y) 
                {   // 有一个值比 renderArr.startY 高，这个时候用 tile50
                    sprite = spriteSet.tile50;
                }
            }

            // Slope of the line between the two ends over the horizontal width. For example, a
            // rise of 20 over a width of 200 gives 0.1, which atan turns into about 5.71 degrees
            // below.
            var heightX = (pos.y - extendPos.y) / width;

            rotationZ = (float) (Math.Atan(heightX) / Math.PI * 180);

            if (beatRenderStartDirection < 0)
            {
                // The angle is negated in the case flipped about X, whose vertical axis is
                // mirrored.
                rotationZ = - rotationZ;
            }

            // 修复位置
            if (beatRenderStartDirection < 0)
            {   // 符头向下
                if (beatRenderEndDirection < 0)
                {   //不用处理, 符头都向下

                }
                else {  // 需要修复 圆弧的长度
                    // Start placed above and end placed below: the arc is lengthened by half a
                    // head. The rotation computed above still uses the unadjusted width.
                    width += spriteSet.noteHeadWhole.rect.width / 2;
                }
            }
            else
            {   // 符头向上
                if (beatRenderEndDirection < 0)
                {   // 需要修复

                    // Start placed below and end placed above: the arc is shortened by half a
                    // head.
                    width -= spriteSet.noteHeadWhole.rect.width / 2;
                }
                else
                {   // 不用处理,符头都向上

                }
            }

            var node = spriteNode.createWithSpriteFrame(sprite, true);
            // Anchored at x 0, the sprite begins at extendPos and the width set below extends it
            // toward the other end.
            node.setAnchorPoint(new Vector2(0, 1));
            node.setRotation(new Vector3(rotationX, 0, rotationZ));
            node.setPosition(extendPos);
            node.setContentSizeX(width);
            // Only Y is scaled; the horizontal extent comes directly from width.
            node.setScaleY(globalScale);
            gameObject.addChild(node);
        }
    }

    /**
     * 绘制特效 , type = none | static | skew
     */
    private void _drawSimpleEffect(Sprite effectSprite,
            int startBeatIndex, int endBeatIndex,
            float noteWidth, float det,
            int drawDirection=0,
            Image.Type type = Image.Type.Simple
    )
    {
        GameObject node;
        Vector2 pos;
        float positionX = 0, positionY = 0;

        var beatRender = this.beatRenderArr[startBeatIndex];
        var rect = spriteSet.noteHeadWhole.rect;

        pos.x = 0;
        pos.y = 0;

        // drawDirection 0 derives the side from the first beat. A positive direction puts the
        // effect below; zero or negative puts it above.
        if (drawDirection == 0)
        {
            if (beatRender.direction > 0)
            {
                drawDirection = -1;
            }
            else
            {
                drawDirection = 1;
            }
        }

        if (drawDirection == 1)
        {
            // Above: anchor y 0 makes the sprite rise from det above the highest covered beat.
            pos.y = calMaxOrMinPositionY(1, startBeatIndex, endBeatIndex) + det;
            positionY = 0;
        }
        else if (drawDirection == -1)
        {
            pos.y = calMaxOrMinPositionY(-1, startBeatIndex, endBeatIndex) - det;
            // Below: anchor y 1 makes the sprite hang from det below the lowest covered beat. Any
            // other drawDirection leaves the sprite at (0, 0) with anchor (0, 0).
            positionY = 1;
        }

        node = spriteNode.createWithSpriteFrame(effectSprite, true);
        // A noteWidth of 0 keeps the sprite's own width.
        if (noteWidth != 0)
        {
            node.setContentSizeX(noteWidth);
        }
        node.setAnchorPoint(new Vector2(positionX, positionY));
        node.setPosition(pos);
        node.setScaleY(globalScale);

        // Simple leaves the image type as created.
        if (type != Image.Type.Simple)
        {
            node.setSkewImageType(type);
        }

        gameObject.addChild(node);
    }

    /**
     * 计算最大的高度，以 startIndex 到 endIndex 之间的音符为基础，去寻找最高的音符高度
     */
    private float calMaxOrMinPositionY(int drawDirection, int startIndex, int endIndex)
    {
        float positionY = 0;

        // Scans the inclusive range from startIndex to endIndex, using both startY and endY of
        // each beat. Any direction other than 1 or -1 returns 0.
        if (drawDirection == 1)
        {
            float height = 0;

            for (int i = startIndex; i <= endIndex; i++)
            {
                var beatRender = this.beatRenderArr[i];

                height = Math.Max(height, Math.Max(beatRender.startY, beatRender.endY));
            }

            // Never below four spaces, then raised by half a note head. Example: spaceHeight 10,
            // highest beat 30 and head height 16 give max(30, 40) + 8 = 48.
            positionY = Math.Max(height, spaceHeight * 4) + spriteSet.noteHeadWhole.rect.height / 2;
        }
        else if (drawDirection == -1)
        {
            float height = 0;

            for (int i = startIndex; i <= endIndex; i++)
            {
                var beatRender = this.beatRenderArr[i];

                height = Math.Min(height, Math.Min(beatRender.startY, beatRender.endY));
            }

            if (height > 0)
            {
                height = 0;
            }

            // The minimum starts from 0, so the result is at most minus half a head. Example:
            // lowest beat -25 and head height 16 give -33.
            positionY = height - spriteSet.noteHeadWhole.rect.height / 2;
        }

        return positionY;
    }
}
