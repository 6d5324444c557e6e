/*
 * Lays out a test row of notation glyphs at start-up: it clears a text field, finds the scene
 * object named Line, and parents factory-made glyph objects under it, each placed where the
 * previous one's measured width ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Music score text.
/// </summary>
public class MusicScoreText : MonoBehaviour
{
	public Text testText;

	// Use this for initialization
	void Start ()
	{

		this.testText.text = "";

		// GameObject.Find matches by name among active objects and returns null when none matches.
		GameObject line = GameObject.Find ("Line");

		//clef > 高音谱号
		GameObject g = MusicScoreTextFactory.Instance.getTextObj ("\uE001");
		g.setParent (line);

		//clef
		GameObject c = MusicScoreTextFactory.Instance.getTextObj ("\uE002");
		// The next x is the previous x plus its content width, e.g. a glyph at 0 with width 40
		// puts this one at 40.
		c.setPositionX (g.getPosition ().x + g.getContentSize ().x);
		c.setParent (line);

		//clef > 中音谱号
		GameObject alto = MusicScoreTextFactory.Instance.getTextObj ("\uE003");
		alto.setPositionX (c.getPosition ().x + c.getContentSize ().x);
		alto.setParent (line);


		//note WHOLE
		GameObject wholeNote = MusicScoreTextFactory.Instance.getTextObj ("\uE021");
		wholeNote.setPositionX (alto.getPosition ().x + alto.getContentSize ().x);
		wholeNote.setParent (line);

		//note HALF
		GameObject halfNote = MusicScoreTextFactory.Instance.getTextObj ("\uE022");
		halfNote.setPositionX (wholeNote.getPosition ().x + wholeNote.getContentSize ().x);
		halfNote.setParent (line);

		//note QUARTER
		GameObject quarterNote = MusicScoreTextFactory.Instance.getTextObj ("\uE023");
		quarterNote.setPositionX (halfNote.getPosition ().x + halfNote.getContentSize ().x);
		quarterNote.setParent (line);

		//noteStem
		GameObject noteStem = MusicScoreTextFactory.Instance.getTextObj ("\uE031");
		// The stem overlaps the head by 2 units and the tail overlaps the stem by 2; the -15 z
		// rotation tilts the stem clockwise.
		noteStem.setPositionX (quarterNote.getPosition ().x + quarterNote.getContentSize ().x - 2);
		noteStem.setRotation (new Vector3(0,0,-15));
		noteStem.setParent (line);

		//noteTailEighthDown
		GameObject noteTail = MusicScoreTextFactory.Instance.getTextObj ("\uE041");
		noteTail.setPositionX (noteStem.getPosition ().x + noteStem.getContentSize ().x - 2);
		noteTail.setParent (line);


	}

	// Update is called once per frame
	void Update ()
	{
	}
}
