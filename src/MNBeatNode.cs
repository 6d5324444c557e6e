/*
 * Builds the staff notation for one beat as a tree of sprite objects under a single pooled node.
 * initBeatNode has to run first: it takes that node from the object pool and places it
 * horizontally, and every draw method then attaches children to it in the beat's local
 * coordinates. drawBeatNode draws the note heads or a rest, ledger lines, ties, accidentals, stem,
 * flag and dots, then the per-beat effects, then any grace notes. Vertical layout uses y =
 * positionIndex * spaceHeight / 2, so one position index is half a staff space. Neighbouring beats
 * are read from beatRenderArr by beatRenderIndex for ties, flags, slides and dynamics.
 */
using System;
using UnityEngine;
using ZenriRen;

/// <summary>
/// Carries the drawing inputs of one beat as public fields, which the caller sets before calling
/// initBeatNode and then drawBeatNode.
/// </summary>
public class MNBeatNode : CCNode {

	/// <summary>
	/// When true, fingering labels go below the beat, stacked downward in reverse order; otherwise
	/// they go above, stacked upward.
	/// </summary>
	public bool isCombineTrack;

	/// <summary>
	/// Distance between two staff lines. A position index maps to index * spaceHeight / 2, so index
	/// 8 lands on 4 * spaceHeight, the height the code uses as the upper bound of the staff.
	/// </summary>
	public float spaceHeight;

	/// <summary>
	/// Added to the beat's own beatOffsetWidth when initBeatNode places the node horizontally.
	/// </summary>
	public float cursorOffsetWidth;

	/// <summary>
	/// Stem thickness, also reused as a small horizontal spacing unit for heads, dots, ghost
	/// brackets and grace notes.
	/// </summary>
	public float stemWidth = 2f;
	/// <summary>
	/// Factory whose createWithSpriteFrame makes every child sprite object added in this class.
	/// </summary>
	public GameObject spriteNode;
	/// <summary>
	/// Source of every sprite drawn here, picked by duration, direction and note flags.
	/// </summary>
	public MNSpriteSet spriteSet;
    /// <summary>
    /// Layout data for the beat being drawn; it must be set before initBeatNode, which reads its
    /// offset and index.
    /// </summary>
    public ZenriRen.BeatRender beatRender;

    /// <summary>
    /// All beats of the sequence, indexed by beatRenderIndex; the entries at index - 1 and index +
    /// 1 serve as neighbours.
    /// </summary>
    public ZenriRen.BeatRender[] beatRenderArr;

	/// <summary>
	/// Count of valid beats in beatRenderArr, used to bound look-ups of the next and previous beat.
	/// </summary>
	public int beatCount;

	/// <summary>
	/// Copied from MusicNotationConfig when the instance is constructed, so a later change to the
	/// config value does not reach an existing node.
	/// </summary>
	float globalScale = MusicNotationConfig.globalScale;

	/**
     * 初始化 beat节点
     * 
     */
	public void initBeatNode()
	{
		float argX = 0f;

		// The node's x is the beat's offset plus the shared cursor offset, e.g. 120 + 30 = 150,
		// and its y stays 0.
		argX = this.beatRender.beatOffsetWidth + this.cursorOffsetWidth;

		// Takes the node's gameObject from the pool under the "ccNode" key. All later draw calls
		// add children to it, so this must run before drawBeatNode.
		this.gameObject = ObjectPool.getInstance()["ccNode"] as GameObject;

		// Names the node after its beat index, e.g. "ccNode-3" for beatRenderIndex 3.
		this.gameObject.name = "ccNode-" + this.beatRender.beatRenderIndex.ToString();

		// With a bottom-left anchor, the position set next refers to that corner of the node.
		this.gameObject.setAnchorPoint(new Vector2(0f, 0f));

		this.gameObject.setPosition(new Vector2(argX, 0f));

	}

	/**
	 * 绘制一个beat节点
	 * 
	 */
	public void drawBeatNode()
	{
		// Runs three passes that each add children to the node from initBeatNode. A second call
		// would add a second set of sprites on top of the first.
		this.drawBeatNoteGroup();
		this.drawBeatEffect();
		this.drawGraceRender();
	}

	/**
	 * 绘制note group
	 * 
	 */
	void drawBeatNoteGroup()
	{
        int noteLength = 0;

        NoteRender noteRender;
        NoteRender[] noteRenderArr;
        noteRenderArr = this.beatRender.noteRenderLinearArr;
        // A null note list draws nothing, not even a rest; an empty list takes the rest branch
        // below.
        if (noteRenderArr == null) {
            return;
        }
        noteLength = noteRenderArr.Length;

        if (noteRenderArr.Length > 0) {
            int maxPositionIndex = this.beatRender.maxPositionIndex;
            int minPositionIndex = this.beatRender.minPositionIndex;
            Sprite headSprite = null;
            // Durations 1 and 2 get their own head sprites and every other value gets the quarter
            // head; at this point the head is only needed to measure its width.
            if (this.beatRender.duration == 1) {
                headSprite = this.spriteSet.noteHeadWhole;
            } else if (this.beatRender.duration == 2) {
                headSprite = this.spriteSet.noteHeadHalf;
            } else {
                headSprite = this.spriteSet.noteHeadQuarter;
            }
            Rect headSpriteRect = headSprite.rect;
            // headWidth is read from the rect after MusicNotationConfig.reScaleRectSize has
            // adjusted it by reference. It drives the head, tie, dot and flag offsets below.
            MusicNotationConfig.reScaleRectSize(ref headSpriteRect);
            float headWidth = headSpriteRect.width;
            float argX = 0f;
            float argY = 0f;
            float pitch = 5f;
            // Ledger lines are centred on the middle of the head.
            argX = headSpriteRect.width / 2f;

            // Ledger lines are 1.5 head widths long, e.g. 18 for a 12-wide head, so they reach
            // past both sides of the head.
            float unit44Width = headSpriteRect.width * 1.5f / 1f;

            // Ledger lines above: every even index from 10 up to maxPositionIndex. With
            // spaceHeight 10, i = 10 gives argY = (10 - 8) / 2 * 10 + 40 = 50, the same as 10 *
            // spaceHeight / 2. A maximum of 9 or less draws none.
            for (int i = 10; i <= maxPositionIndex; i += 2) {
                argY = (i - 8) / 2f * this.spaceHeight + 4f * this.spaceHeight;
                GameObject unitPanel = this.spriteNode.createWithSpriteFrame(spriteSet.unit44, true);
                // The thin unit44 sprite is stretched to the line length and one unit high.
                unitPanel.setContentSize(new Vector2(unit44Width, 1f));
                unitPanel.setAnchorPoint(new Vector2(0.5f, 0.5f));
                unitPanel.setPosition(new Vector2(argX, argY));

                this.gameObject.addChild(unitPanel);
            }

            // Ledger lines below: every even index from -2 down to minPositionIndex, e.g. j = -2
            // gives argY = -spaceHeight. A minimum of -1 or more draws none.
            for (int j = -2; j >= minPositionIndex; j -= 2) {
                argY = j / 2f * this.spaceHeight;
                GameObject unitPanel = this.spriteNode.createWithSpriteFrame(spriteSet.unit44, true);
                unitPanel.setContentSize(new Vector2(unit44Width, 1f));
                unitPanel.setAnchorPoint(new Vector2(0.5f, 0.5f));
                unitPanel.setPosition(new Vector2(argX, argY));

                this.gameObject.addChild(unitPanel);
            }

            for (int i = 0; i < noteLength; i++) {
                Vector2 headPos;
                headPos = new Vector2();

                noteRender = noteRenderArr[i];
                int noteRenderPositionIndex = noteRender.positionIndex;
                int noteRenderDirection = noteRender.direction;
                headPos.x = 0f;
                // The head's centre height comes from its position index; e.g. index 5 with
                // spaceHeight 10 gives y = 25.
                headPos.y = noteRenderPositionIndex * this.spaceHeight / 2f;
                // Note direction 1 moves the head one head width left and -1 moves it one head
                // width right. Otherwise, heads on a beat with positive direction start at
                // stemWidth.
                if (noteRenderDirection == 1) {
                    headPos.x -= headWidth;
                } else if (noteRenderDirection == -1) {
                    headPos.x += headWidth;
                } else if (this.beatRender.direction > 0) {
                    headPos.x = this.stemWidth;
                }
                // The head sprite is picked again for every note because the harmonic check below
                // may replace it.
                if (this.beatRender.duration == 1) {
                    headSprite = this.spriteSet.noteHeadWhole;
                } else if (this.beatRender.duration == 2) {
                    headSprite = this.spriteSet.noteHeadHalf;
                } else {
                    headSprite = this.spriteSet.noteHeadQuarter;
                }

                //颤音 head
                if (noteRender.harmonic == 1) {
                    // Harmonic notes get harmonic1 for durations 1 and 2, and harmonic for every
                    // other duration.
                    if (this.beatRender.duration == 1 || this.beatRender.duration == 2) {
                        headSprite = this.spriteSet.harmonic1;
                    } else {
                        headSprite = this.spriteSet.harmonic;
                    }
                }

                GameObject headPanel = this.spriteNode.createWithSpriteFrame(headSprite, true);
                headPanel.setAnchorPoint(new Vector2(0f, 0.5f));
                headPanel.setPosition(headPos);
                headPanel.setScale(this.globalScale);
                // Among the sprites added in this class, only heads get this name.
                headPanel.name = "imageNode-doColor";
                this.gameObject.addChild(headPanel);

                //处理tied
                if (noteRender.isTied == 1) {
                    // A tie is drawn only if the previous beat holds a note with the same index;
                    // the beat at index 0 never draws one.
                    int doDrawTied = 0;
                    //查找上一个 beatRender， index位置相同
                    if (this.beatRender.beatRenderIndex - 1 >= 0) {
                        // Scans the previous beat's noteRenderArr up to its length field, not its
                        // linear array.
                        int lastLength = this.beatRenderArr[this.beatRender.beatRenderIndex - 1].length;
                        NoteRender[] lastNoteRenderArr = this.beatRenderArr[this.beatRender.beatRenderIndex - 1].noteRenderArr;
                        for (int j = 0; j < lastLength; j++) {
                            if (noteRender.index == lastNoteRenderArr[j].index) {
                                doDrawTied = 1;
                                break;
                            }
                        }
                    }

                    if (doDrawTied == 1) {
                        Sprite tiedSprite = this.spriteSet.tile;
                        GameObject tiedPanel = this.spriteNode.createWithSpriteFrame(tiedSprite, true);
                        Rect tiedRect = tiedSprite.rect;
                        // The tie spans the previous beat's width minus one head and ends at this
                        // head; e.g. beatWidth 60 with headWidth 12 gives a 48-wide tie starting
                        // at x = -48.
                        float tiedWidth = this.beatRenderArr[this.beatRender.beatRenderIndex - 1].beatWidth;

                        tiedWidth -= headWidth;
                        argX = -tiedWidth;

                        // The horizontal scale stretches the tie sprite's native width to
                        // tiedWidth.
                        float tiedScaleX = tiedWidth / tiedRect.width;
                        // If the previous beat's direction is positive, the tie's centre sits half
                        // its height below the note. Otherwise the tie is flipped 180 degrees
                        // about x and raised by half its height.
                        if (this.beatRenderArr[this.beatRender.beatRenderIndex - 1].direction > 0) {
                            argY = noteRender.positionIndex / 2f * this.spaceHeight - tiedRect.height / 2f;
                        } else {
                            tiedPanel.setRotation(new Vector3(-180f, 0f, 0f));
                            argY = noteRender.positionIndex / 2f * this.spaceHeight + tiedRect.height / 2f;
                        }

                        tiedPanel.setAnchorPoint(new Vector2(0f, 0.5f));
                        tiedPanel.setScaleX(tiedScaleX);
                        tiedPanel.setPosition(new Vector2(argX, argY));
                        this.gameObject.addChild(tiedPanel);
                    }

                }

            }

            //前变音符号

            float lastInflexionWidth = 0f;
            // Starting at int.MaxValue means the first accidental never counts as a repeat.
            int lastPositionIndex = int.MaxValue;
            for (int i = 0; i < noteLength; i++) {
                noteRender = noteRenderArr[i];

                Vector2 inflexionPos;
                int noteRenderPositionIndex = noteRender.positionIndex;
                int noteRenderDirection = noteRender.direction;

                byte noteRenderIsAsc1 = noteRender.isAsc1;
                byte noteRenderIsDesc1 = noteRender.isDesc1;
                byte noteRenderIsReset1 = noteRender.isReset1;

                if (noteRenderIsAsc1 == 1 || noteRenderIsDesc1 == 1 || noteRenderIsReset1 == 1) {
                    GameObject inflexionPanel;
                    Sprite inflexionSprite;
                    if (noteRenderIsAsc1 == 1) {
                        inflexionSprite = this.spriteSet.inflexionAsc;
                    } else if (noteRenderIsDesc1 == 1) {
                        inflexionSprite = this.spriteSet.inflexionDesc;
                    } else {
                        inflexionSprite = this.spriteSet.inflexionReset;
                    }

                    Rect inflexionRect = inflexionSprite.rect;
                    MusicNotationConfig.reScaleRectSize(ref inflexionRect);
                    // An accidental sits left of the head by its own width, and one head width
                    // further left when the note is shifted left (direction 1).
                    inflexionPos.x = -inflexionRect.width;
                    inflexionPos.y = noteRenderPositionIndex / 2f * this.spaceHeight;

                    if (noteRenderDirection == 1) {
                        inflexionPos.x = -inflexionRect.width - headWidth;
                    }

                    // Consecutive accidentals on the same index stack leftward: with widths of 8,
                    // the first goes at -8 and the second at -16. Only notes that carry an
                    // accidental update lastPositionIndex, so the comparison is with the previous
                    // accidental, not the previous note.
                    if (lastPositionIndex == noteRender.positionIndex) {
                        lastInflexionWidth += inflexionRect.width;
                    } else {
                        lastInflexionWidth = 0f;
                    }
                    inflexionPos.x -= lastInflexionWidth;

                    lastPositionIndex = noteRender.positionIndex;

                    float anchorY = 0.5f;
                    // Desc accidentals are anchored at their bottom and lowered half a space; the
                    // other kinds stay centred on the note.
                    if (noteRenderIsDesc1 == 1) {
                        anchorY = 0f;
                        inflexionPos.y -= this.spaceHeight / 2f;
                    }

                    inflexionPanel = this.spriteNode.createWithSpriteFrame(inflexionSprite, true);
                    inflexionPanel.setAnchorPoint(new Vector2(0f, anchorY));
                    inflexionPanel.setPosition(inflexionPos);
                    inflexionPanel.setScale(this.globalScale);
                    this.gameObject.addChild(inflexionPanel);
                }
            }
            //duration > 1
            if (this.beatRender.duration > 1) {
                int beatDirection;
                float stemHeight;

                float maxY;
                float minY;
                Vector2 stemPos = Vector2.zero;
                beatDirection = this.beatRender.direction;

                Sprite sprite = this.spriteSet.unit44;
                minY = this.beatRender.startY;
                maxY = this.beatRender.endY;
                // Stem height is the distance between the beat's startY and endY, e.g. 10 and 45
                // give 35.
                stemHeight = Math.Abs(minY - maxY);


                // The anchor is bottom-centre, so the stem grows upward. With positive direction
                // it stands at the head's right edge and starts at startY; otherwise it stands at
                // stemWidth and starts at endY.
                if (beatDirection > 0) {
                    argX = headWidth;
                    stemPos.x = argX;
                    stemPos.y = minY;
                } else {
                    argX = this.stemWidth;
                    stemPos.x = argX;
                    stemPos.y = maxY;
                }

                GameObject stemPanel = this.spriteNode.createWithSpriteFrame(sprite, true);
                stemPanel.setContentSize(new Vector2(this.stemWidth, stemHeight));
                stemPanel.setAnchorPoint(new Vector2(0.5f, 0f));
                stemPanel.setPosition(stemPos);
                this.gameObject.addChild(stemPanel);

                //处理beams
                if (this.beatRender.duration > 4) {
                    int beatRenderIndex = 0;
                    int currentGroupNum = -1;
                    int lastGroupNum = -1;
                    int nextGroupNum = -1;
                    beatRenderIndex = this.beatRender.beatRenderIndex;
                    currentGroupNum = this.beatRender.groupNum;
                    // The first or last beat leaves its missing neighbour at -1. A lone beat
                    // (beatCount 1) takes the first branch and leaves both at -1.
                    if (beatRenderIndex == 0) {
                        if (beatRenderIndex + 1 < this.beatCount) {
                            nextGroupNum = this.beatRenderArr[beatRenderIndex + 1].groupNum;
                        }
                    } else if (beatRenderIndex == this.beatCount - 1) {
                        if (beatRenderIndex - 1 >= 0) {
                            lastGroupNum = this.beatRenderArr[beatRenderIndex - 1].groupNum;
                        }
                    } else {
                        lastGroupNum = this.beatRenderArr[beatRenderIndex - 1].groupNum;
                        nextGroupNum = this.beatRenderArr[beatRenderIndex + 1].groupNum;
                    }
                    if (currentGroupNum != lastGroupNum && currentGroupNum != nextGroupNum) {
                        Sprite beamSprite;
                        // The flag sprite depends on duration: Down variants for positive
                        // direction, Up variants otherwise. Any other duration above 4 falls
                        // through to the 128 sprites.
                        if (this.beatRender.duration == 8) {
                            if (beatDirection > 0) {
                                beamSprite = this.spriteSet.noteTailEighthDown;
                            } else {
                                beamSprite = this.spriteSet.noteTailEighthUp;
                            }
                        } else if (this.beatRender.duration == 16) {
                            if (beatDirection > 0) {
                                beamSprite = this.spriteSet.noteTailSixteenthDown;
                            } else {
                                beamSprite = this.spriteSet.noteTailSixteenthUp;
                            }
                        } else if (this.beatRender.duration == 32) {
                            if (beatDirection > 0) {
                                beamSprite = this.spriteSet.noteTailThirtySecondDown;
                            } else {
                                beamSprite = this.spriteSet.noteTailThirtySecondUp;
                            }
                        } else if (this.beatRender.duration == 64) {
                            if (beatDirection > 0) {
                                beamSprite = this.spriteSet.noteTailSixtyFourthDown;
                            } else {
                                beamSprite = this.spriteSet.noteTailSixtyFourthUp;
                            }
                        } else {
                            if (beatDirection > 0) {
                                beamSprite = this.spriteSet.noteTail128Down;
                            } else {
                                beamSprite = this.spriteSet.noteTail128Up;
                            }
                        }
                        Rect beamRect = beamSprite.rect;
                        MusicNotationConfig.reScaleRectSize(ref beamRect);
                        argX = 0f;

                        float offsetY = 0f;
                        // stemHeight is reused here to hold the flag's height.
                        stemHeight = beamRect.height;
                        //处理 32 分音符 ，64, 128
                        GameObject beamPanel = this.spriteNode.createWithSpriteFrame(beamSprite, true);
                        beamPanel.setAnchorPoint(new Vector2(0f, 0f));
                        float addY = 0f;
                        // With positive direction, the flag's bottom starts one flag height below
                        // endY, raised 0.75 spaces for duration 32 and 1.5 for 64 and up. E.g.
                        // endY 60, flag height 30, duration 32, spaceHeight 10 gives 60 - 30 + 7.5
                        // = 37.5, at x = headWidth - stemWidth.
                        if (beatDirection > 0) {
                            minY = this.beatRender.endY - stemHeight;

                            if (this.beatRender.duration == 32) {
                                addY = 0.75f * this.spaceHeight;
                            } else if (this.beatRender.duration >= 64) {
                                addY = 1.5f * this.spaceHeight;
                            }

                            minY += addY;

                            argX = headWidth - this.stemWidth;
                        } else {
                            if (this.beatRender.duration == 32) {
                                addY = 0.75f * this.spaceHeight;
                            } else if (this.beatRender.duration >= 64) {
                                addY = 1.5f * this.spaceHeight;
                            }

                            // Otherwise the flag's bottom sits at endY, lowered by the same
                            // amounts for 32 and 64+, at x = stemWidth.
                            minY = this.beatRender.endY;
                            minY -= addY;
                            argX = this.stemWidth;
                        }
                        beamPanel.setPosition(new Vector2(argX, minY));
                        beamPanel.setScale(this.globalScale);
                        this.gameObject.addChild(beamPanel);
                    }

                }

            }

            // If both dot flags are set, the single dot is used.
            if (this.beatRender.isDotted == 1 || this.beatRender.isDoubleDotted == 1) {
				Sprite dottedSprite;
				if (this.beatRender.isDotted == 1) {
					dottedSprite = this.spriteSet.dotted;
				} else {
					dottedSprite = this.spriteSet.doubleDotted;
				}
				
				// If any note is shifted right (direction -1), the dots move one more head width
				// right; the loop stops at the first such note, so the extra is at most one head.
				int doubleDottedIndex = 0;
				for (int j = 0; j < noteLength; j++) {
					noteRender = noteRenderArr[j];
					int noteRenderDirection = noteRender.direction;
					if (noteRenderDirection == -1) {
						doubleDottedIndex += 1;
						break;
					}
				}

				// E.g. headWidth 12 and stemWidth 2, with one shifted note: 12 + 2 + 12 = 26.
				float argXOffset = headWidth + this.stemWidth + doubleDottedIndex * headWidth;

				for (int j = 0; j < noteLength; j++) {
                    noteRender = noteRenderArr[j];
					int noteRenderPositionIndex = noteRender.positionIndex;
					int noteRenderDirection = noteRender.direction;
					// A dot on an even index moves up one index, e.g. 4 becomes 5 and gets y = 2.5
					// * spaceHeight; -2 becomes -1. Odd indices keep their place.
					int dottedYIndex = noteRenderPositionIndex % 2;
					if (dottedYIndex == 0) {
						noteRenderPositionIndex += 1;
					}
                    argY = noteRenderPositionIndex / 2f * this.spaceHeight;
                    argX = argXOffset;
                    GameObject dottedPanel = this.spriteNode.createWithSpriteFrame(dottedSprite, true);
					dottedPanel.setAnchorPoint(new Vector2(0f, 0.5f));
					dottedPanel.setPosition(new Vector2(argX, argY));
					dottedPanel.setScale(MusicNotationConfig.globalScale);
					this.gameObject.addChild(dottedPanel);
				}
			}
        } else {
            //休止符
            Sprite sprite = null;
            // An empty linear array draws a rest picked by duration. Durations other than 1, 2, 4,
            // 8, 16, 32, 64 and 128 find no sprite, and nothing is drawn, dots included.
            if (this.beatRender.duration == 1) {
                sprite = this.spriteSet.pauseWhole;
            } else if (this.beatRender.duration == 2) {
                sprite = this.spriteSet.pauseHalf;
            } else if (this.beatRender.duration == 4) {
                sprite = this.spriteSet.pauseQuarter;
            } else if (this.beatRender.duration == 8) {
                sprite = this.spriteSet.pauseEighth;
            } else if (this.beatRender.duration == 16) {
                sprite = this.spriteSet.pauseSixteenth;
            } else if (this.beatRender.duration == 32) {
                sprite = this.spriteSet.pauseThirtySecond;
            } else if (this.beatRender.duration == 64) {
                sprite = this.spriteSet.pauseSixtyFourth;
            } else if (this.beatRender.duration == 128) {
                sprite = this.spriteSet.pause128;
            }

            if (sprite != null) {
                Rect rect = sprite.rect;
                MusicNotationConfig.reScaleRectSize(ref rect);
                Vector2 pos;
                pos.x = 0f;
                // By default the rest's top sits at 3 spaces; durations 2, 4, 32, 64 and 128
                // override this. E.g. duration 4 with spaceHeight 10 and rest height 24 gets its
                // bottom at (40 - 24) / 2 = 8, which centres it in the staff.
                pos.y = 3f * this.spaceHeight - rect.height;
                if (this.beatRender.duration == 2) {
                    pos.y = this.spaceHeight * 2f;
                } else if (this.beatRender.duration == 4) {
                    pos.y = (4f * this.spaceHeight - rect.height) / 2f;
                } else if (this.beatRender.duration == 32) {
                    pos.y = 0f;
                } else if (this.beatRender.duration == 64) {
                    pos.y = 4f * this.spaceHeight - rect.height;
                } else if (this.beatRender.duration == 128) {
                    pos.y = (4f * this.spaceHeight - rect.height) / 2f;
                }
                GameObject gameObject = this.spriteNode.createWithSpriteFrame(sprite, true);
                gameObject.setAnchorPoint(new Vector2(0f, 0f));
                gameObject.setPosition(pos);
                gameObject.setScale(this.globalScale);
                this.gameObject.addChild(gameObject);

                if (this.beatRender.isDotted == 1 || this.beatRender.isDoubleDotted == 1) {
                    Sprite dottedSprite;
                    if (this.beatRender.isDotted == 1) {
                        dottedSprite = this.spriteSet.dotted;
                    } else {
                        dottedSprite = this.spriteSet.doubleDotted;
                    }

                    // A rest's dot always sits at index 5, which is 2.5 spaces up, stemWidth to
                    // the right of the rest.
                    int dottedYIndex = 5;
                    pos.y = dottedYIndex / 2f * this.spaceHeight;
                    pos.x = rect.width + this.stemWidth;
                    GameObject dottedPanel = this.spriteNode.createWithSpriteFrame(dottedSprite, true);
                    dottedPanel.setAnchorPoint(new Vector2(0f, 0.5f));
                    dottedPanel.setPosition(pos);
                    dottedPanel.setScale(this.globalScale);
                    this.gameObject.addChild(dottedPanel);
                }
            }

        }

	}
	/**
	 * beat eff
	 * 
	 */
	void drawBeatEffect()
	{
		//绘制child节点
		this.drawSimpleEffects();

		// Each effect pass reads beatRender by itself and only adds children; none uses another
		// pass's results.
		this.drawArpeggio();

		this.drawGhost();
		this.drawTapping();

		this.drawTremoloPicking();
		this.drawSlide();

		this.drawHandFlag();

		this.drawDynamic();
	}
	//绘制简单的特效
	void drawSimpleEffects()
	{
		int noteLength = 0;

		NoteRender noteRender;

		NoteRender[] noteRenderArr;

		noteRenderArr = this.beatRender.noteRenderLinearArr;
		// A null list draws nothing. An empty list also skips every mark here, rasgueado included.
		if (noteRenderArr == null) {
			return;
		}
		noteLength = noteRenderArr.Length;

		//绘制简单的symbol

		if (noteRenderArr.Length > 0) {
			// Each articulation is drawn at most once per beat, as soon as any note carries it, 5
			// units from the notes on the side _drawSimpleEffect chooses.
			for (int j = 0; j < noteLength; j++) {
				if (noteRenderArr[j].isStaccato != 0) {
					this._drawSimpleEffect(this.spriteSet.dotted, 5f);
					break;
				}
			}

			for (int j = 0; j < noteLength; j++) {
				if (noteRenderArr[j].isAccented != 0) {
					this._drawSimpleEffect(this.spriteSet.accented, 5f);
					break;
				}
			}

			for (int j = 0; j < noteLength; j++) {
				if (noteRenderArr[j].isHeavyAccented != 0) {
					this._drawSimpleEffect(this.spriteSet.heavyAccented, 5f);
					break;
				}
			}

			// The rasgueado mark is forced above the notes (drawDirection 1), 10 units out, at 0.6
			// scale.
			if (this.beatRender.isRasguedo != 0) {
				this._drawSimpleEffect(this.spriteSet.rasg, 10f, 1, 0.6f);
			}
		}
	}
	// /绘制单ge简单的特效
	void _drawSimpleEffect(Sprite effectSprite,
		float det, int drawDirection = 0, 
		float scale = 1f, float anchorX = 0.5f, float height = 0f)
	{
		GameObject gameObject;
		Vector2 pos;
		float anchorY = 0f;
		// Uses the whole-note head for half a head of vertical clearance and for the horizontal
		// centre of the mark.
		Rect wholeRect = this.spriteSet.noteHeadWhole.rect;
		MusicNotationConfig.reScaleRectSize (ref wholeRect);


		pos.x = wholeRect.width / 2f;
		pos.y = 0f;



		// drawDirection 0 means automatic: beats with positive direction put the mark below (-1),
		// and all others put it above (1).
		if (drawDirection == 0) {
			if (this.beatRender.direction > 0) {
				//尾巴
				drawDirection = -1;
			} else {
				//没有尾巴
				drawDirection = 1;
			}
		}

		if (drawDirection == 1) {
			// Above: clears the higher of startY and endY by half a head, never lower than 4 *
			// spaceHeight, then adds det. E.g. startY 20, endY 55, head height 10, spaceHeight 10,
			// det 5 gives max(60, 40) + 5 = 65, with the sprite's bottom there.
			pos.y = Math.Max(Math.Max (this.beatRender.startY, this.beatRender.endY) + wholeRect.height / 2f, this.spaceHeight * 4f) + det;
			anchorY = 0f;
		} else if (drawDirection == -1) {
			// Below: uses the lower of startY, endY and 0, minus half a head and det, with the
			// sprite hanging from its top edge. Any other drawDirection leaves y at 0.
			pos.y = Math.Min(Math.Min (this.beatRender.startY, this.beatRender.endY), 0f) - wholeRect.height / 2f - det;
			anchorY = 1f;
		}

		gameObject = this.spriteNode.createWithSpriteFrame (effectSprite, true);


		gameObject.setAnchorPoint (new Vector2(anchorX, anchorY));
		// A nonzero height stretches the sprite to that height and to the full beat width.
		if (height != 0) {
			gameObject.setContentSizeY (height);
			gameObject.setContentSizeX (this.beatRender.beatWidth);
		}

		// anchorX 0 pins the sprite to the beat's left edge instead of the head centre.
		if (anchorX == 0) {
			pos.x = 0;
		}
		// The caller's scale is applied on top of globalScale, e.g. 0.6 gives 0.6 * globalScale.
		gameObject.setScale (scale * this.globalScale);
		gameObject.setPosition (pos);
		this.gameObject.addChild (gameObject);
	}
	//绘制琶音
	void drawArpeggio()
	{
		int noteLength;
		NoteRender noteRender;

		NoteRender[] noteRenderArr = this.beatRender.noteRenderLinearArr;
		// The loop runs up to beatRender.length - 1 over the linear array, so that array must hold
		// at least length notes.
		noteLength = this.beatRender.length;

		// Only chords of two or more notes get an arpeggio line.
		if (this.beatRender.upArpeggio != 0 || this.beatRender.downArpeggio != 0) {
			if (noteLength > 1) {
				Sprite arpeggioSprite;
				GameObject arpeggioPanel;

				Rect arpeggioSpriteRect;

				float frontOffsetWidth;
				float offsetY;
				float offsetHeight;
				float beatCenterY;
				float scaleY;

				float frontInflexionWidth = 0f;

				arpeggioSprite = this.spriteSet.arpeggio;
				arpeggioSpriteRect = arpeggioSprite.rect;
				MusicNotationConfig.reScaleRectSize (ref arpeggioSpriteRect);

				// Finds the widest accidental in the chord, scaled by globalScale, so the line can
				// sit left of all accidentals.
				for (int i = 0; i < noteLength; i++) {
					noteRender = noteRenderArr [i];
					if (noteRender.isAsc1 == 1) {
						if (frontInflexionWidth < this.spriteSet.inflexionAsc.rect.width * this.globalScale) {
							frontInflexionWidth = this.spriteSet.inflexionAsc.rect.width * this.globalScale;
						}
					} else if (noteRender.isDesc1 == 1) {
						if (frontInflexionWidth < this.spriteSet.inflexionDesc.rect.width * this.globalScale) {
							frontInflexionWidth = this.spriteSet.inflexionDesc.rect.width * this.globalScale;
						}
					} else if (noteRender.isReset1 == 1) {
						if (frontInflexionWidth < this.spriteSet.inflexionReset.rect.width * this.globalScale) {
							frontInflexionWidth = this.spriteSet.inflexionReset.rect.width * this.globalScale;
						}
					}

				}

				//绘制虚线

				frontOffsetWidth = -arpeggioSpriteRect.width/2f - frontInflexionWidth - 5;

				// The line's centre x is half its own width, plus the widest accidental, plus 5
				// more units left of the head.
				float maxOffsetY;
				float minOffsetY;

				// The vertical span runs from the first note to the last, with each end pushed out
				// by half a space whatever their order. E.g. indices 2 and 10 with spaceHeight 10
				// give 5 to 55: height 50, centre 30.
				minOffsetY = this.beatRender.noteRenderLinearArr [0].positionIndex / 2f * this.spaceHeight;
				maxOffsetY = this.beatRender.noteRenderLinearArr [this.beatRender.length-1].positionIndex/2f * this.spaceHeight;
				if (minOffsetY > maxOffsetY) {
					minOffsetY += this.spaceHeight/2;
					maxOffsetY -= this.spaceHeight/2;
				} else {
					minOffsetY -= this.spaceHeight/2;
					maxOffsetY += this.spaceHeight/2;
				}

				offsetHeight = Math.Abs(minOffsetY - maxOffsetY);
				offsetY = (minOffsetY + maxOffsetY)/2f;

				scaleY = offsetHeight / arpeggioSpriteRect.height;

				arpeggioPanel = this.spriteNode.createWithSpriteFrame (arpeggioSprite, true);
				arpeggioPanel.setAnchorPoint (new Vector2(0.5f, 0.5f));
				arpeggioPanel.setPosition (new Vector2(frontOffsetWidth, offsetY));
				// The height is set on the content with the Tiled image type, so the sprite
				// repeats along the height instead of stretching.
				arpeggioPanel.setContentSizeY (offsetHeight);
				arpeggioPanel.setSkewImageType(UnityEngine.UI.Image.Type.Tiled);
				this.gameObject.addChild (arpeggioPanel);
			}
		}
	}

	//绘制滑指
	void drawSlide()
	{
		// Beats with no notes draw no slides.
		if (this.beatRender.length > 0) {
			int noteLength = 0;

			NoteRender[] noteRenderArr;

			noteRenderArr = this.beatRender.noteRenderLinearArr;
			noteLength = noteRenderArr.Length;

			for (int i = 0; i < noteLength; i++) {
				// Each note with a nonzero slide value draws its own line.
				if (noteRenderArr [i].slide != 0) {
					int slideType = noteRenderArr [i].slide;
					int positionIndex = noteRenderArr [i].positionIndex;
					int toPositionIndex = int.MinValue;

					// Types above 2 are drawn within this beat; types 1 and 2 need a target note
					// in the next beat.
					if (slideType > 2) {
						this._drawSlide (slideType, positionIndex, toPositionIndex);
					} else {
						//查找下一小节
						if (this.beatRender.beatRenderIndex + 1 < this.beatCount) {
							NoteRender[] nextNoteRenderArr = this.beatRenderArr [this.beatRender.beatRenderIndex + 1].noteRenderLinearArr;
							int minDuration = int.MaxValue;
							int nextLength = nextNoteRenderArr.Length;
							for (int j = 0; j < nextLength; j++) {
								if (Math.Abs (positionIndex - nextNoteRenderArr [j].positionIndex) < minDuration) {
									minDuration = Math.Abs (positionIndex - nextNoteRenderArr [j].positionIndex);
									toPositionIndex = nextNoteRenderArr [j].positionIndex;
								}
							}
						}
						if (toPositionIndex != int.MinValue) {
							this._drawSlide (slideType, positionIndex, toPositionIndex);
						}
					}
				}
			}
		}
	}
	//绘制滑指
	void _drawSlide(int slideType, int positionIndex, int toPositionIndex)
	{
		Vector2 fromPos = Vector2.zero;
		Vector2 toPos = Vector2.zero;
		float offsetX = 0;
		float deltaX;
		float deltaY;
		float tanDegree;
		float angle;

		float pitch = 5f;
		float noteHeadWidth = this.spriteSet.noteHeadWhole.rect.width * this.globalScale;

		// Types 1 and 2 run from just past this head to just before the next beat's offset, ending
		// at the target note's height.
		if (slideType == 1 || slideType == 2) {
			//上下滑音的时候需要计算下一小节的坐标
			fromPos.x = this.beatRender.beatOffsetWidth + noteHeadWidth + pitch;
			// Reads the next beat without a bounds check, so types 1 and 2 must only come here
			// when a next beat exists; drawSlide checks beatCount first.
			toPos.x = this.beatRenderArr [this.beatRender.beatRenderIndex + 1].beatOffsetWidth- pitch;

			fromPos.y = positionIndex * this.spaceHeight / 2f;
			toPos.y = toPositionIndex * this.spaceHeight / 2f;
			offsetX = noteHeadWidth+ pitch;
		} else if (slideType == 4  || slideType == 8) {
			fromPos.x = this.beatRender.beatOffsetWidth - this.stemWidth - pitch - noteHeadWidth;
			toPos.x = this.beatRender.beatOffsetWidth - this.stemWidth - pitch;

			fromPos.y = (positionIndex + (slideType == 4 ? 2 : -2))* this.spaceHeight / 2f;
			toPos.y = positionIndex* this.spaceHeight / 2f;
			offsetX = -this.stemWidth - pitch - noteHeadWidth;

		} else if (slideType == 16 || slideType == 32) {
			fromPos.x = this.beatRender.beatOffsetWidth + noteHeadWidth + pitch;
			toPos.x = this.beatRender.beatOffsetWidth + noteHeadWidth + noteHeadWidth + pitch;

			fromPos.y = positionIndex * this.spaceHeight / 2f;
			toPos.y = (positionIndex + (slideType == 16 ? 2 : -2))* this.spaceHeight / 2f;
			offsetX = noteHeadWidth + pitch;
		}

		// Only the difference between the two points is used, so the beatOffsetWidth in both
		// cancels out. For type 16 with noteHeadWidth 12 and spaceHeight 10: deltaX 12, deltaY 10,
		// angle = atan(10/12) ≈ 39.8 degrees, width ≈ 15.6.
		deltaX = toPos.x - fromPos.x;
		deltaY = toPos.y - fromPos.y;
		tanDegree = deltaY / deltaX;
		angle = (float)Math.Atan (tanDegree) / (float)Math.PI * 180f;
		float width = (float)Math.Sqrt (deltaX * deltaX + deltaY * deltaY);
		GameObject line = this.spriteNode.createWithSpriteFrame (this.spriteSet.unit44, true);
		line.setContentSizeX (width);
		line.setContentSizeY (2f);
		// The line is 2 units thick, pivots at its top-left corner, is rotated about z by that
		// angle and starts at offsetX in the node's local space.
		line.setAnchorPoint (new Vector2(0f, 1f));
		line.setRotation(new Vector3(0f, 0f, angle));
		line.setPosition (new Vector2(offsetX, fromPos.y));
		this.gameObject.addChild (line);
	}
	//绘制giao
	void drawGhost()
	{
        if (this.beatRender.length > 0) {
            int noteLength = 0;
            float noteHeadWidth = this.spriteSet.noteHeadWhole.rect.width * this.globalScale;
            NoteRender[] noteRenderArr;
            NoteRender noteRender;

            noteRenderArr = this.beatRender.noteRenderLinearArr;
            noteLength = noteRenderArr.Length;
            // Each ghost note gets a left and a right bracket at its own height.
            for (int j = 0; j < noteLength; j++) {
                noteRender = noteRenderArr[j];
                int noteRenderDirection = noteRender.direction;
                // The first note's shift is forced to 0, so only later notes with direction 1 or
                // -1 move their brackets by one head width.
                if (j == 0) {
                    noteRenderDirection = 0;
                }
                if (noteRender.isGhost != 0) {
                    Vector2 ghostPos;
                    ghostPos.y = noteRender.positionIndex * this.spaceHeight / 2f;
                    for (int i = 0; i < 2; i++) {
                        Sprite ghostSprite = this.spriteSet.ghostL;
                        // The left bracket sits at -stemWidth; the right one sits one head plus
                        // three stem widths out, e.g. 12 + 6 = 18.
                        if (i == 0) {
                            ghostPos.x = -this.stemWidth;
                        } else {
                            ghostPos.x = noteHeadWidth + this.stemWidth * 3f;
                            ghostSprite = this.spriteSet.ghostR;
                        }
                        if (noteRenderDirection == 1) {
                            ghostPos.x -= noteHeadWidth;
                        } else if (noteRenderDirection == -1) {
                            ghostPos.x += noteHeadWidth;
                        }

                        GameObject ghostPanel = this.spriteNode.createWithSpriteFrame(ghostSprite, true);
                        ghostPanel.setAnchorPoint(new Vector2(0.5f, 0.5f));
                        ghostPanel.setPosition(ghostPos);
                        // Brackets use a fixed 0.8 scale, not globalScale.
                        ghostPanel.setScale(0.8f);
                        this.gameObject.addChild(ghostPanel);
                    }
                }
            }
        }
	}
	/*绘制击弦*/
	void drawTapping()
	{
        // Only non-empty beats flagged as tapping get a mark. The plus stands with its bottom at
        // the highest of startY, endY and 4 * spaceHeight, centred on half the unscaled head
        // width.
        if (this.beatRender.isEmpty != 1 && this.beatRender.isTapping == 1) {
            Vector2 pos;
            pos.x = this.spriteSet.noteHeadWhole.rect.width / 2f;
            pos.y = Math.Max(Math.Max(this.beatRender.startY, this.beatRender.endY), this.spaceHeight * 4f);

            GameObject tappingPanel = this.spriteNode.createWithSpriteFrame(this.spriteSet.plus, true);
            tappingPanel.setAnchorPoint(new Vector2(0.5f, 0f));
            tappingPanel.setPosition(pos);
            tappingPanel.setScale(0.8f);
            this.gameObject.addChild(tappingPanel);
        }
	}

	//绘制震音
	void drawTremoloPicking()
	{
		if (this.beatRender.length > 0) {
			int noteLength = 0;

			NoteRender[] noteRenderArr;

			noteRenderArr = this.beatRender.noteRenderLinearArr;
			noteLength = noteRenderArr.Length;

			int beatRenderDirection = this.beatRender.direction;
			int beatRenderIsTremoloPicking = 0;

			// The first note with a nonzero value decides the mark for the whole beat.
			for (int i = 0; i < noteLength; i++) {
				if (noteRenderArr [i].isTremoloPicking != 0) {
					beatRenderIsTremoloPicking = noteRenderArr [i].isTremoloPicking;
					break;
				}
			}

			if (beatRenderIsTremoloPicking != 0) {
				Sprite tremoloSprite = this.spriteSet.tremolo1;
				Vector2 pos;
				float noteRenderWidth = this.spriteSet.noteHeadWhole.rect.width * this.globalScale;
				// The mark goes on the stem side. For positive direction it sits 1.75 spaces above
				// the highest note, e.g. maxPositionIndex 6 with spaceHeight 10 gives 30 + 17.5 =
				// 47.5; otherwise it sits the same distance below the lowest note.
				if (beatRenderDirection > 0) {
					pos.x = noteRenderWidth;
					pos.y = this.beatRender.maxPositionIndex * this.spaceHeight / 2f + this.spaceHeight * 3.5f / 2f;
				} else {
					pos.x = this.stemWidth;
					pos.y = this.beatRender.minPositionIndex * this.spaceHeight / 2f - this.spaceHeight * 3.5f / 2f;
				}
				// Duration 1 centres the mark over the head.
				if (this.beatRender.duration == 1) {
					pos.x = noteRenderWidth / 2;
				}
				// Values 8, 16 and 32 pick tremolo1, tremolo2 and tremolo3; any other nonzero
				// value keeps tremolo1.
				if (beatRenderIsTremoloPicking == 8) {
					tremoloSprite = this.spriteSet.tremolo1;
				} else if (beatRenderIsTremoloPicking == 16) {
					tremoloSprite = this.spriteSet.tremolo2;
				} else if (beatRenderIsTremoloPicking == 32) {
					tremoloSprite = this.spriteSet.tremolo3;
				}

				GameObject tremoloPanel = this.spriteNode.createWithSpriteFrame(tremoloSprite, true);
				tremoloPanel.setAnchorPoint(new Vector2(0.5f, 0.5f));
				tremoloPanel.setPosition(new Vector2(pos.x, pos.y));
				tremoloPanel.setScale(0.8f * this.globalScale);
				this.gameObject.addChild(tremoloPanel);
			}
		}
	}
	/*绘制GraceRender*/
	void drawGraceRender()
	{
		/*前倚或者后倚*/
		int lean;

		BeatRender1 graceBeatRender;

		//间隔
		float gap;

		UnityEngine.Object sprite;

		NoteRender note_render;

		// Grace notes are drawn only when graceRender has a nonzero length.
		if (this.beatRender.graceRender.length == 0) {
			return;
		}

		//计算前倚或者后倚
		lean = 0;
		// lean comes from the last note whose own graceRender has a nonzero duration, and stays 0
		// if no note has one.
		for (int i = 0; i < this.beatRender.noteRenderLinearArr.Length; i++) {
			if (this.beatRender.noteRenderLinearArr [i].graceRender.duration != 0) {
				lean = this.beatRender.noteRenderLinearArr [i].graceRender.transition;
			}
		}

		graceBeatRender = this.beatRender.graceRender;

		// gap, half of globalScale, is the scale of every grace sprite and also a factor on grace
		// offsets.
		gap = 0.5f * this.globalScale;

		sprite = null;

		NoteRender[] array_note_render;

		array_note_render = graceBeatRender.noteRenderLinearArr;
		if (array_note_render == null) {
			return;
		}
		int length = array_note_render.Length;

		int note_index;

		//headWidth
		float headWidth;
		float beatRightX;
		//headSprite
		Sprite headSprite;

		headWidth = this.spriteSet.noteHeadWhole.rect.width * this.globalScale;

		// lean 0 places the grace group one head left of the beat; any other value places it one
		// head before the beat's right edge.
		if (lean == 0) {
			//前倚
			beatRightX = -headWidth;
		} else {
			//后倚
			beatRightX = this.beatRender.beatWidth - headWidth;
		}

		if (array_note_render.Length > 0) {
			for (note_index = 0; note_index < length; note_index++) {
				
				Vector2 position;
				position = new Vector2 ();

				note_render = array_note_render [note_index];
				int positionIndex = note_render.positionIndex;
				int direction = note_render.direction;
				position.x = beatRightX;
				position.y = positionIndex * this.spaceHeight / 2f;
				// Shifted grace heads move by half-scaled head widths; a right shift also adds
				// stemWidth.
				if (direction == 1) {
					position.x -= headWidth * gap;
				} else if (direction == -1) {
					position.x += headWidth * gap + this.stemWidth;
				} else if (graceBeatRender.direction > 0) {
					position.x += 0f;
				}
				if (graceBeatRender.duration == 1) {
					headSprite = this.spriteSet.noteHeadWhole;
				} else if (graceBeatRender.duration == 2) {
					headSprite = this.spriteSet.noteHeadHalf;
				} else {
					headSprite = this.spriteSet.noteHeadQuarter;
				}
				GameObject gameObject = this.spriteNode.createWithSpriteFrame (headSprite, true);
				gameObject.setAnchorPoint (new Vector2(0f, .5f));
				gameObject.setPosition (position);
				gameObject.setScale (gap);
				this.gameObject.addChild (gameObject);
			}

			// Grace stems, slashes and flags are drawn only for durations above 1.
			if (graceBeatRender.duration > 1) {
				Vector2 stemPos = Vector2.zero;
				float stemHeight;
				int objDirection = graceBeatRender.direction;
				Sprite sprite2 = this.spriteSet.unit44;
				float minY;
				float maxY;
				float argX;


				// Recomputes startY and endY from the grace notes and writes them back onto
				// graceBeatRender; the curve below reads these values. With positive direction the
				// stem starts at the lowest note and ends 2 spaces above the highest, e.g. indices
				// 2 and 6 with spaceHeight 10 give 10 and 50.
				if (objDirection > 0) {
					int minPostionIndex = int.MaxValue;
					int maxPostionIndex = int.MinValue;
					for (int i = 0; i < length; i++) {
						NoteRender current_render = array_note_render [i];
						if (i == 0) {
							minPostionIndex = current_render.positionIndex;
							maxPostionIndex = current_render.positionIndex;
						}

						minPostionIndex = Math.Min (minPostionIndex, current_render.positionIndex);
						maxPostionIndex = Math.Max (maxPostionIndex, current_render.positionIndex);
					}
					graceBeatRender.startY = minPostionIndex * this.spaceHeight / 2f;
					graceBeatRender.endY = maxPostionIndex * this.spaceHeight / 2f + this.spaceHeight * 2f;
				} else {
					// Otherwise the stem starts at the highest note and ends 2 spaces below the
					// lowest.
					int maxPostionIndex = int.MinValue;
					int minPostionIndex = int.MaxValue;
					for (int i = 0; i < length; i++) {
						NoteRender current_render = array_note_render [i];
						if (i == 0) {
							maxPostionIndex = current_render.positionIndex;
							minPostionIndex = current_render.positionIndex;
						}
						maxPostionIndex = Math.Max (maxPostionIndex, current_render.positionIndex);
						minPostionIndex = Math.Min (minPostionIndex, current_render.positionIndex);
					}
					graceBeatRender.startY = maxPostionIndex * this.spaceHeight / 2f;
					graceBeatRender.endY = minPostionIndex * this.spaceHeight / 2f - this.spaceHeight * 2f;
				}

				minY = graceBeatRender.startY;
				maxY = graceBeatRender.endY;

				stemHeight = Math.Abs(minY - maxY);
				// With positive direction the stem goes to the right of a half-scaled head;
				// otherwise it goes stemWidth past the group's x. In both cases it grows upward
				// from its lower end.
				if (objDirection > 0) {
					argX = beatRightX + headWidth * gap;
					stemPos.x = argX - this.stemWidth + headWidth * gap;
					stemPos.y = minY;
				} else {
					argX = beatRightX + this.stemWidth;
					stemPos.x = argX;
					stemPos.y = maxY;
				}

				GameObject stemPanel = this.spriteNode.createWithSpriteFrame (sprite2, true);
				stemPanel.setContentSize (new Vector2(this.stemWidth, stemHeight));
				stemPanel.setAnchorPoint (new Vector2(0.5f, 0f));
				stemPanel.setPosition (stemPos);
				this.gameObject.addChild (stemPanel);

				//绘制tag
				Vector2 tagPos = Vector2.zero;
				Vector2 prev_tag = Vector2.zero;
				Vector2 linePos;
				// The slash across the grace stem runs between tagPos and prev_tag, one head width
				// apart, with each end half a space inside the stem's ends.
				if (objDirection < 0) {
					tagPos.x = beatRightX - headWidth * gap - this.stemWidth;
					prev_tag.x = tagPos.x + headWidth;


					tagPos.y = minY - this.spaceHeight/2f;
					prev_tag.y = maxY + this.spaceHeight/2f;
					linePos = tagPos;
				} else {
					tagPos.x = beatRightX + this.stemWidth + headWidth;
					prev_tag.x = beatRightX + this.stemWidth;

					tagPos.y = maxY - this.spaceHeight/2f;
					prev_tag.y = minY + this.spaceHeight/2f;
					linePos = new Vector2(prev_tag.x - headWidth * gap, prev_tag.y);
				}


				float deltaX;
				float deltaY;
				float tanDegree;
				float angle;


				// Angle and length are computed as in _drawSlide: atan of deltaY / deltaX in
				// degrees, and the hypotenuse.
				deltaX = prev_tag.x - tagPos.x;
				deltaY = prev_tag.y - tagPos.y;
				tanDegree = deltaY / deltaX;
				angle = (float)Math.Atan (tanDegree) / (float)Math.PI * 180f;
				float width = (float)Math.Sqrt (deltaX * deltaX + deltaY * deltaY);
				GameObject line = this.spriteNode.createWithSpriteFrame (this.spriteSet.unit44, true);
				line.setContentSizeX (width);
				line.setContentSizeY (2f);
				line.setAnchorPoint (new Vector2(0f, 1f));
				line.setRotation(new Vector3(0f, 0f, angle));
				line.setPosition (linePos);
				this.gameObject.addChild (line);
                // Grace flags follow the same choice and offsets as the main flag, but the sprite
                // rect is not rescaled and the flag is scaled by gap.
                if (graceBeatRender.duration > 4) {
                    Sprite beamSprite;
                    if (graceBeatRender.duration == 8) {
                        if (objDirection > 0) {
                            beamSprite = this.spriteSet.noteTailEighthDown;
                        } else {
                            beamSprite = this.spriteSet.noteTailEighthUp;
                        }
                    } else if (graceBeatRender.duration == 16) {
                        if (objDirection > 0) {
                            beamSprite = this.spriteSet.noteTailSixteenthDown;
                        } else {
                            beamSprite = this.spriteSet.noteTailSixteenthUp;
                        }
                    } else if (graceBeatRender.duration == 32) {
                        if (objDirection > 0) {
                            beamSprite = this.spriteSet.noteTailThirtySecondDown;
                        } else {
                            beamSprite = this.spriteSet.noteTailThirtySecondUp;
                        }
                    } else if (graceBeatRender.duration == 64) {
                        if (objDirection > 0) {
                            beamSprite = this.spriteSet.noteTailSixtyFourthDown;
                        } else {
                            beamSprite = this.spriteSet.noteTailSixtyFourthUp;
                        }
                    } else {
                        if (objDirection > 0) {
                            beamSprite = this.spriteSet.noteTail128Down;
                        } else {
                            beamSprite = this.spriteSet.noteTail128Up;
                        }
                    }
                    Rect beamRect = beamSprite.rect;
                    argX = 0f;

                    float offsetY = 0f;
                    // The flag height is multiplied by gap so the offset from endY matches the
                    // drawn size.
                    stemHeight = beamRect.height * gap;
                    //处理 32 分音符 ，64, 128
                    GameObject beamPanel = this.spriteNode.createWithSpriteFrame(beamSprite, true);
                    beamPanel.setAnchorPoint(new Vector2(0f, 0f));
                    float addY = 0f;
                    if (objDirection > 0) {
                        minY = graceBeatRender.endY - stemHeight;

                        if (graceBeatRender.duration == 32) {
                            addY = 0.75f * this.spaceHeight;
                        } else if (graceBeatRender.duration >= 64) {
                            addY = 1.5f * this.spaceHeight;
                        }

                        minY += addY;

                        argX = beatRightX + headWidth * gap * 2 - this.stemWidth;
                    } else {
                        if (graceBeatRender.duration == 32) {
                            addY = 0.75f * this.spaceHeight;
                        } else if (graceBeatRender.duration >= 64) {
                            addY = 1.5f * this.spaceHeight;
                        }

                        minY = graceBeatRender.endY;
                        minY -= addY;
                        argX = beatRightX + this.stemWidth;
                    }
                    beamPanel.setScale(gap);
                    beamPanel.setPosition(new Vector2(argX, minY));
                    this.gameObject.addChild(beamPanel);
                }
			}

			//绘制尾巴，这里就只绘制一个就OK

			Vector2 pendantLineStartPos;
			Vector2 pendantLineEndPos;
			float offsetHeight;
			float width_offset;
			int lineDirection;
			Sprite sprite3 = this.spriteSet.tile;

			float angleDegree = 0f;
			float angleDegreeD = 0f;
			/*前倚*/
			if (lean == 0) {
				// Before the beat, the curve starts over the grace heads and runs 1.5 head widths
				// right. It ends above the main beat's highest note when the grace direction is
				// negative, otherwise below its lowest note.
				int preDirection = graceBeatRender.direction;
				int tailDirection = this.beatRender.direction;
				lineDirection = preDirection;
				pendantLineStartPos.x = beatRightX + this.stemWidth + headWidth * gap / 2;
				width_offset = headWidth + headWidth / 2;
				if (preDirection < 0) {

					angleDegree = -180f;
					pendantLineStartPos.y = graceBeatRender.startY + this.spaceHeight / 2;
					pendantLineEndPos.y = this.beatRender.maxPositionIndex * this.spaceHeight / 2 + this.spaceHeight;
				} else {
					pendantLineStartPos.y = graceBeatRender.startY - this.spaceHeight / 2;
					pendantLineEndPos.y = this.beatRender.minPositionIndex * this.spaceHeight / 2 - this.spaceHeight / 2;
				}
			} 
			else {
				// After the beat, the curve starts at the main head and spans to the grace group's
				// x. It ends at the grace group's startY or endY, depending on both directions.
				int currentDirection = this.beatRender.direction;
				int preDirection = graceBeatRender.direction;
				lineDirection = currentDirection;
				pendantLineStartPos.x = this.stemWidth + headWidth / 2;
				width_offset = beatRightX - this.stemWidth;
				if (currentDirection < 0) {
					angleDegree = -180f;
					pendantLineStartPos.y = this.beatRender.startY + this.spaceHeight / 2;
					if (preDirection < 0) {
						pendantLineEndPos.y = graceBeatRender.startY + this.spaceHeight / 2;
					} else {
						pendantLineEndPos.y = graceBeatRender.endY;
					}
				} else {
					pendantLineStartPos.y = this.beatRender.startY - this.spaceHeight / 2;
					if (preDirection < 0) {
						pendantLineEndPos.y = graceBeatRender.endY - this.spaceHeight / 2;
					} else {
						pendantLineEndPos.y = graceBeatRender.startY - this.spaceHeight / 2;
					}
				}
			}
			// The z rotation is atan(height / width) in degrees, negated when lineDirection is
			// negative, which is also when the -180 x rotation flips the sprite. E.g. height 20
			// and width 18 give about 48 degrees.
			offsetHeight = pendantLineEndPos.y - pendantLineStartPos.y;
			float tagTanDegree = offsetHeight / width_offset;

			angleDegreeD = (float)Math.Atan (tagTanDegree) / (float)Math.PI * 180f;
			if (lineDirection < 0) {
				angleDegreeD = -angleDegreeD;
			}

			// The curve's length is the hypotenuse of width_offset and offsetHeight.
			float graceTailWidth = (float)Math.Sqrt (width_offset * width_offset + offsetHeight * offsetHeight);
			GameObject pendantPanel = this.spriteNode.createWithSpriteFrame (sprite3, true);
			pendantPanel.setAnchorPoint (new Vector2(0f, 1f));
			pendantPanel.setRotation (new Vector3(angleDegree, 0f, angleDegreeD));
			pendantPanel.setPosition (pendantLineStartPos);
			pendantPanel.setContentSizeX (graceTailWidth);
			this.gameObject.addChild (pendantPanel);

			//绘制升降记号
			float preInflexionWidth = 0;
			// Grace accidentals follow the main pass: left of the group by their gap-scaled width,
			// further left for shifted notes, and stacked when consecutive accidentals share an
			// index.
			int lastPos = -1;
			for (int j = 0; j < length; j++) {
				NoteRender noteRender = array_note_render[j];
				Vector2 inflexionPos;
				int noteRenderPositionIndex = noteRender.positionIndex;
				int noteRenderDirection = noteRender.direction;

				byte noteRenderIsAsc1 = noteRender.isAsc1;
				byte noteRenderIsDesc1 = noteRender.isDesc1;
				byte noteRenderIsReset1 = noteRender.isReset1;

				if (noteRenderIsAsc1 == 1 || noteRenderIsDesc1 == 1 || noteRenderIsReset1 == 1) {
					GameObject inflexionPanel;
					Sprite inflexionSprite;
					if (noteRenderIsAsc1 == 1) {
						inflexionSprite = this.spriteSet.inflexionAsc;
					} else if (noteRenderIsDesc1 == 1) {
						inflexionSprite = this.spriteSet.inflexionDesc;
					} else {
						inflexionSprite = this.spriteSet.inflexionReset;
					}

					Rect inflexionRect = inflexionSprite.rect;
					inflexionPos.x = beatRightX - inflexionRect.width* gap;
					inflexionPos.y = noteRenderPositionIndex / 2f * this.spaceHeight;

					if (noteRenderDirection == 1) {
						inflexionPos.x -= headWidth;
					}

					if (lastPos == noteRender.positionIndex) {
						preInflexionWidth += inflexionRect.width;
					} else {
						preInflexionWidth = 0f;
					}
					inflexionPos.x -= preInflexionWidth;

					lastPos = noteRender.positionIndex;

					float anchorY = 0.5f;
					if (noteRenderIsDesc1 == 1) {
						anchorY = 0f;
						inflexionPos.y -= this.spaceHeight / 2f;
					}

					inflexionPanel = this.spriteNode.createWithSpriteFrame(inflexionSprite, true);
					inflexionPanel.setAnchorPoint(new Vector2(0f, anchorY));
					inflexionPanel.setPosition(inflexionPos);
					inflexionPanel.setScale(gap);
					this.gameObject.addChild(inflexionPanel);
				}
			}
		}
	}
	/*绘制手指指法图*/
	void drawHandFlag()
	{
		// Fingering is drawn only for non-empty beats.
		if (this.beatRender.isEmpty == 0) {
			sbyte[] fingerArr;

			int noteLength = this.beatRender.noteRenderLinearArr.Length;
			// Holds one finger per note that has a fingerArr, packed from index 0; count gives how
			// many entries are valid.
			fingerArr = new sbyte[noteLength];
			for (int i = 0; i < noteLength; i++) {
				fingerArr [i] = -2;
			}
			int count = 0;
			for (int i = 0; i < noteLength; i++) {
				NoteRender noteRender = this.beatRender.noteRenderLinearArr [i];
				if (noteRender.fingerArr != null) {
					// A note uses its first finger entry unless that is -2, in which case its
					// second entry is taken.
					if (noteRender.fingerArr [0] != -2) {
						fingerArr [count] = noteRender.fingerArr [0];
					} else {
						fingerArr [count] = noteRender.fingerArr [1];
					}
					count++;
				}
			}
			float offsetStemWidth = 0f;

			Vector2 argPos;
			argPos.x = this.spriteSet.noteHeadWhole.rect.width * MusicNotationConfig.globalScale / 2f;
			// If any note is shifted left (direction 1), the labels move to half a stem width
			// instead of the head centre.
			for (int i = 0; i < noteLength; i++) {
				NoteRender noteRender = this.beatRender.noteRenderLinearArr [i];
				if (noteRender.direction == 1) {
					argPos.x = this.stemWidth / 2f;
				}
			}

			// On a combined track, labels go 5 units below the lower of startY, endY and 0, less
			// half a head, hanging from their top (anchor y 1). Otherwise they stand 5 units above
			// the higher of startY, endY and 4 spaces, plus half a head.
			if (this.isCombineTrack) {
				argPos.y = Math.Min (Math.Min (this.beatRender.startY, this.beatRender.endY) - this.spriteSet.noteHeadWhole.rect.height * MusicNotationConfig.globalScale / 2f, 0) - 5f;
				offsetStemWidth = 1f;
			} else {
				argPos.y = Math.Max (Math.Max (this.beatRender.startY, this.beatRender.endY) + this.spriteSet.noteHeadWhole.rect.height * MusicNotationConfig.globalScale / 2f, this.spaceHeight * 4f) + 5f;
			}
			for (int i = 0; i < count; i += 1) {
				// The sprite key is the finger value plus one as text, e.g. finger 0 looks up "1".
				// Combined tracks read the fingers in reverse, so stacking downward keeps the same
				// top-to-bottom order as stacking upward.
				string spriteName = (fingerArr [i]+1).ToString ();
				if (this.isCombineTrack) {
					spriteName = (fingerArr [count - i - 1]+1).ToString ();
				}
				GameObject sprite = this.spriteNode.createWithSpriteFrame (this.spriteSet.indexSpriteMap[spriteName], true);
                sprite.setAnchorsPoint(new Vector2(0f, offsetStemWidth));
				sprite.setAnchorPoint (new Vector2(.5f, offsetStemWidth));
				sprite.setScale (0.5f);
				sprite.setPosition (argPos);
                this.gameObject.addChild(sprite);
				// Each label advances by half its sprite's height plus 2, matching the 0.5 scale.
				if (this.isCombineTrack) {
					argPos.y -= this.spriteSet.indexSpriteMap[spriteName].rect.height * 0.5f + 2f;
				} else {
					argPos.y += this.spriteSet.indexSpriteMap[spriteName].rect.height * 0.5f + 2f;
				}
			}
		}
	}
	/*绘制动态符号*/
	void drawDynamic()
	{
		int preDynamicInt; 

		Sprite dynamicSprite;
		GameObject dynamic;

		// Empty beats draw no dynamic.
		if (this.beatRender.isEmpty == 1) {
			return;
		}

		// The first note's dynamic stands for the whole beat.
		preDynamicInt = this.beatRender.noteRenderLinearArr [0].dynamic;
		// Walks back to the nearest non-empty beat: an equal dynamic there suppresses the mark,
		// and a different one lets it draw. With no earlier non-empty beat, the mark is always
		// drawn.
		if (this.beatRender.beatRenderIndex != 0) {
			for (int i = this.beatRender.beatRenderIndex - 1; i >= 0; i--) {
				BeatRender preBeatRender = this.beatRenderArr [i];
				if (preBeatRender.isEmpty == 0) {
					int preDynamic = preBeatRender.noteRenderLinearArr [0].dynamic;
					if (preDynamic == preDynamicInt) {
						return;
					}
					break;
				}
			}
		}

		Debug.Log ("beatIndex =" + this.beatRender.beatRenderIndex + "  ,dynamic = " + preDynamicInt);
		// Codes 1 to 8 pick dynamic_ppp through dynamic_fff; any other value falls back to the
		// dynamic_mf sprite.
		switch (preDynamicInt) {
		case 1:
			dynamicSprite = this.spriteSet.dynamic_ppp;
			break;
		case 2:
			dynamicSprite = this.spriteSet.dynamic_pp;
			break;
		case 3:
			dynamicSprite = this.spriteSet.dynamic_p;
			break;
		case 4:
			dynamicSprite = this.spriteSet.dynamic_mp;
			break;
		case 5:
			dynamicSprite = this.spriteSet.dynamic_mf;
			break;
		case 6:
			dynamicSprite = this.spriteSet.dynamic_f;
			break;
		case 7:
			dynamicSprite = this.spriteSet.dynamic_ff;
			break;
		case 8:
			dynamicSprite = this.spriteSet.dynamic_fff;
			break;
		default:
			dynamicSprite = this.spriteSet.dynamic_mf;
			break;
		}
		dynamic = this.spriteNode.createWithSpriteFrame (dynamicSprite, true);
		dynamic.setAnchorsPoint (new Vector2(0f, 1f));
		dynamic.setAnchorPoint (new Vector2(0f ,1f));
		// The mark is placed at a fixed 50 units below the node's origin, hanging from its
		// top-left corner.
		dynamic.setPosition (new Vector2(0f, -50f));
		this.gameObject.addChild (dynamic);
	}
}
