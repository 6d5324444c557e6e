/*
 * Builds one measure of a staff as a pooled node full of sprite children: barlines, the measure
 * number, beams, tuplet brackets, and the time signature, key signature and clef when they change.
 * initMeasureNode must run first, because it fetches the pooled GameObject and places it at the
 * measure's x offset; every draw step then adds children to that object. drawMeasureNode fixes the
 * drawing order, and the order matters: drawTimeSignature stores timeSignatureWidth,
 * drawKeySignature reads it and stores keySignatureWidth, and drawClef reads both. Beats are read
 * from beatRenderArr at the measure's beatOffsetLength, and the previous entry in measureRenderArr
 * decides whether a signature or clef changed.
 */
using UnityEngine;
using MyUI;

/// <summary>
/// Holds the layout inputs for one measure. Set the public fields and measureRender before calling
/// initMeasureNode and then drawMeasureNode.
/// </summary>
public class MNMeasureNode : CCNode {

	// 和line相关的参数
	public float spaceHeight; 	// 每一行五线谱的间隔行数
	public float cursorOffsetWidth;	// 每一行第一个小节与左边竖线间隔的距离

	// 和note相关的参数
	public float baseNoteWidth;
	public float stemWidth = 2;    // 即符干的宽度

	// 一些全局参数
	private float globalScale = MusicNotationConfig.globalScale;

	// 展示图片的精灵及其时值
	public GameObject spriteNode;
	/// <summary>
	/// Supplies every sprite drawn here: unit44 serves as a plain rectangle for barlines, beams,
	/// tuplet lines and masks; the others are note heads, clefs, accidentals and digit maps.
	/// </summary>
	public MNSpriteSet spriteSet;

	// 谱号变化时使用
	public int curCelf;

	// 存储当前小节信息
	public ZenriRen.BeatRender[] beatRenderArr;
	/// <summary>
	/// beatRenderArr holds more beats than this measure: each lookup adds
	/// measureRender.beatOffsetLength to a beat index that counts from the start of the measure.
	/// </summary>
	public int              beatCount;

	/// <summary>
	/// Must be set before initMeasureNode, which reads its offset and index.
	/// </summary>
	public ZenriRen.MeasureRender  measureRender;

	// 存储当前节点所属那一行乐谱的信息
	public ZenriRen.MeasureRender[] measureRenderArr ;
	/// <summary>
	/// Compared with measureRender.measureRenderIndex to find the last measure, which gets a
	/// closing barline.
	/// </summary>
	public int measureCount;

	// 一些参数
	public int headNum;
	/// <summary>
	/// Both widths are written only while drawing measure index 0. They then hold the leftward room
	/// that the key signature and the clef must leave.
	/// </summary>
	private float    timeSignatureWidth;    // 存储拍号的标准宽度 
	private float    keySignatureWidth;    // 存储调号的标准宽度 

	/// <summary>
	/// Gets the node's GameObject from the pool and places it with a bottom-left anchor. For
	/// example, measureOffsetWidth 300 and cursorOffsetWidth 40 give x = 340 and y = 0, so every
	/// child coordinate below is relative to the measure's bottom staff line.
	/// </summary>
	public void initMeasureNode() {

		// 设置CCNode的一些属性
		float ccNodeX = 0;

		ccNodeX = this.measureRender.measureOffsetWidth + this.cursorOffsetWidth;

		// This replaces gameObject, so it must run before any draw method adds children.
		this.gameObject = ObjectPool.getInstance()["ccNode"] as GameObject;
		this.gameObject.name = "ccNode-" + this.measureRender.measureRenderIndex.ToString();

		// 设置锚点
		this.gameObject.setAnchorPoint(new Vector2(0, 0));
		this.gameObject.setPosition(new Vector2(ccNodeX, 0));
	}

	/// <summary>
	/// x1 is the left edge used for the barline, number and clef; x2 is where the time signature
	/// goes. The last three calls must stay in this order, because each later call reads the widths
	/// stored by the one before it.
	/// </summary>
	public void drawMeasureNode(float x1, float x2) { 

		// 绘制小节分割线
		drawSplit(x1);
		// 绘制小节序号
		drawMeasureRenderIndex(x1);
		// 绘制符杠
		drawNoteBar();
		// 绘制连音线
		drawTuplet();
		// 绘制其它信息（拍号、调号、谱号）
		drawTimeSignature(x2);
		drawKeySignature();
		drawClef(x1);
	}

	// 绘制小节分割线
	float drawSplit(float x) {

		// 绘制第一根竖线
		GameObject splitFirstSprite = null;
		// Five staff lines span four spaces, so a barline is 4 * spaceHeight tall, 1 unit wide and
		// anchored at its bottom center.
		float unitHeight = this.spaceHeight * 4;
		float splitSecondX = 0;
		float splitFirstHeight = 0;

		splitFirstSprite = this.spriteNode.createWithSpriteFrame(this.spriteSet.unit44);
		splitSecondX = 0;
		splitFirstSprite.setAnchorPoint(new Vector2(0.5f, 0f));
		splitFirstSprite.setContentSize(new Vector2(1, unitHeight));
		splitFirstSprite.setColor(Color.black);

		splitFirstSprite.setPosition(new Vector2(x, 0));
		gameObject.addChild(splitFirstSprite);


		/* 绘制第二根竖线  split-second*/
		if (this.measureRender.measureRenderIndex == this.measureCount - 1) {
			// 是最后一小节的话
			splitFirstSprite = this.spriteNode.createWithSpriteFrame(this.spriteSet.unit44);

			splitSecondX = this.measureRender.measureWidth;
			splitFirstSprite.setAnchorPoint(new Vector2(0.5f, 0));
			splitFirstSprite.setContentSize(new Vector2(1, unitHeight));
			splitFirstSprite.setPosition(new Vector2(splitSecondX, 0));
			splitFirstSprite.setColor(Color.black);
			gameObject.addChild(splitFirstSprite);
		}

		// splitFirstHeight is never changed, so the result is always 0, and drawMeasureNode does
		// not use it.
		return splitFirstHeight;
	}

	// 绘制符杠
	void drawNoteBar() {

		int[] rhythmGroupArr = null;

		int rhythmGroupLength;
		int curGroupIndex = 0;

		// groupArr lists how many consecutive beats share a beam, in order; groupLength is how
		// many of its entries are used.
		rhythmGroupArr = this.measureRender.parseInfor.groupArr;
		rhythmGroupLength = this.measureRender.parseInfor.groupLength;

		// The running index moves past every group, including single beats that get no beam. For
		// example, groupArr {2,1,3} with beatOffsetLength 10 calls drawGroup(10,2), skips beat 12,
		// then calls drawGroup(13,3).
		for (int i = 0; i < rhythmGroupLength; i++) {
			int groupLength;
			groupLength = rhythmGroupArr[i];
			if (groupLength > 1) {
				// 对于符杠长度大于1才有绘制符杠的必要
				drawGroup(curGroupIndex + this.measureRender.beatOffsetLength, groupLength);
			}
			curGroupIndex += groupLength;
		}
	}


	/// <summary>
	/// Draws the main beam across beats index..index+length-1, then extra beams for the shorter
	/// notes. The first beat's direction is used for the whole group: positive means stems up, with
	/// the stem on the head's right edge.
	/// </summary>
	void drawGroup(int index, int length) { // 绘制符杠
		/* 记录变量 */ 

		int direction = this.beatRenderArr[index].direction;

		float startX = 0;
		float startY = 0;
		float endX = 0;
		float endY = 0;

		float barHeight = this.spaceHeight;

		float curWidth = 0;
		float curHeight = 0;

		Vector2 barPosition = new Vector2();

		// Duration threshold for the next beam level. It doubles on each pass: 16, 32, 64, 128.
		int fourSpaceBarHeight = 16;

		GameObject g_barItem = this.spriteNode.createWithSpriteFrame(this.spriteSet.unit44);

		float scaleX = 1;

		Sprite quarterNoteSprite = this.spriteSet.noteHeadQuarter;

		// The note head's width, used as the length of a stub beam on a beat that has no beamed
		// neighbour.
		float quarterNoteHeightDiff = quarterNoteSprite.rect.width * globalScale;

		float baseNoteWidth = this.spriteSet.noteHeadQuarter.rect.width * globalScale;

		// Stem-up stems sit at the head's right edge minus the stem width; stem-down stems sit at
		// the head's left x.
		if (direction > 0) {
			startX = this.beatRenderArr[index].beatOffsetMeasureWidth + baseNoteWidth - this.stemWidth;
			endX = this.beatRenderArr[index + length - 1].beatOffsetMeasureWidth + baseNoteWidth - this.stemWidth;
		} else {
			startX = this.beatRenderArr[index].beatOffsetMeasureWidth;
			endX = this.beatRenderArr[index + length - 1].beatOffsetMeasureWidth;
		}
		startY = this.beatRenderArr[index].endY;
		endY = this.beatRenderArr[index + length - 1].endY;

		// The beam slope comes from the first and last stem ends; endY is where each stem ends. If
		// both stems share one x, the divisor is zero.
		float kX = (endY - startY) / (endX - startX);
		float barWidth = endX - startX + this.stemWidth;
		float barHeightDiff = barWidth * kX;
		// The length is the hypotenuse over the widened run. For example, startX 10, endX 50,
		// startY 100, endY 90 and stemWidth 2 give kX = -0.25, barWidth 42, rise -10.5 and length
		// about 43.3.
		float barLength = Mathf.Sqrt(barWidth * barWidth + barHeightDiff * barHeightDiff);
		curWidth = barLength / scaleX;
		curHeight = this.spaceHeight / 2 / scaleX;

		// The rotated beam is anchored at its left middle, so x is the stem midpoint moved back by
		// half the beam length and forward by half a stem.
		barPosition.x = (startX + endX + this.stemWidth) / 2 - barLength /2 + this.stemWidth / 2;
		barPosition.y = (startY + endY) / 2;

		g_barItem.setPosition(barPosition);
		g_barItem.setContentSize(new Vector2(curWidth, curHeight));
		g_barItem.setAnchorPoint(new Vector2(0 , 0.5f));

		// setRotation takes degrees, so the atan slope is converted from radians.
		float rotationRadius = (float)System.Math.Atan(kX);
		float rotationAngle = (float)(rotationRadius / System.Math.PI * 180);

		g_barItem.setRotation(new Vector3(0, 0, rotationAngle));

		// On a sloped beam, the top or bottom edge is sheared by height times slope, and y moves
		// by half the rise, so the ends line up with the vertical stems.
		if (kX != 0) {
			UISkewImage skewImage = g_barItem.GetComponent<UISkewImage>();
			float skewAmount = curHeight / 2 * kX * 2;
			if (kX > 0) {
				skewImage.OffsetLeftTop = new Vector3(skewAmount, 0, 0);
				skewImage.OffsetRightTop = new Vector3(skewAmount, 0, 0);
				g_barItem.setPositionY(barPosition.y -= System.Math.Abs(startY - endY) / 2);
			} else {
				skewImage.OffsetLeftBottom = new Vector3(-skewAmount, 0, 0);
				skewImage.OffsetRightBottom = new Vector3(-skewAmount, 0, 0);
				g_barItem.setPositionY(barPosition.y += System.Math.Abs(startY - endY) / 2);
			}
		}
		gameObject.addChild(g_barItem);

		// Each pass draws one more beam level one spaceHeight further toward the heads, for beats
		// with duration at least the threshold. Four passes run (16, 32, 64, 128), then the loop
		// ends.
		while (true) {
			if (fourSpaceBarHeight > 128) {
				// 如果小于等于八分之一就不再绘制
				break;
			}
			ZenriRen.BeatRender nearbyBeat1, nearbyBeat2;

			int isNeedDraw;
			int sidePosition;

			// A qualifying beat draws a full segment to the next beat when that beat also
			// qualifies. It draws nothing when only the previous beat qualifies, since that beat's
			// segment already reached it. Otherwise it draws a short stub.
			for (int i = index; i < index + length; i++) {
				isNeedDraw = 1;
				sidePosition = 0;
				if (this.beatRenderArr[i].duration >= fourSpaceBarHeight) {
					// 先判断哪种情况
					if (i - 1 >= index) {
						nearbyBeat1 = this.beatRenderArr[i - 1];
						if (nearbyBeat1.duration >= fourSpaceBarHeight) {
							isNeedDraw = 0;    // 和前面的符头相连，双杠部分和前面绘制
						}
					}
					// A qualifying next beat sets isNeedDraw back to 1, so a beat that qualifies
					// on both sides still draws its own segment onward.
					if (i + 1 < index + length ) {
						nearbyBeat2 = this.beatRenderArr[i + 1];
						if (nearbyBeat2.duration >= fourSpaceBarHeight) {
							isNeedDraw = 1;    // 双杠部分需要绘制
						} else {
							// 判断双杠相对位置
							if (isNeedDraw == 1 ) {
								// For an isolated short beat between two others, the stub points
								// left (-1) when the previous beat is longer than the next one,
								// and right (1) otherwise. The first beat of a group always points
								// right.
								if (i - 1 >= index) {
									nearbyBeat1 = this.beatRenderArr[i - 1];
									if (nearbyBeat1.duration > nearbyBeat2.duration) {
										// 否则双杠部分缩进，此时响度位置为向右缩进
										sidePosition = -1;
									} else {
										// 否则和前面相连
										sidePosition = 1;
									}

								} else {
									// 否则和前面相连
									sidePosition = 1;
								}

							} 
						}
					} else {
						// The last beat of a group has nothing to its right, so its stub always
						// points left.
						if (isNeedDraw == 1 ) {
							sidePosition = -1;
						}
					}

					// Secondary beams start barHeight inside the stem end: below it for stems up,
					// above it for stems down.
					if (isNeedDraw == 1) {
						if (direction > 0) {
							startX = this.beatRenderArr[i].beatOffsetMeasureWidth + baseNoteWidth - this.stemWidth;
							startY = this.beatRenderArr[i].endY - barHeight;
						} else {
							startX = this.beatRenderArr[i].beatOffsetMeasureWidth;
							startY = this.beatRenderArr[i].endY + barHeight;
						}

						if (sidePosition == 0) {
							// 和后面的符头相连，双杠部分为当前宽度
							if (direction > 0) {
								endX = this.beatRenderArr[i + 1].beatOffsetMeasureWidth + baseNoteWidth - this.stemWidth;
								endY = this.beatRenderArr[i + 1].endY - barHeight;
							} else {
								endX = this.beatRenderArr[i + 1].beatOffsetMeasureWidth;
								endY = this.beatRenderArr[i + 1].endY + barHeight;
							}

						} else if (sidePosition == -1) {
							// Stubs are one note head wide and keep the main beam's slope kX, so
							// they stay parallel to it.
							endX = startX - quarterNoteHeightDiff;
							endY = startY + kX * -quarterNoteHeightDiff;
						} else if (sidePosition == 1) {
							endX = startX + quarterNoteHeightDiff;
							endY = startY + kX * quarterNoteHeightDiff;
						}
						g_barItem = this.spriteNode.createWithSpriteFrame(this.spriteSet.unit44);
						barWidth = endX - startX + this.stemWidth;
						barHeightDiff = barWidth * kX;
						// This length is truncated to an int, unlike the main beam's length.
						barLength = (int)Mathf.Sqrt(barWidth * barWidth + barHeightDiff * barHeightDiff);
						curWidth = barLength / scaleX;
						curHeight = this.spaceHeight / 2 / scaleX;

						barPosition.x = (startX + endX + this.stemWidth) / 2 - barLength /2 + this.stemWidth / 2;
						barPosition.y = (startY + endY) / 2;
						// Both branches add a quarter space, which pairs with the top anchor (0,
						// 1) set below.
						if (direction > 0) {
							barPosition.y += this.spaceHeight / 4;
						} else {
							barPosition.y += this.spaceHeight / 4;
						}

						g_barItem.setAnchorPoint(new Vector2(0, 1));
						g_barItem.setPosition(barPosition);
						g_barItem.setContentSize(new Vector2(curWidth, curHeight));
						rotationRadius = (float)System.Math.Atan(kX);
						rotationAngle = (float)(rotationRadius / System.Math.PI * 180);
						g_barItem.setRotation(new Vector3(0, 0, rotationAngle));

						if (kX != 0) {
							UISkewImage skewImage = g_barItem.GetComponent<UISkewImage>();
							float skewAmount = curHeight / 2 * kX * 2;
							if (kX > 0) {
								skewImage.OffsetLeftTop = new Vector3(skewAmount, 0, 0);
								skewImage.OffsetRightTop = new Vector3(skewAmount, 0, 0);
								g_barItem.setPositionY(barPosition.y -= System.Math.Abs(startY - endY) / 2);
							} else {
								skewImage.OffsetLeftBottom = new Vector3(-skewAmount, 0, 0);
								skewImage.OffsetRightBottom = new Vector3(-skewAmount, 0, 0);
								g_barItem.setPositionY(barPosition.y += System.Math.Abs(startY - endY) / 2);
							}
						}
						gameObject.addChild(g_barItem);
					}
				}
			}
			// The next level sits one more space inward and needs twice the duration.
			barHeight += this.spaceHeight;
			fourSpaceBarHeight = 2 * fourSpaceBarHeight;
		}
	}


	/// <summary>
	/// For each tuplet, draws two short vertical ticks at its first and last beats, a line joining
	/// them, and the tuplet number over a white mask in the middle of the line.
	/// </summary>
	void drawTuplet() {
		// 绘制连音线

		if (this.measureRender.parseInfor.tupletInfor.length == 0) {
			// 对于连音线长度为0的情况直接跳过,不进行绘制
			return;
		}
		 
		Sprite distanceSprite = this.spriteSet.unit44;
		Sprite angleSprite = this.spriteSet.unit44;

		float startX;
		float startY;

		float endX;
		float endY;

		float lineStartY;
		float lineEndY;

		float scaleX = 1;
		float scaleY;

		// A quarter space, used as the gap between a stem end and the bracket. Four of them make
		// one spaceHeight.
		float scaleUnit = this.spaceHeight / 4;
		int rhythmGroupLength = 0;
		int[] tupletArr = null;
		int[] tupletIndexArr = null;
		int[] tupletCountArr = null;
		ZenriRen.ParseInfor parseInfor;
		parseInfor = this.measureRender.parseInfor;

		ZenriRen.TupletInfor tupletInfor;
		tupletInfor = parseInfor.tupletInfor;

		// The three arrays run in parallel: indexArr gives the first beat within the measure,
		// countArr gives the number of beats, and tupletArr gives the number to print.
		rhythmGroupLength = tupletInfor.length;

		tupletArr = tupletInfor.tupletArr;
		tupletIndexArr = tupletInfor.indexArr;
		tupletCountArr = tupletInfor.countArr;

		float baseNoteWidth = this.spriteSet.noteHeadQuarter.rect.width * globalScale;

		int head, tail;
		int len;
		float kX;
		float barHeight;

		GameObject g_item, g_item2;
		GameObject g_angleItem;

		for (int i = 0; i < rhythmGroupLength; i++) {

			head = tupletIndexArr[i];
			tail = tupletCountArr[i];

			len = tupletArr[i];

			// The tail is the last beat of the run: head + count - 1, moved by the measure's
			// beatOffsetLength.
			ZenriRen.BeatRender beatHead = this.beatRenderArr[this.measureRender.beatOffsetLength + head];
			ZenriRen.BeatRender beatTail = this.beatRenderArr[this.measureRender.beatOffsetLength + head + tail - 1];

			int dirHead = beatHead.direction;
			int dirTail = beatTail.direction;

			// Each tick is half a space tall. The ticks hang from the bracket line toward the
			// notes.
			barHeight = this.spaceHeight / 2 / 1; // 表示符杠的长度
			g_item = this.spriteNode.createWithSpriteFrame(distanceSprite);
			g_item.setAnchorPoint(new Vector2(0, 0));
			g_item.setContentSizeY(barHeight);

			g_item2 = this.spriteNode.createWithSpriteFrame(distanceSprite);
			g_item2.setAnchorPoint(new Vector2(0, 0));
			g_item2.setContentSizeY(barHeight);

			if (dirHead == dirTail) {
				// 头尾符干方向相等
				if (dirHead > 0 && beatHead.isEmpty != 1) {
					// With both stems up, the bracket sits a quarter space above the stem ends,
					// the ticks start there, and the line runs half a space higher along their
					// tops.
					startX = beatHead.beatOffsetMeasureWidth + baseNoteWidth - this.stemWidth;
					endX = beatTail.beatOffsetMeasureWidth + baseNoteWidth - this.stemWidth;

					startY = beatHead.endY + scaleUnit;
					endY = beatTail.endY + scaleUnit;

					lineStartY = startY + this.spaceHeight / 2;
					lineEndY = endY + this.spaceHeight / 2;

					g_item.setPosition(new Vector2(startX, startY));
					g_item2.setPosition(new Vector2(endX, endY));
				} else if (dirHead < 0 && beatHead.isEmpty != 1) {
					startX = beatHead.beatOffsetMeasureWidth;
					endX = beatTail.beatOffsetMeasureWidth;

					startY = beatHead.endY - scaleUnit;
					endY = beatTail.endY - scaleUnit;

					lineStartY = startY - this.spaceHeight / 2;
					lineEndY = endY - this.spaceHeight / 2;

					g_item.setPosition(new Vector2(startX, startY - this.spaceHeight / 2));
					g_item2.setPosition(new Vector2(endX, endY - this.spaceHeight / 2));
				} else {
					// For an empty head beat, or for a direction that is neither positive nor
					// negative, the bracket sits at a fixed height above the staff.
					startX = beatHead.beatOffsetMeasureWidth - this.stemWidth ;
					endX = beatTail.beatOffsetMeasureWidth - this.stemWidth ;

					// 全音符落在正方向上
					startY = 4 * this.spaceHeight + scaleUnit * 4;
					// scaleUnit * 4 equals spaceHeight, so this is 5 * spaceHeight, one space
					// above the top line.
					endY = 4 * this.spaceHeight + scaleUnit * 4;

					lineStartY = startY + this.spaceHeight / 2;
					lineEndY = endY + this.spaceHeight / 2;

					g_item.setPosition(new Vector2(startX, startY));
					g_item2.setPosition(new Vector2(endX, endY));
				}
			} else {
				// 遍历找到最高位的符干长度
				float maxStepHead = -1000f;
				// For mixed stem directions, a scan finds the highest and lowest stem start or end
				// in the tuplet. Beats with length 0 count as 0, the bottom line.
				float maxStepTail = 1000f;

				int maxIndex = 0;
				int minIndex = 0;
				for (int j = head; j < head + tail; j++) {
					float disHead, disTail;

					ZenriRen.BeatRender item = this.beatRenderArr[this.measureRender.beatOffsetLength + j];

					disHead = item.startY;
					disTail = item.endY;
					if (item.length == 0) {
						disHead = 0;
						disTail = 0;
					}

					if (maxStepHead < disHead) {
						maxStepHead = disHead;
						maxIndex = j;
					}
					if (maxStepHead < disTail) {
						maxStepHead = disTail;
						maxIndex = j;
					}
					if (maxStepTail > disHead) {
						maxStepTail = disHead;
						minIndex = 0;
					}
					if (maxStepTail > disTail) {
						maxStepTail = disTail;
						minIndex = 0;
					}
				}

				startX = beatHead.beatOffsetMeasureWidth;
				endX = beatTail.beatOffsetMeasureWidth + baseNoteWidth - this.stemWidth;

				// The bracket goes on the side where notes stick out less beyond the staff. For
				// example, with spaceHeight 20, max 90 and min -20: 90 - 80 = 10 < 20, so it goes
				// above at 90 + 20 = 110.
				if (maxStepHead - 4 * this.spaceHeight < -maxStepTail) {
					if (maxStepHead <= 4 * this.spaceHeight) {
						startY = 5 * this.spaceHeight;
					} else {
						startY = maxStepHead + this.spaceHeight;
					}

					endY = startY;
					lineStartY = startY + this.spaceHeight / 2;
					lineEndY = endY + this.spaceHeight / 2;
					g_item.setPosition(new Vector2(startX, startY));
					g_item2.setPosition(new Vector2(endX, endY));
				} else {
					// Below the staff it sits at -spaceHeight, or one space under the lowest stem
					// if that stem already goes below the bottom line.
					if (maxStepTail >= 0) {
						startY = -this.spaceHeight;
					} else {
						startY = maxStepTail - this.spaceHeight;
					}

					endY = startY;
					lineStartY = startY - this.spaceHeight / 2;
					lineEndY = endY - this.spaceHeight / 2;
					g_item.setPosition(new Vector2(startX, startY - this.spaceHeight / 2));
					g_item2.setPosition(new Vector2(endX, endY - this.spaceHeight / 2));

				}
			}

			gameObject.addChild(g_item);
			gameObject.addChild(g_item2);

			// The line slope uses the tick tops or bottoms. Above the staff this slope is 0,
			// because startY and endY are equal.
			kX = (lineEndY - lineStartY) / (endX - startX);

			float barWidth = endX - startX + this.stemWidth;
			float barHeightDiff = barWidth * kX;
			float barLength = Mathf.Sqrt(barWidth * barWidth + barHeightDiff * barHeightDiff);
			// Scaling turns the unit44 sprite into a line that is barLength long and stemWidth
			// thick.
			scaleX = barLength / angleSprite.rect.width;
			scaleY = this.stemWidth / angleSprite.rect.height;

			Vector2 barPosition = new Vector2();

			// The bottom-center anchor at the middle x makes the line's center the point where the
			// number is drawn.
			barPosition.x = (startX + endX + this.stemWidth) / 2;
			barPosition.y = (lineStartY + lineEndY) / 2;

			g_angleItem = this.spriteNode.createWithSpriteFrame(angleSprite);
			g_angleItem.setPosition(barPosition);
			g_angleItem.setScale(scaleX, scaleY);
			g_angleItem.setAnchorPoint(new Vector2(0.5f, 0));

			float rotationRadius = (float)System.Math.Atan(kX);
			float rotationAngle = (float)(rotationRadius / System.Math.PI * 180);
			g_angleItem.setRotation(new Vector3(0, 0, rotationAngle));

			if (kX != 0) {
				UISkewImage skewImage = g_angleItem.GetComponent<UISkewImage>();
				float skewAmount = scaleY / 2 * kX * 2;
				if (kX > 0) {
					skewImage.OffsetLeftTop = new Vector3(skewAmount, 0, 0);
					skewImage.OffsetRightTop = new Vector3(skewAmount, 0, 0);
				} else {
					skewImage.OffsetLeftBottom = new Vector3(-skewAmount, 0, 0);
					skewImage.OffsetRightBottom = new Vector3(-skewAmount, 0, 0);
				}
			}
			gameObject.addChild(g_angleItem);

			string numberStr;
			Sprite spriteNumberItem;
			GameObject g_spriteItemLeft, g_spriteItemRight;

			// Digits are drawn at 80% of the global scale, the same as the measure numbers.
			float indexSpaceScale = 0.8f * this.globalScale;

			numberStr = tupletArr[i].ToString();

			foreach (char c in numberStr) {
				spriteNumberItem = this.spriteSet.indexSpriteMap[c.ToString()];

				// A white box sized to the digit is added before the digit, so it hides the
				// bracket line behind the number.
				g_spriteItemLeft = this.spriteNode.createWithSpriteFrame(this.spriteSet.unit44);
				g_spriteItemLeft.setSkewImageColor(Color.white);
				g_spriteItemLeft.setAnchorPoint(new Vector2(0.5f, 0.5f));
				g_spriteItemLeft.setPosition (barPosition);
				g_spriteItemLeft.setContentSize(new Vector2(spriteNumberItem.rect.width * indexSpaceScale, spriteNumberItem.rect.height * indexSpaceScale));

				gameObject.addChild (g_spriteItemLeft);

				g_spriteItemRight = this.spriteNode.createWithSpriteFrame (spriteNumberItem);
				g_spriteItemRight.setAnchorPoint (new Vector2 (0.5f, 0.5f));
				g_spriteItemRight.setPosition (barPosition);
				g_spriteItemRight.setScale (indexSpaceScale);

				// The pen moves right by one scaled digit width. A multi-digit number therefore
				// starts at the line's center and grows to the right.
				barPosition.x += spriteNumberItem.rect.width * indexSpaceScale;
				gameObject.addChild(g_spriteItemRight);
			}
		}
	}

	// 绘制小节内的谱号
	void drawClef(float x) {
		// 绘制小节谱号
		// 绘制当前小节的谱线
		if (measureRender.measureRenderIndex >= 0) {
			// Measures after the first get a clef only when their clef differs from the previous
			// measure's.
			if (measureRender.measureRenderIndex != 0 
				&& this.measureRenderArr[measureRender.measureRenderIndex - 1].celf == measureRender.celf) {
				return;
			}
			// curCelf is shared with drawKeySignature, which also sets it from measureRender.celf.
			curCelf = this.measureRender.celf;

			GameObject clefNode;
			Sprite clefSprite;
			Vector2 posMeasure = new Vector2();
			Color color = Color.black;
			color.a = 0.2f;

			// Value 1, and any value not tested below, uses this default sprite and height, (4 -
			// 1.2) / 2 = 1.4 spaces.
			clefSprite = this.spriteSet.highG2;
			posMeasure.x = x;
			posMeasure.y = (this.spaceHeight * 4 - this.spaceHeight * 1.2f)/ 2;

			// Values 3 and 4 use the same sprite at different heights, 2 and 2.5 spaces.
			if (curCelf == 2) {
				clefSprite = this.spriteSet.lowF4;
				posMeasure.y = (this.spaceHeight * 4 + 22 * MusicNotationConfig.globalScale)/ 2;
			} else if (curCelf == 3) {
				clefSprite = this.spriteSet.centerC3;
				posMeasure.y = this.spaceHeight * 2;
			} else if (curCelf == 4) {
				clefSprite = this.spriteSet.centerC3;
				posMeasure.y = this.spaceHeight * 2.5f;
			}

			clefNode = this.spriteNode.createWithSpriteFrame(clefSprite);
			clefNode.setScale(globalScale * 0.7f);

			// The first measure's clef is opaque and full size, placed left of the origin past the
			// time signature, the key signature and its own width. A clef change inside a line is
			// drawn at 70% scale and 20% opacity.
			if (measureRender.measureRenderIndex == 0) {
				color.a = 1f;
				// This reads widths stored earlier in the same drawMeasureNode call by
				// drawTimeSignature and drawKeySignature.
				posMeasure.x = - timeSignatureWidth - keySignatureWidth- (clefSprite.rect.width * globalScale);
				if (curCelf == 1) {
					posMeasure.y = this.spaceHeight * 2 - 5;
				}
				clefNode.setScale(globalScale);
			}

			clefNode.name = "celfNode";
			clefNode.setAnchorPoint(new Vector2(0, 0.5f));
			clefNode.setPosition(posMeasure);
			clefNode.setSkewImageColor(color);
			gameObject.addChild(clefNode);
		}
	}

	// 绘制小节内的节拍（每行小节第一小节绘制）
	void drawTimeSignature(float x) {
		// Measures after the first redraw the time signature only when the numerator or
		// denominator changes.
		if (measureRender.measureRenderIndex != 0) {
			ZenriRen.MeasureRender  prevMeasureRender = this.measureRenderArr[measureRender.measureRenderIndex - 1];
			if (prevMeasureRender.numerator == measureRender.numerator 
				&& prevMeasureRender.denominator == measureRender.denominator) {
				return;
			}
		}

		string denominatorStr;
		string numeratorStr;

		int numeratorLength;
		int denominatorLength;

		Sprite numeratorSprite;
		Sprite denominatorSprite;

		GameObject g_timeSignitureItem;
		GameObject g_numeratorItem;
		GameObject g_denominatorItem;

		Vector2 posItemNumerator;
		Vector2 posItemDenominator;

		Color color = Color.black;
		color.a = 0.5f;

		// The first measure's signature is more opaque (0.8) than a mid-line change (0.5).
		if (measureRender.measureRenderIndex == 0) {
			color.a = 0.8f;
		}

		numeratorStr = measureRender.numerator.ToString();
		denominatorStr = measureRender.denominator.ToString();

		numeratorLength = numeratorStr.Length;
		denominatorLength = denominatorStr.Length;

		// Digits are added to a child container, so moving the container moves the whole signature
		// at once.
		g_timeSignitureItem = this.spriteNode.clone<GameObject>(false, "ccNode");
		g_timeSignitureItem.setAnchorPoint(new Vector2(0, 0));
		g_timeSignitureItem.setPosition(new Vector2(x, 0));
		gameObject.addChild(g_timeSignitureItem);

		// Every character must be a key in tempoSpriteMap, because each digit is drawn as its own
		// sprite.
		numeratorSprite = this.spriteSet.tempoSpriteMap[numeratorStr[0].ToString()];
		denominatorSprite = this.spriteSet.tempoSpriteMap[denominatorStr[0].ToString()];
		// A one-digit numerator over a two-digit denominator is centered. With 20-wide digits, x =
		// 20 - 10 = 10, so it spans 10..30 over a denominator spanning 0..40.
		if (denominatorLength == 2 && numeratorLength == 1) {
			posItemNumerator.x = denominatorSprite.rect.width * globalScale - (numeratorSprite.rect.width * globalScale) / 2f;
		} else {
			posItemNumerator.x = 0;
		}
		// The numerator is centered vertically at 3 spaces and the denominator at 1 space, each
		// filling half of the staff.
		posItemNumerator.y = 3 * this.spaceHeight;
		foreach (char c in numeratorStr) {
			numeratorSprite = this.spriteSet.tempoSpriteMap[c.ToString()];
			g_numeratorItem = spriteNode.createWithSpriteFrame(numeratorSprite);
			g_numeratorItem.setAnchorPoint(new Vector2(0, 0.5f));
			g_numeratorItem.setPosition(posItemNumerator);
			g_numeratorItem.setSkewImageColor(color);
			g_numeratorItem.setScale(globalScale);

			g_timeSignitureItem.addChild(g_numeratorItem);
			posItemNumerator.x += numeratorSprite.rect.width * globalScale;
		}

		// 展示分母
		if (numeratorLength == 2 && denominatorLength == 1) {
			// denominatorSprite still holds the denominator's first digit from the earlier lookup,
			// and its width centers the single denominator digit under a two-digit numerator.
			numeratorSprite = this.spriteSet.tempoSpriteMap[numeratorStr[0].ToString()];
			posItemDenominator.x = numeratorSprite.rect.width * globalScale - (denominatorSprite.rect.width * globalScale) / 2f;
		} else {
			posItemDenominator.x = 0;
		}

		posItemDenominator.y = this.spaceHeight;

		for (int i = 0; i < denominatorLength; i++) {
			denominatorSprite = this.spriteSet.tempoSpriteMap[denominatorStr[i].ToString()];
			g_denominatorItem = this.spriteNode.createWithSpriteFrame(denominatorSprite);
			g_denominatorItem.setAnchorPoint(new Vector2(0, 0.5f));
			g_denominatorItem.setPosition(posItemDenominator);
			g_denominatorItem.setSkewImageColor(color);
			g_denominatorItem.setScale(this.globalScale);

			g_timeSignitureItem.addChild(g_denominatorItem);

			posItemDenominator.x += denominatorSprite.rect.width * globalScale;
		}
		// 使得原谱号预留位置

		if (measureRender.measureRenderIndex == 0) {
			// After the loops, each x is the right edge of its last digit. The wider row plus 10
			// becomes the reserved width, and the container moves that far left of the measure
			// origin, which overrides x.
			timeSignatureWidth = Mathf.Max (posItemNumerator.x, posItemDenominator.x) + 10;
			g_timeSignitureItem.setPositionX (-timeSignatureWidth);
		} 
	}

	// 绘制小节内的调号
	void drawKeySignature() {
		// Measures after the first redraw the key signature only when the key differs from the
		// previous measure's.
		if (measureRender.measureRenderIndex != 0) {
			ZenriRen.MeasureRender  prevMeasureRender = this.measureRenderArr[measureRender.measureRenderIndex - 1];
			if (prevMeasureRender.key == measureRender.key) {
				return;
			}
		}

		// key > 0 means sharps and key < 0 means flats; abs(key) % 10 gives how many. The first
		// measure uses a previous key of 0, so it never draws naturals.
		curCelf = this.measureRender.celf;

		int  measureRenderKeyNow = measureRender.key;

		int  measureRenderKeyPrev = 0;

		if (measureRender.measureRenderIndex != 0) {
			measureRenderKeyPrev = this.measureRenderArr[measureRender.measureRenderIndex - 1].key;
		}

		// ascArr and descArr name the altered steps in the order their accidentals appear.
		// Naturals are matched by comparing these step numbers.
		int[] ascArr = new int[]{4, 1, 5, 2, 6, 3, 7};

		int[] descArr = new int[]{7, 3, 6, 2, 5, 1, 4};

		// Heights in half-spaces above the bottom line: y = value / 2 * spaceHeight, so 8 is the
		// top line at 4 spaces.
		int[] lineArr4Asc = new int[]{8, 5, 9, 6, 3, 7, 4};

		int[] lineArr4Desc = new int[]{4, 7, 3, 6, 2, 5, 1};

		int[] presentKeyHearderArr, pastKeyHearderArr, presentKeyHearderArr2, pastKeyHeaderArr2;

		Vector2 posIndex;

		Sprite lineSprite = this.spriteSet.inflexionReset;
		Sprite inflexionResetSprite = this.spriteSet.inflexionReset;
		Sprite inflexionAscSprite = this.spriteSet.inflexionAsc;
		Sprite inflexionDescSprite = this.spriteSet.inflexionDesc;

		GameObject g_keySignitureItem;
		GameObject g_keyItem;

		float posIndexRollingWidth = 0;
		Color color = Color.black;
		color.a = 0.6f;

		if (measureRender.measureRenderIndex == 0) {
			color.a = 0.8f;
		}

		int prevKeyAboutIndex = -1;
		if (curCelf > 1) { // 对于不同谱号的歌曲的声谱偏置
			// 1:G谱表  2:F谱表  3:C谱表  4:C谱表  5:none
			int firstPosOffsetBase = 0;
			// Other clefs move every accidental down by a fixed number of half-spaces. The arrays
			// are rebuilt on each call, so this shift never builds up.
			if (curCelf == 2) {
				firstPosOffsetBase = 2;
			} else if (curCelf == 3) {
				firstPosOffsetBase = 1;
			} else if (curCelf == 4) {
				firstPosOffsetBase = -1;
			}

			for (int i = 0; i < 7; i++) {
				lineArr4Asc[i] -= firstPosOffsetBase;
				lineArr4Desc[i] -= firstPosOffsetBase;
			}
		}

		inflexionResetSprite = this.spriteSet.inflexionReset;
		inflexionAscSprite = this.spriteSet.inflexionAsc;
		inflexionDescSprite = this.spriteSet.inflexionDesc;

		// These are the accidental counts, used as loop bounds and as the search length in
		// arrIndexBlock.
		int presentKeyNum = Mathf.Abs(measureRenderKeyNow) % 10;
		int pastKeyNum = Mathf.Abs(measureRenderKeyPrev) % 10;

		// lineSprite stays the natural sign for cancellations. inflexionResetSprite is reused for
		// the current key's sharp or flat.
		lineSprite = inflexionResetSprite;
		if (measureRenderKeyNow > 0) {
			inflexionResetSprite = inflexionAscSprite;
		} else if (measureRenderKeyNow < 0) {
			inflexionResetSprite = inflexionDescSprite;
		}

		// A key of 0 takes the sharp tables; it draws nothing, so the choice only matters for
		// nonzero keys.
		if (measureRenderKeyPrev >= 0) {
			pastKeyHearderArr = ascArr;
			pastKeyHeaderArr2 = lineArr4Asc;
		} else {
			pastKeyHearderArr = descArr;
			pastKeyHeaderArr2 = lineArr4Desc;
		}

		if (measureRenderKeyNow >= 0) {
			presentKeyHearderArr = ascArr;
			presentKeyHearderArr2 = lineArr4Asc;
		} else {
			presentKeyHearderArr = descArr;
			presentKeyHearderArr2 = lineArr4Desc;
		}

		// Naturals and accidentals are laid out left to right in this container, which is shifted
		// left at the end by their total width.
		g_keySignitureItem = this.spriteNode.clone<GameObject>(false, "ccNode");
		g_keySignitureItem.setAnchorPoint(new Vector2(0, 0.5f));
		g_keySignitureItem.setPosition(new Vector2(0, 0));
		gameObject.addChild(g_keySignitureItem);

		// Each step of the old key that is missing from the new key's accidentals gets a natural
		// at its old position. For example, going from 3 sharps to 1 sharp cancels the second and
		// third steps.
		if (measureRenderKeyPrev != 0) {
			// 先填充升降符与当前kay之间的间隔
			for (int i = 0; i < pastKeyNum; i++) {
				// The old step is searched only among the first presentKeyNum entries of the new
				// key's order.
				prevKeyAboutIndex = this.arrIndexBlock(pastKeyHearderArr[i], presentKeyHearderArr, presentKeyNum);
				if (prevKeyAboutIndex == -1) {

					// posIndexRollingWidth only grows, so the naturals come first and the new
					// accidentals follow them.
					posIndex.y = pastKeyHeaderArr2[i] / 2f * this.spaceHeight;
					posIndex.x = posIndexRollingWidth;

					g_keyItem = this.spriteNode.createWithSpriteFrame(lineSprite);
					g_keyItem.name = "key";
					g_keyItem.setAnchorPoint(new Vector2(0, 0.5f));
					g_keyItem.setPosition(posIndex);
					g_keyItem.setSkewImageColor(color);
					g_keyItem.setScale(globalScale);
					g_keySignitureItem.addChild(g_keyItem);

					posIndexRollingWidth += lineSprite.rect.width * globalScale;
				}
			}
		}

		if (measureRenderKeyNow != 0) {
			for (int i = 0; i < presentKeyNum; i++) {
				posIndex.y = presentKeyHearderArr2[i] / 2f * this.spaceHeight;
				posIndex.x = posIndexRollingWidth;

				float skewAmount = 0.5f;
				// Flats are anchored at their bottom and lowered half a space; sharps are anchored
				// at their middle.
				if (measureRenderKeyNow < 0) {
					skewAmount = 0;
					posIndex.y -= this.spaceHeight / 2;
				}

				g_keyItem = this.spriteNode.createWithSpriteFrame(inflexionResetSprite);
				g_keyItem.name = "key";
				g_keyItem.setAnchorPoint(new Vector2(0, skewAmount));
				g_keyItem.setPosition(posIndex);
				g_keyItem.setSkewImageColor(color);
				g_keyItem.setScale(globalScale);
				g_keySignitureItem.addChild(g_keyItem);

				posIndexRollingWidth += inflexionResetSprite.rect.width * globalScale;
			}
		}

		// 使得原谱号预留位置
		if (measureRender.measureRenderIndex == 0) {
			// On the first measure, the width plus 10 is stored for drawClef, and the key
			// signature sits left of the time signature.
			this.keySignatureWidth = posIndexRollingWidth + 10;
			g_keySignitureItem.setPositionX(- posIndexRollingWidth - this.timeSignatureWidth);
		} else {
			// On later measures, the accidentals end exactly at the measure's left edge.
			g_keySignitureItem.setPositionX(- posIndexRollingWidth );
		}
	}

	/// <summary>
	/// Linear search of arr's first length entries. Returns the first index whose value matches, or
	/// -1 if none matches or length is 0.
	/// </summary>
	int arrIndexBlock(int value, int[] arr, int length)
	{
		int retIndex = -1;
		for (int i = 0; i < length; i++) {
			if (value == arr[i]) {
				retIndex = i;
				break;
			}
		}
		return retIndex;
	}

	// 绘制小节内的序号（所有小节编号）
	void drawMeasureRenderIndex(float x) {
		// Digits are drawn at 80% of the global scale and placed left to right from x.
		string indexStr;
		float indexSpaceScale = 0.8f * this.globalScale;

		GameObject g_spriteNumberItem = null;
		Sprite spriteNumberItem = null;

		float posIndexSumWidth = x;
		Vector2 posIndex;

		posIndex.x = posIndexSumWidth;
		// The number sits 5 units above the top staff line (4 spaces).
		posIndex.y = this.spaceHeight * 4 + 5; 


		// The shown number is the 1-based index minus headNum. For example, index 4 with headNum 1
		// shows "4".
		indexStr = (this.measureRender.measureRenderIndex + 1 - this.headNum).ToString();

		// Each character is looked up in indexSpriteMap, and the pen moves right by its scaled
		// width.
		foreach (char c in indexStr) {
			spriteNumberItem = this.spriteSet.indexSpriteMap[c.ToString()];
			g_spriteNumberItem = this.spriteNode.createWithSpriteFrame(spriteNumberItem);
			g_spriteNumberItem.setAnchorPoint(new Vector2(0, 0));
			g_spriteNumberItem.setPosition(new Vector2(posIndex.x, posIndex.y));
			g_spriteNumberItem.setColor(Color.gray);
			g_spriteNumberItem.setScale(indexSpaceScale);

			posIndex.x += spriteNumberItem.rect.width * indexSpaceScale;
			gameObject.addChild(g_spriteNumberItem);
		}
	}
}
