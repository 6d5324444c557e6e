/*
 * Builds the virtual keyboard from the numbered Image children of "Harpsichord" and connects their
 * ControlSwitch components to outside callers. Upward, pointer callbacks from each key pass
 * through onKeyboardDown and onKeyboardUp to onKeyDownEvent and onKeyUpEvent. Downward,
 * setKeyboardDown and clearKeyboardDownStatus reach each key's setKeyUpDown through keyEventDict.
 * Outside key numbers are 12 lower than the key objects' names, and both directions apply that
 * shift. Start must have run before the downward calls can find any key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 虚拟键盘操作
/// </summary>
public class KeyboardControl : MonoBehaviour
{
    public delegate void KeyboardEvent(int note,bool play);
    public KeyboardControl.KeyboardEvent onKeyDownEvent;
	public KeyboardControl.KeyboardEvent onKeyUpEvent;

    private delegate void SetKeyboardEvent(int key, int hand, bool isDown);
    /// <summary>
    /// Maps a key object's name to its setKeyUpDown. It is filled in Start and stays empty until
    /// then.
    /// </summary>
    private readonly Dictionary<string, SetKeyboardEvent> keyEventDict = new Dictionary<string, SetKeyboardEvent>();

    private Image[] imgs;

    // Use this for initialization
    void Start()
    {
        imgs = transform.Find("Harpsichord").GetComponentsInChildren<Image>();
        for (var i = 0; i < imgs.Length; i++)
        {
            // Children without numeric names get null from ControlSwitch.Get and are skipped.
            int num = i;
            ControlSwitch sw =  ControlSwitch.Get(imgs[num].gameObject);
            if (sw != null)
            {
                sw.onkeyDown = new ControlSwitch.KeyDownEvent((int key, bool play) =>
                {
                    onKeyboardDown(key, play);
                });
                sw.onkeyUp = new ControlSwitch.KeyDownEvent((int key, bool play) =>
                {
                    onKeyboardUp(key, play);
                });

                // With duplicate names, only the first key is registered for highlighting,
                // although every key's callbacks are still wired.
                if (!keyEventDict.ContainsKey(imgs[num].name)) {
                    keyEventDict.Add(imgs[num].name, new SetKeyboardEvent(ControlSwitch.Get(imgs[num].gameObject).setKeyUpDown));
                }
            }
        }
    }

    //隐藏刻度条
    public void hiddenScaleBar(bool isHidden) {
        if (isHidden)
        {
            gameObject.getChildByName("NoticeBoard").SetActive(false);
            GameObject board = gameObject.getChildByName("Harpsichord");
            board.setPositionOffsetTop(0);
        }
        else {
            gameObject.getChildByName("NoticeBoard").SetActive(true);
            GameObject board = gameObject.getChildByName("Harpsichord");
            board.setPositionOffsetTop(50);
        }
    }

    //清楚缓存的按键状态
    public void clearKeyboardDownStatus() {

        foreach (KeyValuePair<string, SetKeyboardEvent> kv in keyEventDict)
        {
                // Parsing succeeds because only names accepted by ControlSwitch.Get were added.
                // hand -1 returns every key to its original colour regardless of the key number.
                kv.Value(int.Parse(kv.Key), -1, false);
        }
    }

    public void setKeyboardDown(int key,int hand, bool isDown)
    {
        // For example, an outside key 0 looks up the object named "12". The shifted value is
        // passed on so it matches that key's keyNum. Numbers with no key are ignored.
        key += 12;
        if (keyEventDict.ContainsKey(key.ToString()))
        {
            keyEventDict[key.ToString()](key, hand, isDown);
        }
    }

    private void onKeyboardDown(int key,bool play)
    {
        if (onKeyDownEvent != null)
        {
            // Undoes the shift, so the key named "12" is reported as 0.
            onKeyDownEvent(key - 12, play);
        }
    }

    private void onKeyboardUp(int key, bool play)
    {
        if (onKeyUpEvent != null)
        {
            onKeyUpEvent(key - 12, play);
        }
    }
}
