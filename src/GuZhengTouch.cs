/*
 * Handles pointer input on a guzheng string's touch areas. An object's role comes from its name:
 * "RightTouch" areas pluck and "LeftTouch" areas press. A left press shows an effect and a number,
 * and stores its string index in the shared panelManager.leftTouchStringIndex. A right touch
 * records its own string index. Leaving it or releasing it sets flags that the next Update turns
 * into a single MIDI note through MidiToolbox. If the plucked string is the one being pressed, the
 * note index is raised by one. Velocity starts at 90 and is replaced from touch pressure where the
 * device reports it.
 */
using DG.Tweening;
using MIDIToolbox;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuZhengTouch : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
{
    /// <summary>
    /// isEnter and isDown request a note from Update. isExit is set when a pointer enters a right
    /// area, and it gates OnPointerUp.
    /// </summary>
    bool isEnter, isDown, isExit;
    bool isSetDynamic;

    float pressureValue;
    float curTime;
    int frameNum;
    int stringIndex; //弦的序列
    Text numText;
    GameObject wellObj;
    /// <summary>
    /// A one-element array because midiToolbox_playNode takes arrays; its single value is the MIDI
    /// velocity used for every note this component plays.
    /// </summary>
    int[] dynamicArray = new int[1];  //MIDI力度
    /// <summary>
    /// -1 means no string is pressed, matching the shared value reset on left exit and release.
    /// </summary>
    int leftTouchStringIndex = -1;
    int rightTouchStringIndex;

    Transform curTran;
    private void Start()
    {
        dynamicArray[0] = 90;
    }
    private void Update()
    {
        // Pressure is sampled once per pluck request: exit and release set isSetDynamic and
        // SetDynamic clears it. Without pressure support the flag stays set and the velocity keeps
        // its last value.
        bool getTouchDynamic = isSetDynamic && Input.touchPressureSupported && Input.touchCount > 0;
        if (getTouchDynamic) SetDynamic();
        // A release pluck wins over a swipe pluck in the same frame; clearing isEnter keeps it to
        // one note.
        if (isDown)
        {
            DownPlayMIDI();
            isEnter = false;
        }
        if (isEnter) EnterPlayMIDI();
    }

    //设置力度
    void SetDynamic()
    {
        pressureValue = Input.GetTouch(0).pressure;
        Debug.Log(pressureValue + "按压力度");
        Debug.LogError(Input.GetTouch(0).maximumPossiblePressure + "声音的最大值");
        // Pressure below 1 maps to 50, from 1 up to but not including 3 to 80, and 3 or more to
        // 127; for example, pressure 2.0 gives velocity 80.
        if (pressureValue < 1) //弱
            dynamicArray[0] = 50;
        else if (pressureValue >= 1 && pressureValue < 3) //中
            dynamicArray[0] = 80;
        else  //强
            dynamicArray[0] = 127;
        isSetDynamic = false;
        pressureValue = 0;
    }

    void DownPlayMIDI()
    {
        int[] midiIndex = new int[1];
        int indexInt = 0;
        // When the plucked string is also the one pressed on the left, the note index is one above
        // the mapped value; for example, a mapped 10 plays 11.
        if (rightTouchStringIndex == GuZhengManager.panelManager.leftTouchStringIndex)
        {
            Debug.LogError(GuZhengManager.panelManager.guZhengStringObjDic[transform.gameObject]);

            indexInt = GuZhengManager.panelManager.guZhengStringObjDic[transform.gameObject] + 1;

            Debug.LogError(indexInt);

        }
        else
        {
            indexInt = GuZhengManager.panelManager.guZhengStringObjDic[transform.gameObject];
        }
        midiIndex[0] = indexInt;
        MidiToolbox.midiToolbox_playNode(midiIndex, dynamicArray);
        isDown = false;
    }

    void EnterPlayMIDI()
    {
        int[] midiIndex = new int[1];
        int indexInt = 0;
        if (rightTouchStringIndex == GuZhengManager.panelManager.leftTouchStringIndex)
        {
            indexInt = GuZhengManager.panelManager.guZhengStringObjDic[transform.gameObject] + 1;
        }
        else
        {
            indexInt = GuZhengManager.panelManager.guZhengStringObjDic[transform.gameObject];
        }
        midiIndex[0] = indexInt;
        MidiToolbox.midiToolbox_playNode(midiIndex, dynamicArray);
        isEnter = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Vector2 touchPos = new Vector2();
        Vector2 pos = eventData.position;

        string stringName;

        // Entering a right area arms OnPointerUp through isExit, hides the area's highlight,
        // darkens the string image and records the string index from the grandparent's name.
        if (transform.name.Contains("RightTouch"))
        {
            isExit = true;
            transform.GetComponent<Image>().DOFade(0, 0.01f);
            transform.parent.GetComponent<Image>().color = new Color(69.0f / 255.0f, 49.0f / 255.0f, 23.0f / 255.0f, 1);
            stringName = transform.parent.parent.name;
            rightTouchStringIndex = SubStringIndex(stringName);
        }
        else
        {

            Transform selfEffect = transform.parent.parent.Find("LeftEffect");
            selfEffect.SetAsFirstSibling();
            // The screen point is converted into Canvas-local coordinates, and only x is used, so
            // the effect slides along the string under the finger.
            bool  result = RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").GetComponent<RectTransform>(), pos, eventData.enterEventCamera, out touchPos);
            if (result)
            {
                selfEffect.localPosition = new Vector3(touchPos.x, 0, 0);
                selfEffect.GetComponent<Image>().DOFade(1, 0.2f);
            }
            numText = transform.parent.parent.Find("NumBG/NumText").GetComponent<Text>();
            stringIndex = GuZhengManager.panelManager.guZhengStringIndexDic[transform.gameObject];
            
            wellObj = transform.parent.parent.Find("NumBG/wellText").gameObject;
            // Strings at index 3 and 6 change their digit to 4 and 7 while pressed; other strings
            // show the wellText object instead. Exit and release restore the 3, 6 or hidden state.
            if (stringIndex == 3)
                numText.text = "4";
            else if (stringIndex == 6)
                numText.text = "7";
            else
                wellObj.SetActive(true);
            stringName = transform.parent.parent.name;
            leftTouchStringIndex = SubStringIndex(stringName);
            GuZhengManager.panelManager.leftTouchStringIndex = leftTouchStringIndex;
        }

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.GetComponent<Image>().DOFade(0, 0.01f);

        // Leaving a right area counts as a swipe pluck: isEnter makes Update play the note and
        // isSetDynamic samples pressure. EffectBG fades in over 0.1 s and back out after a 0.5 s
        // delay.
        if (transform.name.Contains("RightTouch"))
        {
            curTran = transform;
            isDown = false;
            isEnter = true;
            isExit = false;
            isSetDynamic = true;

            Transform effectBG;
            int[] midiIndex = new int[1];
            effectBG = transform.parent.parent.Find("EffectBG");
            effectBG.GetComponent<Image>().DOFade(1, 0.1f);
            effectBG.GetComponent<Image>().DOFade(0, 0.1f).SetDelay(0.5f);
            transform.parent.GetComponent<Image>().color = new Color(114 / 255.0f, 82.0f / 255.0f, 40.0f / 255.0f, 1);
            // Running tweens on the string are completed first, so repeated plucks restart the
            // shake from its rest position instead of stacking.
            transform.parent.DOComplete();
            transform.parent.DOShakePosition(0.5f, new Vector3(0, 5, 0),10,90,false,true);
        }
        else
        {
            if (stringIndex == 3)
                numText.text = "3";
            else if (stringIndex == 6)
                numText.text = "6";
            else
                wellObj.SetActive(false);
            transform.parent.parent.Find("LeftEffect").GetComponent<Image>().DOFade(0, 0.2f);
            // Clearing the shared press means later plucks play the unraised note.
            GuZhengManager.panelManager.leftTouchStringIndex = -1;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 pos = eventData.position;
        Vector2 touchPos = new Vector2();
        // Down separates areas by "LeftTouch", so any object whose name lacks it takes the
        // right-area branch.
        if (transform.name.Contains("LeftTouch"))
        {
            Transform selfEffect = transform.parent.parent.Find("LeftEffect");
            selfEffect.SetAsFirstSibling();
            bool result = RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").GetComponent<RectTransform>(), pos, eventData.enterEventCamera, out touchPos);
            if (result) 
            {
                selfEffect.localPosition = new Vector3(touchPos.x, 0, 0);
                selfEffect.GetComponent<Image>().DOFade(1, 0.2f);
            }
            numText = transform.parent.parent.Find("NumBG/NumText").GetComponent<Text>();
            stringIndex = GuZhengManager.panelManager.guZhengStringIndexDic[transform.gameObject];
            wellObj = transform.parent.parent.Find("NumBG/wellText").gameObject;
            if (stringIndex == 3)
                numText.text = "4";
            else if (stringIndex == 6)
                numText.text = "7";
            else
                wellObj.SetActive(true);
            string stringName = transform.parent.parent.name;
            leftTouchStringIndex = SubStringIndex(stringName);
            GuZhengManager.panelManager.leftTouchStringIndex = leftTouchStringIndex;
        }
        else
        {
            string stringName;
            stringName = transform.parent.parent.name;
            rightTouchStringIndex = SubStringIndex(stringName);
            transform.parent.GetComponent<Image>().color = new Color(69.0f / 255.0f, 49.0f / 255.0f, 23.0f / 255.0f, 1);
            transform.GetComponent<Image>().DOFade(0, 0.01f);
            Debug.LogError(rightTouchStringIndex);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release acts only after a right-area enter armed isExit; a right-area exit disarms it,
        // so releasing after a swipe plays no second note.
        if (!isExit)
        {
            return;
        }
        transform.GetComponent<Image>().DOFade(0, 0.01f);

        if (transform.name.Contains("RightTouch"))
        {
            // A tap without leaving the area sets isDown, so Update plays the note through
            // DownPlayMIDI.
            isDown = true;
            isSetDynamic = true;
            isEnter = false;

            Transform effectBG;
            effectBG = transform.parent.parent.Find("EffectBG");
            effectBG.GetComponent<Image>().DOFade(1, 0.1f);
            effectBG.GetComponent<Image>().DOFade(0, 0.1f).SetDelay(0.5f);

            transform.parent.GetComponent<Image>().color = new Color(114 / 255.0f, 82.0f / 255.0f, 40.0f / 255.0f, 1);
            int[] midiIndex = new int[1];
            midiIndex[0] = GuZhengManager.panelManager.guZhengStringObjDic[transform.gameObject];
        }
        else
        {
            if (stringIndex == 3)
                numText.text = "3";
            else if (stringIndex == 6)
                numText.text = "6";
            else
                wellObj.SetActive(false);
            transform.parent.parent.Find("LeftEffect").GetComponent<Image>().DOFade(0, 0.2f);
            GuZhengManager.panelManager.leftTouchStringIndex = -1;
        }
    }

    int SubStringIndex(string stringName)
    {
        // The index is the name's text from position 13 onward. Names shorter than 13 characters
        // make Substring throw, and a non-numeric remainder makes int.Parse throw FormatException.
        string indexStr = stringName.Substring(13);
        return int.Parse(indexStr);
    }

}
