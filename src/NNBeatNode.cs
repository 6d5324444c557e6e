/*
 * Draws one beat under a node taken from the pool: each note as a white background plus a number
 * node, with accidentals, octave dots, dashes, duration dots, ties to the previous beat, an
 * arpeggio mark and a tremolo mark. initBeatNode must run first, because it takes the node, places
 * it at the beat's offset, sets the note radius and clears the per-beat state. drawBeatNode then
 * draws the notes, stacking a chord upward from y 0. As it goes it records each note's y in
 * notePosYDict and the lowest and highest y in minY and maxY. The tie and arpeggio steps read that
 * state, so they run after the notes are placed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NNBeatNode : CCNode {
	/// <summary>
	/// Every beat in order. drawBeatNoteGroup reads the entry at beatRenderIndex - 1 as the
	/// previous beat, so the array position must match beatRenderIndex.
	/// </summary>
	public ZenriRen.BeatRender[] beatRenderArr;
    public ZenriRen.BeatRender beatRender;

    /// <summary>
    /// Template object: each drawn part is created from it with a sprite, or cloned from it for the
    /// number node.
    /// </summary>
    public GameObject spriteNode;
    public NNSpriteSet spriteSet;

    public float cursorOffsetWidth = 0;

    /// <summary>
    /// Lowest and highest y among a chord's stacked notes; drawPayin sizes the arpeggio mark from
    /// them. They are reset in initBeatNode and updated only on the multi-note path of
    /// drawBeatNode.
    /// </summary>
    private float minY = float.MaxValue;
    private float maxY = float.MinValue;
    /// <summary>
    /// Half the note background's width, set in initBeatNode. Quarters and halves of it are the
    /// spacing unit between stacked notes and octave dots.
    /// </summary>
    private float radius = 0;

    /// <summary>
    /// Maps a note's index to the y at which drawBeatNode placed it, so a tie can be drawn at the
    /// same height.
    /// </summary>
    private Dictionary<int, float> notePosYDict;

    public NNBeatNode() {
    }

    /// <summary>
    /// Must run before drawBeatNode: the draw methods add children to gameObject and read radius
    /// and notePosYDict, which are set here.
    /// </summary>
    public void initBeatNode() {
        this.gameObject = ObjectPool.getInstance()["ccNode"] as GameObject;

        float posX = this.beatRender.beatOffsetWidth + this.cursorOffsetWidth;

        this.radius = this.spriteSet.noteBackground.rect.width / 2;

        this.gameObject.name = "ccNode-" + this.beatRender.beatRenderIndex;
        this.gameObject.setAnchorPoint(new Vector2(0, 0));
        this.gameObject.setPosition(new Vector2(posX, 0));

        // A new map on each call keeps positions from an earlier beat out of tie placement.
        this.notePosYDict = new Dictionary<int, float>();

        this.minY = float.MaxValue;
        this.maxY = float.MinValue;
    }

    public void drawBeatNode() {
        // Two or more notes form a stack that grows upward from y 0. A single note, or none, takes
        // the other branch and sits at y 0.
        if (this.beatRender.noteRenderLinearArr != null && this.beatRender.noteRenderLinearArr.Length > 1) {
            Vector2 position = Vector2.zero;
            ZenriRen.NoteRender[] noteRenderLinearArr = this.beatRender.noteRenderLinearArr;
            for (int i = 0; i < noteRenderLinearArr.Length; i++) {
                int numbered = noteRenderLinearArr[i].numbered;
                int octave = noteRenderLinearArr[i].octave;
                // A note above the first that carries lower-octave dots gets room beneath it for
                // them: abs(octave) steps of 0.6 dot height plus radius/4, plus one more radius/4.
                // With radius 10 and a dot 10 high, octave -2 adds 2 * (6 + 2.5) + 2.5 = 19.5.
                if (i > 0 && octave < 0) {
                    position.y += Math.Abs(octave * (this.spriteSet.dotted.rect.height * 0.6f + radius / 4)) + radius / 4;
                }

                this.minY = Math.Min(this.minY, position.y);
                this.maxY = Math.Max(this.maxY, position.y);

                this.notePosYDict[noteRenderLinearArr[i].index] = position.y;

                // drawNum returns the height taken by upper-octave dots. The next note starts
                // above this note's background, those dots and a radius/4 gap; with a 20-high
                // background, radius 10 and octave 1 that is 20 + 8.5 + 2.5 = 31.
                float deltaHeight = this.drawNum(noteRenderLinearArr[i], numbered, octave, position);
                position.y += this.spriteSet.noteBackground.rect.height + deltaHeight + radius / 4;
            }
        }
        else {
            // isEmpty 0 means the beat holds a note, so that note's index is mapped to y 0 for
            // ties. An empty beat draws with a newly constructed NoteRender instead.
            if (this.beatRender.isEmpty == 0) {
                this.notePosYDict[this.beatRender.noteRenderLinearArr[0].index] = 0;
            }

            ZenriRen.NoteRender noteRenderLinear = (this.beatRender.isEmpty == 0) ? this.beatRender.noteRenderLinearArr[0] : new ZenriRen.NoteRender();
            // On this path the numbered value and octave come from the beat itself, not from the
            // note.
            this.drawNum(noteRenderLinear, this.beatRender.numbered, this.beatRender.octave, Vector2.zero);
        }

        if (this.beatRender.isDotted != 0 || this.beatRender.isDoubleDotted != 0) {
            this.drawDotted();
        }

        // These read notePosYDict, minY and maxY, so they must come after the notes are placed.
        this.drawBeatNoteGroup();
        this.drawPayin();
        this.drawTremoloPicking();
    }

    /// <summary>
    /// Draws one note at point.y. It returns the vertical room used by upper-octave dots, which is
    /// 0 when octave is 0 or negative; the caller adds it before stacking the next note.
    /// </summary>
    private float drawNum(ZenriRen.NoteRender noteRender, int numbered, int octave, Vector2 point) {
        float spaceHeight = this.radius / 2;
        float s = this.radius / 4;
        float u = this.radius * 2;
        float dottedHeight = this.spriteSet.dotted.rect.height * 0.6f;

        float posX = 0;
        float posY = point.y;

        // The background's bottom-left corner sits at (0, point.y). The number node is centred on
        // it, using half the background width for both its x and y offset.
        GameObject noteBackground = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.noteBackground, true);
        noteBackground.setSkewImageColor(Color.white);
        noteBackground.setAnchorPoint(new Vector2(0, 0));
        noteBackground.setPosition(new Vector2(posX, posY));
        this.gameObject.addChild(noteBackground);

        posX = this.spriteSet.noteBackground.rect.width / 2;
        posY = point.y + this.spriteSet.noteBackground.rect.width / 2;

        GameObject noteNumNode = this.spriteNode.clone(true, "noteNumNode-" + numbered);
        noteNumNode.setColor(Color.black);
        noteNumNode.setAnchorPoint(new Vector2(0.5f, 0.5f));
        noteNumNode.setPosition(new Vector2(posX, posY));
        this.gameObject.addChild(noteNumNode);

        // Uses the sharp sprite when isAsc is set and the b sprite otherwise; isReset equal to 1
        // overrides either choice. The sign hangs half its width left of the note, half a
        // background height above the number's centre.
        if (noteRender.isAsc != 0 || noteRender.isDesc != 0 || noteRender.isReset != 0) {
            Sprite accidentalSprite = noteRender.isAsc != 0 ? this.spriteSet.sharp : this.spriteSet.b;
            if (noteRender.isReset == 1) {
                accidentalSprite = this.spriteSet.reset;
            }
            GameObject accidental = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, accidentalSprite, true);
            accidental.setAnchorPoint(new Vector2(0, 0.5f));
            accidental.setPosition(new Vector2(-accidentalSprite.rect.width / 2, posY + this.spriteSet.noteBackground.rect.height / 2));
            accidental.setColor(Color.black);
            this.gameObject.addChild(accidental);
        }

        // Upper dots start 2 * radius + radius/4 above point.y, which is just over the background.
        // Lower dots start radius/4 below it. Each further dot steps 0.6 dot height plus radius/4
        // further away.
        if (octave != 0) {
            int length = Math.Abs(octave);
            posY = point.y + (octave > 0 ? u + s : -s);
            // The bottom note of a short beat pushes its lower dots further down, by radius/4 *
            // duration/8 * 2, or from 32 upward by radius/4 * duration/16 * 2; the second test
            // overrides the first. With radius/4 = 2.5, duration 8 gives -5, 16 gives -10, 32
            // gives -10 again and 64 gives -20.
            if (point.y == 0 && this.beatRender.duration >= 8 && octave < 0) {
                posY = point.y - s * this.beatRender.duration / 8 * 2;
            }
            if (point.y == 0 && this.beatRender.duration >= 32 && octave < 0) {
                posY = point.y - s * this.beatRender.duration / 16 * 2;
            }
            for (int i = 0; i < length; i++) {
                GameObject octaveNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.dotted, true);
                octaveNode.setAnchorPoint(new Vector2(0.5f, 0.5f));
                octaveNode.setPosition(new Vector2(posX, posY));
                octaveNode.setScale(0.6f, 0.6f);
                octaveNode.setColor(Color.black);
                this.gameObject.addChild(octaveNode);
                posY += octave > 0 ? dottedHeight + s : -dottedHeight - s;
            }
        }

        // Durations below 4 draw horizontal dashes after the note. Duration 1 draws 3 dashes (5 if
        // dotted, 6 if double-dotted). Duration 2 draws 1 (2 dotted, 3 double-dotted). Any other
        // value draws 1. When both dot flags are 1, the double-dotted count wins.
        if (this.beatRender.duration < 4) {
            int unit44 = 1;
            if (this.beatRender.duration == 1) {
                unit44 = 3;
                if (this.beatRender.isDotted == 1) {
                    unit44 = 5;
                }
                if (this.beatRender.isDoubleDotted == 1) {
                    unit44 = 6;
                }
            }
            if (this.beatRender.duration == 2) {
                unit44 = 1;
                if (this.beatRender.isDotted == 1) {
                    unit44 = 2;
                }
                if (this.beatRender.isDoubleDotted == 1) {
                    unit44 = 3;
                }
            }

            float width = this.spriteSet.noteBackground.rect.width;
            // The dashes split the beat width evenly. beatWidth 80 with 3 dashes gives deltaX 20
            // and dashes starting at x 20, 40 and 60, each one background width long and 1 high at
            // mid-note height.
            float deltaX = this.beatRender.beatWidth / (unit44 + 1);
            float x = deltaX;
            float y = this.spriteSet.noteBackground.rect.height / 2;

            for (int j = 0; j < unit44; j++) {
                x = (j + 1) * deltaX;
                GameObject unit44Node = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, this.spriteSet.unit44, true);
                unit44Node.setAnchorPoint(new Vector2(0, 0));
                unit44Node.setPosition(new Vector2(x, y));
                unit44Node.setContentSize(new Vector2(width, 1));
                unit44Node.setColor(Color.black);
                this.gameObject.addChild(unit44Node);
            }
        }

        // Uses the same dot spacing the caller uses for lower dots, so stacking is symmetric.
        // Octave 2 with radius 10 and a 10-high dot returns 2 * 8.5 = 17.
        return octave > 0 ? Math.Abs(octave * (this.spriteSet.dotted.rect.height * 0.6f + this.radius / 4)) : 0;
    }

    /// <summary>
    /// Draws a duration dot, or a double dot when isDoubleDotted is 1, 3 units right of the note at
    /// mid-height. This happens only for duration 4 and up, because shorter durations fold dots
    /// into the dash count in drawNum.
    /// </summary>
    private void drawDotted() {
        if (this.beatRender.duration >= 4) {
            float x = this.spriteSet.noteBackground.rect.width + 3;
            Sprite dottedSprite = (this.beatRender.isDoubleDotted == 1) ? this.spriteSet.doubleDotted : this.spriteSet.dotted;
            GameObject dottedNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, dottedSprite, true);
            dottedNode.setAnchorPoint(new Vector2(0, 0.5f));
            dottedNode.setPosition(new Vector2(x, this.spriteSet.noteBackground.rect.height / 2));
            dottedNode.setScale(0.6f, 0.6f);
            dottedNode.setColor(Color.black);
            this.gameObject.addChild(dottedNode);
        }
    }

    /// <summary>
    /// Draws a tie for each note flagged isTied whose index also appears among the first length
    /// notes of the previous beat; the beat at index 0 never draws one. The arc sits just above
    /// this note's background at the y stored in notePosYDict, so drawBeatNode must already have
    /// recorded that index.
    /// </summary>
    private void drawBeatNoteGroup() {
        int length = 0;
        ZenriRen.NoteRender[] noteRenderLinearArr = this.beatRender.noteRenderLinearArr;
        if (noteRenderLinearArr != null) {
            length = noteRenderLinearArr.Length;
            bool isTiedNote = false;
            ZenriRen.NoteRender noteRender;
            for (int i = 0; i < length; i++) {
                noteRender = noteRenderLinearArr[i];
                if (noteRender.isTied == 1) {
                    isTiedNote = false;
                    if (this.beatRender.beatRenderIndex - 1 >= 0) {
                        int preTiedNoteLength = this.beatRenderArr[this.beatRender.beatRenderIndex - 1].length;
                        ZenriRen.NoteRender[] preTiedNoteArr = this.beatRenderArr[this.beatRender.beatRenderIndex - 1].noteRenderLinearArr;
                        for (int j = 0; j < preTiedNoteLength; j++) {
                            if (noteRender.index == preTiedNoteArr[j].index) {
                                isTiedNote = true;
                                break;
                            }
                        }
                    }
                    if (isTiedNote == true) {
                        GameObject tileNode = null;
                        Sprite tileSprite = null;
                        tileSprite = this.spriteSet.tile;

                        tileNode = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, tileSprite, true);
                        Vector2 sizeInPixels = tileSprite.rect.size;
                        float width = this.beatRenderArr[this.beatRender.beatRenderIndex - 1].beatWidth;
                        float height = sizeInPixels.y * 0.6f;
                        // The arc spans the previous beat's width and ends at this note's centre.
                        // When the previous beat ends where this one starts, the arc therefore
                        // begins at the previous note's centre.
                        float posX = -width + this.spriteSet.noteBackground.rect.width / 2;
                        float posY = this.notePosYDict[noteRender.index] + this.spriteSet.noteBackground.rect.height - 2;

                        tileNode.setContentSize(new Vector2(width, height));
                        tileNode.setAnchorPoint(new Vector2(0, 0));
                        tileNode.setPosition(new Vector2(posX, posY));
                        tileNode.setColor(Color.black);
                        this.gameObject.addChild(tileNode);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only a non-empty beat with an up or down arpeggio flag and more than one note draws the
    /// mark, and both directions use the same payin sprite. It is a sliced image as tall as maxY +
    /// background height - minY, for example 31 + 20 - 0 = 51. Its bottom-right anchor is at half
    /// its width, so it stands to the left of the notes.
    /// </summary>
    private void drawPayin() {
        if (this.beatRender.isEmpty == 0) {
            ZenriRen.NoteRender[] noteRenderArr = this.beatRender.noteRenderLinearArr;

            int length = this.beatRender.length;

            if (this.beatRender.upArpeggio != 0 || this.beatRender.downArpeggio != 0) {
                if (length > 1) {
                    float emphasizeY = 0;

                    Sprite payinSprite = this.spriteSet.payin;
                    Rect payinRect = payinSprite.rect;

                    float minY = this.minY;
                    float maxY = this.maxY + this.spriteSet.noteBackground.rect.height;
                    float height = maxY - minY;

                    GameObject payin = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, payinSprite, true);
                    payin.setAnchorPoint(new Vector2(1, 0));
                    payin.setPosition(new Vector2(payinSprite.rect.width / 2, 0));
                    payin.setContentSizeY(height);
                    payin.setSkewImageType(UnityEngine.UI.Image.Type.Sliced);
                    this.gameObject.addChild(payin);
                }
            }
        }
    }

    /// <summary>
    /// Draws a single yaoyin mark when any note has a nonzero isTremoloPicking. Only the first such
    /// value is read, and only whether it is nonzero matters. The mark hangs from (background width
    /// - 5, 5) with a top-left anchor at 0.6 scale.
    /// </summary>
    private void drawTremoloPicking() {
        if (this.beatRender.length > 0) {
            int length = 0;
            int direction;
            float offsetX;
            Vector2 point;

            ZenriRen.NoteRender[] noteRenderArr = this.beatRender.noteRenderLinearArr;
            length = noteRenderArr.Length;
            direction = this.beatRender.direction;

            int count = 0;
            for (int i = 0; i < length; i++) {
                if (noteRenderArr[i].isTremoloPicking != 0) {
                    count = noteRenderArr[i].isTremoloPicking;
                    break;
                }
            }

            if (count != 0) {
                Sprite sprite = this.spriteSet.yaoyin;

                offsetX = this.spriteSet.noteBackground.rect.width;

                point.x = offsetX - 5;
                point.y = 5;

                GameObject tremoloGameObj = GameObjectPanelExtend.createWithSpriteFrame(this.spriteNode, sprite, true);
                tremoloGameObj.setAnchorPoint(new Vector2(0, 1));
                tremoloGameObj.setPosition(new Vector2(point.x, point.y));
                tremoloGameObj.setScale(0.6f);
                this.gameObject.addChild(tremoloGameObj);
            }
        }
    }

}
