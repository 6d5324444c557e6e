/*
 * Draws what belongs to one measure under a node taken from the pool: the barline, the measure
 * number, beams under the beats, tuplet marks, and the time and key signatures when they change.
 * initMeasureNode must run first to take the node and place it at the measure's offset, and
 * drawMeasureNode then draws each part in a fixed sequence. Beats are looked up in the shared
 * beatRenderArr starting at the measure's beatOffsetLength. measureRenderArr is read at the
 * previous render index for comparison, so both arrays must be ordered by the render indices that
 * measures and beats carry.
 */
using System;
using UnityEngine;

public class NNMeasureNode : CCNode {
    /// <summary>
    /// Vertical unit. The barline is 4 units tall, the time signature rows sit at 1 and 3 units,
    /// the measure number just above 4 units and the key name 50 above that.
    /// </summary>
    public float spaceHeight = 0;
    public float stemWidth = 2;

    public float cursorOffsetWidth = 0;

    public float baseNoteWidth;

    /// <summary>
    /// Copied from MusicNotationConfig when the object is created, so later changes to the config
    /// don't reach an existing node.
    /// </summary>
    private float globalScale = MusicNotationConfig.globalScale;

    public GameObject spriteNode;
    public NNSpriteSet spriteSet;

    /// <summary>
    /// Every beat of the piece; this measure's beats start at measureRender.beatOffsetLength.
    /// </summary>
    public ZenriRen.BeatRender[] beatRenderArr;
    public int beatCount;

    public ZenriRen.MeasureRender measureRender;
    /// <summary>
    /// Read at measureRenderIndex - 1 to skip time or key signatures that repeat the previous
    /// measure.
    /// </summary>
    public ZenriRen.MeasureRender[] measureRenderArr;
    public int measureCount;

    /// <summary>
    /// Subtracted from the 1-based position to give the printed measure number.
    /// </summary>
    public int headNum;
    
    /// <summary>
    /// Set only when the first measure draws its time signature. It holds the gap kept to the left
    /// of that measure's start.
    /// </summary>
    private float timeSignatureWidth;

    public NNMeasureNode() {
    }

    public void initMeasureNode() {
        float posX = 0f;

        posX = this.measureRender.measureOffsetWidth + this.cursorOffsetWidth;

        this.gameObject = ObjectPool.getInstance()["ccNode"] as GameObject;

        this.gameObject.name = "ccNode-" + this.measureRender.measureRenderIndex;
        this.gameObject.setAnchorPoint(new Vector2(0, 0));
        this.gameObject.setPosition(new Vector2(posX, 0));
    }

    /// <summary>
    /// x1 places the barline, the measure number and the key name; x2 places the time signature.
    /// </summary>
    public void drawMeasureNode(float x1, float x2) {
        this.drawSplit(x1);
        this.drawMeasureRenderIndex(x1);
        this.drawNoteBar();
        this.drawTuplet();

        this.drawTimeSignature(x2);
        this.drawKeySignature(x1);
    }

    private float drawSplit(float x) {
        Vector2 point;

        GameObject splitNode = null;

        float height = this.spaceHeight * 4;

        float offsetX = 0;
        float deltaWidth = 0;

        splitNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.unit44, true);
        offsetX = 0;

        splitNode.setAnchorPoint(new Vector2(0.5f, 0));
        splitNode.setContentSize(new Vector2(1, height));
        splitNode.setColor(Color.black);
        splitNode.setPosition(new Vector2(x, 0));
        this.gameObject.addChild(splitNode);

        if (this.measureRender.measureRenderIndex == this.measureCount - 1) {
            splitNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.unit44, true);
            offsetX = this.measureRender.measureWidth;

            splitNode.setAnchorPoint(new Vector2(0.5f, 0));
            splitNode.setContentSize(new Vector2(1, height));
            splitNode.setPosition(new Vector2(offsetX, 0));
            splitNode.setColor(Color.black);
            this.gameObject.addChild(splitNode);
        }

        return deltaWidth;
    }

    /// <summary>
    /// groupArr lists how many consecutive beats form each group. Groups of more than one share a
    /// beam through drawGroup, and single beats get their own underlines from drawSingle. index
    /// accumulates the group sizes, so groupArr {2, 1, 3} starts groups at beats 0, 2 and 3 of the
    /// measure, each shifted by beatOffsetLength.
    /// </summary>
    private void drawNoteBar() {
        int[] groupArr;
        int length;
        int index = 0;
        ZenriRen.BeatRender beatRender;

        groupArr = this.measureRender.parseInfor.groupArr;
        length = this.measureRender.parseInfor.groupLength;

        for (int i = 0; i < length; i++) {
            int groupNumber = groupArr[i];

            if (groupNumber > 1) {
                this.drawGroup(index + this.measureRender.beatOffsetLength, groupNumber);
            }
            else {
                beatRender = this.beatRenderArr[index + this.measureRender.beatOffsetLength];
                this.drawSingle(index + this.measureRender.beatOffsetLength);
            }

            index += groupNumber;
        }
    }

    /// <summary>
    /// Beams a run of length beats starting at global index. A 2-high first beam spans from the
    /// first beat's left edge to the right edge of the last note. Then, for the levels 16, 32 and
    /// 64, each beat whose duration is at least the level gets a bar one unit44 height lower per
    /// level. When the beat before it also qualifies, the bar starts at that earlier beat, so
    /// neighbouring bars join into one run.
    /// </summary>
    private void drawGroup(int index, int length) {
        float width = this.spriteSet.noteBackground.rect.width;
        float offsetX = 0;
        float posX = 0;
        float offsetY = 0;
        float baseOffsetY = -2;
        float delatY = 0;
        float levelOffsetY = 0;
        float deltaX = 0;
        float height = 0;
        int duration = 0;
        Vector2 rect;
        GameObject beamNode = null;
        Sprite beamSprite = null;

        // First extra level. The loop doubles it to 32 and 64 and stops once it passes 64.
        duration = 16;

        rect = this.spriteSet.unit44.rect.size;
        // Level 16 sits one unit44 height below the first beam at y -2, level 32 two heights and
        // level 64 three.
        levelOffsetY = rect.y;

        delatY = this.spriteSet.noteBackground.rect.width / 2;

        offsetX = this.beatRenderArr[index].beatOffsetMeasureWidth;
        // Right edge of the last note: its offset within the measure plus one background width.
        posX = this.beatRenderArr[index + length - 1].beatOffsetMeasureWidth + width;
        // 第一层
        offsetY = baseOffsetY;
        deltaX = posX - offsetX;
        height = 2;
        beamNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.unit44, true);
        beamNode.setAnchorPoint(new Vector2(0, 0));
        beamNode.setPosition(new Vector2(offsetX, offsetY));
        beamNode.setContentSize(new Vector2(deltaX, height));
        beamNode.setColor(Color.black);
        this.gameObject.addChild(beamNode);
        while (true) {
            if (duration > 64) {
                break;
            }
            for (int i = index; i < index + length; i++) {
                bool isDraw = true;
                bool isSpecial = false;
                ZenriRen.BeatRender parseBeat;

                isDraw = true;
                isSpecial = false;

                // With durations {8, 16, 16}, at level 16 the second beat draws a bar over itself.
                // The third draws one from the second beat's x to its own right edge, so the two
                // form one joined beam; nothing qualifies at 32.
                if (this.beatRenderArr[i].duration >= duration) {
                    if (i - 1 >= index) {
                        parseBeat = this.beatRenderArr[i - 1];
                        if (parseBeat.duration >= duration) {
                            isDraw = true;
                            isSpecial = true;
                        }
                    }
                    if (i + 1 < index + length) {
                        parseBeat = this.beatRenderArr[i + 1];
                        if (parseBeat.duration >= duration) {
                            isDraw = true;
                        }
                    }

                    if (isDraw == true) {
                        offsetX = this.beatRenderArr[i].beatOffsetMeasureWidth;
                        offsetY = baseOffsetY - levelOffsetY;

                        if (isSpecial == true) {
                            offsetX = this.beatRenderArr[i - 1].beatOffsetMeasureWidth;
                        }

                        posX = this.beatRenderArr[i].beatOffsetMeasureWidth + width;
                        if (posX == 0) {
                            posX = this.beatRenderArr[i].beatOffsetMeasureWidth + width;
                        }

                        deltaX = posX - offsetX;

                        if (deltaX < 0) {
                            Debug.LogError("no!");
                        }

                        beamNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.unit44, true);
                        beamNode.setAnchorPoint(new Vector2(0, 0));
                        beamNode.setPosition(new Vector2(offsetX, offsetY));
                        beamNode.setContentSize(new Vector2(deltaX, height));
                        beamNode.setColor(Color.black);
                        this.gameObject.addChild(beamNode);
                    }
                }
            }
            levelOffsetY += rect.y;
            duration = 2 * duration;
        }
    }

    /// <summary>
    /// Underlines one beat with one background-wide bar per halving of duration while it stays
    /// above 4, stepping down one unit44 height each time from y -2. Duration 8 gives one bar, 16
    /// gives two and 32 gives three; 4 or less gives none.
    /// </summary>
    private void drawSingle(int index) {
        float baseOffsetY = -2;
        float offsetX = 0;
        float posX = 0;
        float offsetY = 0;
        float deltaX = 0;
        float height = 0;
        float deltaY = 0;

        int duration = 0;

        Vector2 rect;

        GameObject beamNode = null;
        ZenriRen.BeatRender beatRender;

        rect = this.spriteSet.unit44.rect.size;

        beatRender = this.beatRenderArr[index];
        duration = beatRender.duration;
        if (duration > 1) {
            deltaY = 0;

            for (; duration > 4; duration = duration / 2) {
                offsetX = beatRender.beatOffsetMeasureWidth;
                posX = offsetX + this.spriteSet.noteBackground.rect.width;
                offsetY = baseOffsetY + deltaY;

                deltaX = posX - offsetX;

                height = 2;

                beamNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.unit44, true);
                beamNode.setAnchorPoint(new Vector2(0, 0));
                beamNode.setPosition(new Vector2(offsetX, offsetY));
                beamNode.setContentSize(new Vector2(deltaX, height));
                beamNode.setColor(Color.black);

                this.gameObject.addChild(beamNode);

                deltaY -= rect.y;
            }
        }
    }

    /// <summary>
    /// For each tuplet, indexArr gives its first beat within the measure, delta (read from
    /// countArr) the number of beats it spans, and count (read from tupletArr) the number shown. An
    /// arc from the tile sprite is laid just above the note backgrounds. A white note background is
    /// then drawn at its middle, with the number sprite scaled 0.7 on top.
    /// </summary>
    private void drawTuplet() {
        ZenriRen.ParseInfor parseInfor = this.measureRender.parseInfor;
        ZenriRen.TupletInfor tupletInfor = parseInfor.tupletInfor;

        if (tupletInfor.length == 0) {
            return;
        }

        int[] countArr = tupletInfor.tupletArr;
        int[] indexArr = tupletInfor.indexArr;
        int[] deltaArr = tupletInfor.countArr;

        int length = tupletInfor.length;
        for (int i = 0; i < length; i++) {
            int index = 0;
            int delta = 0;
            int count = 0;

            Vector2 point;

            float posX = 0;
            float posY = 0;
            float offsetX = 0;

            index = indexArr[i];
            delta = deltaArr[i];
            count = countArr[i];

            ZenriRen.BeatRender sBeatRender = this.beatRenderArr[this.measureRender.beatOffsetLength + index];
            ZenriRen.BeatRender eBeatRender = this.beatRenderArr[this.measureRender.beatOffsetLength + index + delta - 1];

            float posX1 = sBeatRender.beatOffsetMeasureWidth;
            float posX2 = eBeatRender.beatOffsetMeasureWidth;

            GameObject tileNode = null;
            Sprite tileSprite = null;

            tileSprite = this.spriteSet.tile;

            tileNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, tileSprite, true);
            Vector2 sizeInPixels = tileSprite.rect.size;

            // Suppose the first beat is at 0, the last at 60 and the background is 20 by 20. The
            // arc then runs from x 10 to 70 at y 18, and the number is centred at (40, 28).
            offsetX = posX2 - posX1;
            posY = this.spriteSet.noteBackground.rect.height - 2;

            float height = sizeInPixels.y;
            float width = offsetX;

            tileNode.setContentSize(new Vector2(width, height));
            tileNode.setAnchorPoint(new Vector2(0, 0));
            tileNode.setPosition(new Vector2(posX1 + this.spriteSet.noteBackground.rect.height / 2, posY));
            this.gameObject.addChild(tileNode);

            point.x = 0;
            point.y = 0;
            Vector2 size = this.spriteSet.noteBackground.rect.size;

            point.x = posX1 + (posX2 - posX1) / 2 + size.x / 2;
            point.y = posY + size.y / 2;

            GameObject sprite = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.noteBackground, true);
            sprite.setColor(Color.white);
            sprite.setAnchorPoint(new Vector2(0.5f, 0.5f));
            sprite.setPosition(new Vector3(point.x, point.y, 0));
            this.gameObject.addChild(sprite);

            // The count's decimal string must be a key of noteNumSpriteMap.
            string num = count.ToString();
            GameObject node = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.noteNumSpriteMap[num], true);
            node.setAnchorPoint(new Vector2(0.5f, 0.5f));
            node.setPosition(new Vector3(point.x, point.y, 0));
            node.setScale(0.7f);
            this.gameObject.addChild(node);
        }
    }

    /// <summary>
    /// Skipped when the previous measure has the same numerator and denominator, so only the first
    /// measure and changes show one. Digits are laid left to right at globalScale in a child
    /// container at x. They are drawn at 0.5 alpha, or 0.8 in the first measure.
    /// </summary>
    private void drawTimeSignature(float x) {

        if (this.measureRender.measureRenderIndex != 0) {
            ZenriRen.MeasureRender mr = this.measureRenderArr[this.measureRender.measureRenderIndex - 1];

            if (mr.numerator == this.measureRender.numerator
                && mr.denominator == this.measureRender.denominator) {

                return;
            }
        }

        string numerator;
        string denominator;

        int numeratorLength;
        int denominatorLength;

        Sprite numeratorSprite;
        Sprite denominatorSprite;

        GameObject node;
        GameObject numeratorNode;

        GameObject denominatorNode;

        Color fontColor = Color.black;
        fontColor.a = 0.5f;

        if (this.measureRender.measureRenderIndex == 0) {
            fontColor.a = 0.8f;
        }

        Vector2 startPoint;

        Vector2 point;

        Vector2 numeratorStartPoint;
        Vector2 denominatorStartPoint;

        numerator = this.measureRender.numerator.ToString();
        denominator = this.measureRender.denominator.ToString();

        numeratorLength = numerator.Length;
        denominatorLength = denominator.Length;

        node = this.spriteNode.clone(false, "ccNode");

        node.setAnchorPoint(new Vector2(0, 0));
        node.setPosition(new Vector2(x, 0));
        this.gameObject.addChild(node);

        numeratorSprite = this.spriteSet.tempoSpriteMap[numerator[0].ToString()];
        denominatorSprite = this.spriteSet.tempoSpriteMap[denominator[0].ToString()];

        // A one-digit numerator over a two-digit denominator is centred on the end of the
        // denominator's first digit. With scale 1 and 10-wide digits, it starts at 10 - 5 = 5 and
        // covers 5 to 15 over a denominator spanning 0 to 20. The denominator gets the mirror
        // treatment below.
        if (denominatorLength == 2 && numeratorLength == 1) {
            numeratorStartPoint.x = denominatorSprite.rect.width * globalScale - numeratorSprite.rect.width * globalScale / 2;
        }
        else {
            numeratorStartPoint.x = 0;
        }
        numeratorStartPoint.y = 3 * this.spaceHeight;

        foreach (char c in numerator) {
            numeratorSprite = this.spriteSet.tempoSpriteMap[c.ToString()];

            numeratorNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, numeratorSprite, true);
            numeratorNode.setAnchorPoint(new Vector2(0, 0.5f));
            numeratorNode.setPosition(numeratorStartPoint);
            numeratorNode.setSkewImageColor(fontColor);
            numeratorNode.setScale(globalScale);
            node.addChild(numeratorNode);

            numeratorStartPoint.x += numeratorSprite.rect.width * globalScale;
        }

        if (numeratorLength == 2 && denominatorLength == 1) {
            numeratorSprite = this.spriteSet.tempoSpriteMap[numerator[0].ToString()];
            denominatorStartPoint.x = numeratorSprite.rect.width * globalScale - denominatorSprite.rect.width * globalScale / 2;
        }
        else {
            denominatorStartPoint.x = 0;
        }
        denominatorStartPoint.y = this.spaceHeight;

        for (int i = 0; i < denominatorLength; i++) {
            denominatorSprite = this.spriteSet.tempoSpriteMap[denominator[i].ToString()];

            denominatorNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, denominatorSprite, true);
            denominatorNode.setAnchorPoint(new Vector2(0, 0.5f));
            denominatorNode.setPosition(denominatorStartPoint);
            denominatorNode.setSkewImageColor(fontColor);
            denominatorNode.setScale(globalScale);

            node.addChild(denominatorNode);
            denominatorStartPoint.x += denominatorSprite.rect.width * globalScale;
        }

        // After the loops, both start points hold the right ends of their rows. The first measure
        // moves the whole signature left of its start by the wider row plus 10; for example, 3
        // over 4 with 10-wide digits ends at 10 and is shifted to x -20.
        if (this.measureRender.measureRenderIndex == 0) {
            this.timeSignatureWidth = Math.Max(numeratorStartPoint.x, denominatorStartPoint.x) + 10;

            // 节拍
            node.setPositionX(-this.timeSignatureWidth);
        }
    }

    /// <summary>
    /// Prints measureRenderIndex + 1 - headNum in gray at 0.8 * globalScale, just above the top of
    /// the barline; with headNum 1, the measure at index 3 shows 3. The first digit is centred on x
    /// and later digits follow to its right. Each character must have a sprite in noteNumSpriteMap.
    /// </summary>
    private void drawMeasureRenderIndex(float x) {
        string indexString;
        float offsetX;
        float offsetY;
        float scale = 0.8f * globalScale;

        GameObject node = null;
        Sprite sprite = null;

        offsetX = x;
        offsetY = this.spaceHeight * 4 + 5;

        indexString = (this.measureRender.measureRenderIndex + 1 - this.headNum).ToString();

        offsetX = offsetX - this.spriteSet.noteNumSpriteMap[indexString[0].ToString()].rect.size.x * scale / 2;

        foreach (char c in indexString) {
            sprite = this.spriteSet.noteNumSpriteMap[c.ToString()];

            node = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, sprite, true);
            node.setAnchorPoint(new Vector2(0, 0));
            node.setPosition(new Vector2(offsetX, offsetY));
            node.setColor(Color.gray);
            node.setScale(scale);

            offsetX += sprite.rect.width * scale;
            this.gameObject.addChild(node);
        }
    }

    /// <summary>
    /// Skipped when the previous measure has the same key. The name from GetKeyName is set as text
    /// on a clone of spriteNode in a 100 by 40 box above the measure number. It uses the same alpha
    /// rule as the time signature.
    /// </summary>
    private void drawKeySignature(float x) {

        if (this.measureRender.measureRenderIndex != 0) {
            ZenriRen.MeasureRender mr = this.measureRenderArr[this.measureRender.measureRenderIndex - 1];
            if (mr.key == this.measureRender.key) {
                return;
            }
        }

        float offsetX = x;
        float offsetY = this.spaceHeight * 4 + 50;

        Color fontColor = Color.black;
        fontColor.a = 0.5f;

        if (this.measureRender.measureRenderIndex == 0) {
            fontColor.a = 0.8f;
        }
        string keyName = ZenriRen.ZenriRen.GetKeyName(this.measureRender.key);

        GameObject node = this.spriteNode.clone(true, "mnChordNameNode");
        node.setText(keyName, false);
        node.setColor(fontColor);

        node.setAnchorPoint(new Vector2(0, 0));
        node.setContentSize(new Vector2(100, 40));
        node.setPosition(new Vector2(offsetX, offsetY));
        this.gameObject.addChild(node);
    }

}   
