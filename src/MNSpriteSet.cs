/*
 * Loads a prefab of notation artwork and copies the sprite of each named child into public fields
 * and two digit-keyed maps, so other code can read them from this singleton. Awake runs Init,
 * which clones the prefab under this object, keeps the clone inactive, and then looks up every
 * child by its exact name. All fields are set only inside Init, so they stay null until this
 * component's Awake has run, and stay null for good if the prefab cannot be cloned.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music notation sprite set.
/// </summary>
public class MNSpriteSet : UnitySingleton<MNSpriteSet>
{
	/// <summary>
	/// Clone of the prefab whose named children carry every source sprite; Init parents it under
	/// this object and leaves it inactive.
	/// </summary>
	GameObject setObj;

	#region sprites
	/// <summary>
	/// Most fields below take the sprite of the prefab child with the same name; renaming a child
	/// in the prefab means changing the matching string in Init.
	/// </summary>
	public Sprite unit44;
	public Sprite highG2;
	public Sprite centerC3;
	public Sprite centerC4;
	public Sprite lowF4;
	public Sprite noteHeadWhole;
	public Sprite noteHeadHalf;
	public Sprite noteHeadQuarter;

	public Sprite noteTailEighthDown;
	public Sprite noteTailEighthUp;

	public Sprite noteTailSixteenthDown;
	public Sprite noteTailSixteenthUp;

	public Sprite noteTailThirtySecondDown;
	public Sprite noteTailThirtySecondUp;

	public Sprite noteTailSixtyFourthDown;
	public Sprite noteTailSixtyFourthUp;

	public Sprite noteTail128Down;
	public Sprite noteTail128Up;

	public Sprite dotted;
	public Sprite doubleDotted;

	public Sprite pauseWhole;
	public Sprite pauseHalf;
	public Sprite pauseQuarter;
	public Sprite pauseEighth;
	public Sprite pauseSixteenth;
	public Sprite pauseThirtySecond;
	public Sprite pauseSixtyFourth;
	public Sprite pause128;

	public Sprite inflexionAsc;
	public Sprite inflexionDesc;
	public Sprite inflexionReset;

	/// <summary>
	/// The tempo sprite, key is tempo num.
	/// </summary>
	public Dictionary<string, Sprite> tempoSpriteMap;

	/// <summary>
	/// Keys here and in tempoSpriteMap are the strings "0" to "9", filled from children index_0 to
	/// index_9 and tempo_0 to tempo_9.
	/// </summary>
	public Dictionary<string, Sprite> indexSpriteMap;

	public Sprite tile;
	public Sprite tile50;
	public Sprite tile80;
	public Sprite tile120;

	public Sprite arpeggio;

	public Sprite octave8va;
	public Sprite octave8vb;
	public Sprite octave15ma;
	public Sprite octave15mb;

	public Sprite letRing;
	public Sprite crescendo;
	public Sprite diminendo;

	public Sprite accented;
	public Sprite heavyAccented;

	public Sprite tr;
	public Sprite tr2;

	public Sprite vibrato;
	public Sprite vibrato1;
	public Sprite vibrato2;

	public Sprite ghostL;
	public Sprite ghostR;
	public Sprite plus;
	public Sprite harmonic;
	public Sprite harmonic1;
	public Sprite rasg;

	public Sprite tremolo1;
	public Sprite tremolo2;
	public Sprite tremolo3;

	public Sprite extendLine;

	public Sprite dynamic_ppp;
	public Sprite dynamic_pp;
	public Sprite dynamic_p;
	public Sprite dynamic_mp;
	public Sprite dynamic_mf;
	public Sprite dynamic_f;
	public Sprite dynamic_ff;
	public Sprite dynamic_fff;

	#endregion

	/// <summary>
	/// Running Init in Awake fills the fields before the Start of any object loaded with the same
	/// scene.
	/// </summary>
	void Awake(){
		this.Init();
	}

	void Init(){
		Debug.Log ("MNSpriteSet init");


		// The path is relative to a Resources folder, so the prefab must sit under
		// Resources/Prefabs with this name.
		GameObject g = Resources.Load<GameObject> ("Prefabs/MNSpriteSet");
		this.setObj = g.clone ();
		// On this early return no sprite field is set and neither map is created, so callers see
		// null maps rather than empty ones.
		if (this.setObj == null) {
			return ;
		}
		this.setObj.setParent (this.gameObject);
		// Kept inactive so the source children are not rendered in the scene.
		this.setObj.SetActive (false);
			
		this.unit44 = this.setObj.getChildByName ("unit44").getSprite();
		highG2 = this.setObj.getChildByName ("highG2").getSprite ();
		centerC3 = this.setObj.getChildByName ("centerC3").getSprite ();
		centerC4 = this.setObj.getChildByName ("centerC4").getSprite ();
		lowF4 = this.setObj.getChildByName ("lowF4").getSprite ();


		// Assignments from here on read only the prefab, never another field, so their order can
		// change freely.
		this.noteHeadWhole = this.setObj.getChildByName ("noteHeadWhole").getSprite ();
		this.noteHeadHalf = this.setObj.getChildByName ("noteHeadHalf").getSprite ();
		this.noteHeadQuarter = this.setObj.getChildByName ("noteHeadQuarter").getSprite ();

		this.noteTailEighthDown = this.setObj.getChildByName ("noteTailEighthDown").getSprite ();
		this.noteTailEighthUp = this.setObj.getChildByName ("noteTailEighthUp").getSprite ();

		this.noteTailSixteenthDown = this.setObj.getChildByName ("noteTailSixteenthDown").getSprite ();
		this.noteTailSixteenthUp = this.setObj.getChildByName ("noteTailSixteenthUp").getSprite ();

		this.noteTailThirtySecondDown = this.setObj.getChildByName ("noteTailThirtySecondDown").getSprite ();
		this.noteTailThirtySecondUp = this.setObj.getChildByName ("noteTailThirtySecondUp").getSprite ();

		this.noteTailSixtyFourthDown = this.setObj.getChildByName ("noteTailSixtyFourthDown").getSprite ();
		this.noteTailSixtyFourthUp = this.setObj.getChildByName ("noteTailSixtyFourthUp").getSprite ();

		this.noteTail128Down = this.setObj.getChildByName ("noteTail128Down").getSprite ();
		this.noteTail128Up = this.setObj.getChildByName ("noteTail128Up").getSprite ();

		this.dotted = this.setObj.getChildByName ("dotted").getSprite ();
		this.doubleDotted = this.setObj.getChildByName ("doubleDotted").getSprite ();

		this.pauseWhole = this.setObj.getChildByName ("pauseWhole").getSprite ();
		this.pauseHalf = this.setObj.getChildByName ("pauseWhole").getSprite ();
		this.pauseQuarter = this.setObj.getChildByName ("pauseQuarter").getSprite ();
		this.pauseEighth = this.setObj.getChildByName ("pauseEighth").getSprite ();
		this.pauseSixteenth = this.setObj.getChildByName ("pauseSixteenth").getSprite ();
		this.pauseThirtySecond = this.setObj.getChildByName ("pauseThirtySecond").getSprite ();
		this.pauseSixtyFourth = this.setObj.getChildByName ("pauseSixtyFourth").getSprite ();
		this.pause128 = this.setObj.getChildByName ("pause128").getSprite ();


		this.inflexionAsc = this.setObj.getChildByName ("inflexionAsc").getSprite ();
		this.inflexionDesc = this.setObj.getChildByName ("inflexionDesc").getSprite ();
		this.inflexionReset = this.setObj.getChildByName ("inflexionReset").getSprite ();


		// Each tile size is read from its own child in the prefab rather than scaled from tile, so
		// all four children must exist there.
		this.tile = this.setObj.getChildByName ("tile").getSprite ();
		this.tile50 = this.setObj.getChildByName ("tile50").getSprite ();
		this.tile80 = this.setObj.getChildByName ("tile80").getSprite ();
		this.tile120 = this.setObj.getChildByName ("tile120").getSprite ();

		this.arpeggio = this.setObj.getChildByName ("arpeggio").getSprite ();

		this.octave8va = this.setObj.getChildByName ("octave8va").getSprite ();
		this.octave8vb = this.setObj.getChildByName ("octave8vb").getSprite ();
		this.octave15ma = this.setObj.getChildByName ("octave15ma").getSprite ();
		this.octave15mb = this.setObj.getChildByName ("octave15mb").getSprite ();

		this.letRing = this.setObj.getChildByName ("letRing").getSprite ();
		this.crescendo = this.setObj.getChildByName ("crescendo").getSprite ();
		this.diminendo = this.setObj.getChildByName ("diminendo").getSprite ();

		this.accented = this.setObj.getChildByName ("accented").getSprite ();
		this.heavyAccented = this.setObj.getChildByName ("heavyAccented").getSprite ();

		this.tr = this.setObj.getChildByName ("tr").getSprite ();
		this.tr2 = this.setObj.getChildByName ("tr2").getSprite ();

		this.vibrato = this.setObj.getChildByName ("vibrato").getSprite ();
		this.vibrato1 = this.setObj.getChildByName ("vibrato1").getSprite ();
		this.vibrato2 = this.setObj.getChildByName ("vibrato2").getSprite ();

		this.ghostL = this.setObj.getChildByName ("ghostL").getSprite ();
		this.ghostR = this.setObj.getChildByName ("ghostR").getSprite ();
		this.plus = this.setObj.getChildByName ("plus").getSprite ();
		this.harmonic = this.setObj.getChildByName ("harmonic").getSprite ();
		this.harmonic1 = this.setObj.getChildByName ("harmonic1").getSprite ();
		this.rasg = this.setObj.getChildByName ("rasg").getSprite ();

		this.tremolo1 = this.setObj.getChildByName ("tremolo1").getSprite ();
		this.tremolo2 = this.setObj.getChildByName ("tremolo2").getSprite ();
		this.tremolo3 = this.setObj.getChildByName ("tremolo3").getSprite ();

		this.extendLine = this.setObj.getChildByName ("extendLine").getSprite ();


		// Dynamics children use a d_ prefix instead of the field name, e.g. dynamic_mp reads the
		// child d_mp.
		this.dynamic_ppp = this.setObj.getChildByName ("d_ppp").getSprite ();
		this.dynamic_pp = this.setObj.getChildByName ("d_pp").getSprite ();
		this.dynamic_p = this.setObj.getChildByName ("d_p").getSprite ();
		this.dynamic_mp = this.setObj.getChildByName ("d_mp").getSprite ();
		this.dynamic_mf = this.setObj.getChildByName ("d_mf").getSprite ();
		this.dynamic_f = this.setObj.getChildByName ("d_f").getSprite ();
		this.dynamic_ff = this.setObj.getChildByName ("d_ff").getSprite ();
		this.dynamic_fff = this.setObj.getChildByName ("d_fff").getSprite ();

		this.tempoSpriteMap = new Dictionary<string, Sprite> ();
		this.indexSpriteMap = new Dictionary<string, Sprite> ();
		// One pass fills both maps: for i = 3 the child tempo_3 is stored under key "3" and
		// index_3 under key "3" of the other map; only single digits are covered, so indexing with
		// "10" throws KeyNotFoundException.
		for (int i = 0; i < 10; i++) {
			Sprite s = this.setObj.getChildByName ("tempo_" + i).getSprite ();
			// i + "" converts the integer to its decimal string, which is the key form callers
			// must use, not the int itself.
			this.tempoSpriteMap [i + ""] = s;

			Sprite si = this.setObj.getChildByName ("index_" + i).getSprite ();
			this.indexSpriteMap [i + ""] = si;

		}


			
	}
}
