/*
 * Loads a prefab from Resources, clones it under the singleton's own GameObject and deactivates
 * the clone, then reads sprites off its named children into public fields and two maps keyed by
 * digit strings. Init runs from Awake, so both maps stay null until Awake has run, or if the clone
 * comes back null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NNSpriteSet : UnitySingleton<NNSpriteSet>
{
    private GameObject setObj;
    public Sprite unit44;
    public Sprite b;
    public Sprite dotted;
    public Sprite doubleDotted;
    public Sprite noteBackground;
    public Sprite sharp;
    public Sprite reset;
    public Sprite tile;
    public Sprite payin;
    public Sprite yaoyin;

    public Dictionary<string,Sprite> noteNumSpriteMap;
    public Dictionary<string, Sprite> tempoSpriteMap;


    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        Debug.Log("NNSpriteSet init");
        GameObject obj = Resources.Load<GameObject>("Prefabs/NNSpriteSet");
        this.setObj = obj.clone(false, string.Empty);
        if (this.setObj != null)
        {
            this.setObj.setParent(this.gameObject);
            this.setObj.SetActive(false);

            // The unit44 field is filled from the child named "unit4".
            unit44 = this.setObj.getChildByName("unit4").getSprite();
            b = this.setObj.getChildByName("b").getSprite();
            dotted = this.setObj.getChildByName("dotted").getSprite();
            doubleDotted = this.setObj.getChildByName("doubleDotted").getSprite();

            noteBackground = this.setObj.getChildByName("noteBackground").getSprite();
            sharp = this.setObj.getChildByName("sharp").getSprite();
            reset = this.setObj.getChildByName("reset").getSprite();
            tile = this.setObj.getChildByName("tile").getSprite();

            payin = this.setObj.getChildByName("payin").getSprite();
            yaoyin = this.setObj.getChildByName("yaoyin").getSprite();

            noteNumSpriteMap = new Dictionary<string, Sprite>();
            tempoSpriteMap = new Dictionary<string, Sprite>();
            // Digits 0 through 9 are tried; for example, i = 3 looks up "fret_3" and "tem_3" and
            // stores both under key "3".
            for (int i = 0; i < 10; i++ )
            {
                string num1 = "fret_" + i;
                Sprite tmpSp1 = this.setObj.getChildByName(num1).getSprite();
                // A null fret sprite leaves its key out of noteNumSpriteMap, whereas
                // tempoSpriteMap stores whatever is returned, null included.
                if(tmpSp1 != null)
                {
                    this.noteNumSpriteMap[i.ToString()] = tmpSp1;
                }
                
                string tem1 = "tem_" + i;
                Sprite tmpSp2 = this.setObj.getChildByName(tem1).getSprite();
                this.tempoSpriteMap[i.ToString()] = tmpSp2;
            }

        }
    }
}
