/*
 * Produces one UI Text object per glyph by reusing a single template. The constructor sets the
 * template's font, size, color and anchoring. getTextObj then writes the requested glyph and size
 * into the template, clones it, and gives the clone a content size equal to the text's preferred
 * width and height.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Music score text factory.
/// </summary>
public class MusicScoreTextFactory : Singleton<MusicScoreTextFactory>
{
	Color textColor = Color.black;

	GameObject textObj;

	Text text;

	/// <summary>
	/// Default for getTextObj's fSize; a call that passes another size changes the template, which
	/// keeps that size until the next call.
	/// </summary>
	const int fontSize = 80;


	#region text sign
	const string highG2 = "\uE001";
	const string lowF4 = "\uE002";
	const string alto = "\uE003";
	const string noteHeadWhole = "\uE021";
	const string noteHeadHalf = "\uE022";
	const string noteHeadQuarter = "\uE023";

	const string noteStem = "\uE031";

	const string noteTailEighthDown = "\uE041";
	const string noteTailEighthUp = "\uE042";

	const string noteTailSixteenthDown = "\uE043";
	const string noteTailSixteenthUp = "\uE044";

	const string noteTailThirtySecondDown = "\uE045";
	const string noteTailThirtySecondUp = "\uE046";

	const string noteTailSixtyFourthDown = "\uE047";
	const string noteTailSixtyFourthUp = "\uE048";

	//Simple decorations
	const string dotted = "\uE051";
	const string doubleDotted = "\uE052";

	const string pauseWhole = "\uE061";
	const string pauseHalf = "\uE061";
	const string pauseQuarter = "\uE062";
	const string pauseEighth = "\uE063";
	const string pauseSixteenth = "\uE064";
	const string pauseThirtySecond = "\uE065";
	const string pauseSixtyFourth = "\uE066";

	const string inflexionAsc = "\uE071";
	const string inflexionDesc = "\uE072";
	const string inflexionReset = "\uE073";

	const string deadNote = "\uE081";
	#endregion

	public MusicScoreTextFactory ()
	{
		textObj = new GameObject ("musicScoreText");
		text = textObj.AddComponent<Text> ();
		text.font = (Font)Resources.Load ("AIMusicFont", typeof(Font));
		text.fontSize = MusicScoreTextFactory.fontSize;
		text.color = this.textColor;
		textObj.setAnchorsPoint (new Vector2 (0f, 1f));
		textObj.setAnchorPoint (new Vector2 (0f, 0.26f));

	}

	public GameObject getTextObj (string unicode,int fSize = fontSize)
	{
		this.text.text = unicode;
		this.text.fontSize = fSize;
		GameObject g = textObj.clone ();
		// The preferred size is read from the template after cloning; both hold the same text and
		// size at this point, so the clone's size matches its glyph.
		g.setContentSize (new Vector2 (this.text.preferredWidth,this.text.preferredHeight));
		return g;


	}

}
