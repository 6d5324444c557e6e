/*
 * Colours one on-screen key and reports pointer activity on it. KeyboardControl gets instances
 * through Get, wires onkeyDown and onkeyUp, and calls setKeyUpDown to highlight keys by hand.
 * Pointer enter and exit on the key itself recolour it and raise those callbacks with the key
 * number parsed from the GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TimeUtil;

/// <summary>
/// 控制每个琴键的样式
/// </summary>
public class ControlSwitch : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
	private Image pianoImage;
	private Color oldColor;
	public delegate void KeyDownEvent(int key,bool play);

	public ControlSwitch.KeyDownEvent onkeyDown;
	public ControlSwitch.KeyDownEvent onkeyUp;

	private int keyNum;

	private Color downColor;
	private Color leftHandColor;
	private Color rightHandColor;

	private long downTime = 0;

    /// <summary>
    /// Returns null when the GameObject's name is not an integer, so only numerically named objects
    /// become keys. An existing component is reused, not duplicated.
    /// </summary>
    public static ControlSwitch Get(GameObject go)
    {
        int num;
        if (int.TryParse(go.name, out num))
        {
            ControlSwitch instance = go.GetComponent<ControlSwitch>();
            if (instance == null)
            {
                instance = go.AddComponent<ControlSwitch>();
            }
            return instance;
        }
        return null;
    }
	
	// Use this for initialization
	void Start () {
        pianoImage = transform.GetComponent<Image>();
		oldColor = pianoImage.color;
		downColor = new Color(0.7f,0.7f,0.7f,1);
		leftHandColor = UtilTools.hexToColor("00B5FFFF");
		rightHandColor = UtilTools.hexToColor("FF9300");
		// keyNum is what setKeyUpDown matches against and what both callbacks report, so key
		// objects must be named with their number.
		int.TryParse(gameObject.name,out keyNum);
	}

	public void setKeyUpDown(int key,int hand,bool isDown){

		// hand -1 restores the original colour whatever the key, so one call can reset every key.
		// For the matching key, hand 0, 1 and 2 each pick a colour, and any other hand leaves the
		// colour unchanged.
		if(hand == -1){
			pianoImage.color = oldColor;
        }else if(key == keyNum){
			if(isDown){
				if(hand == 0){
					pianoImage.color = rightHandColor;
				}else if(hand == 1){
					pianoImage.color = leftHandColor;
				}else if( hand == 2){
					pianoImage.color = downColor;
				}
			}
			else{
				pianoImage.color = oldColor;
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Entering the key counts as pressing it, so sliding across keys presses each one in turn.
		downTime = TimeUtil.TimeUtil.currentMillisecond();

        keyDown();  //触发按键按下会触发事件
	}

	public void OnPointerExit(PointerEventData eventData) {
		long timeOffset = TimeUtil.TimeUtil.currentMillisecond();
		// An exit less than 20 after the enter on the TimeUtil clock reports play as false, so a
		// pointer that only brushes across a key releases it without asking listeners to play.
		if(timeOffset - downTime < 20)
		{
			keyUp(false);
		}
		else
		{
			keyUp(true);
		}
	}

	private void keyDown()
	{
		pianoImage.color = downColor;

        if (onkeyDown!=null ) 
		{
			onkeyDown(keyNum,true);
		}
	}

	private void keyUp(bool  play)
	{
		pianoImage.color = oldColor;

        if (onkeyUp!=null ) 
		{
			onkeyUp(keyNum,play);
		}
	}
}
