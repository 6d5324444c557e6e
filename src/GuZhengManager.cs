/*
 * Builds and drives a guzheng playing screen: it lays out 21 string objects, maps their touch
 * areas to MIDI pitches and number labels, runs a three-second countdown before play, and wraps
 * MidiPlayer calls for tracks and the metronome. Awake parses the embedded tuning table, then
 * Start sets the singleton, finds the scene objects, wires the buttons and builds the strings, so
 * UpdateUI can only retune after Start has filled stringObjArr. The countdown state lives in
 * isTimer, curTime, currentTime, isRun and showTime, which PauseOrStart, Restart and the per-frame
 * Timer all read and write. The start/pause button's own label ("开始" or "暂停") also serves as play
 * state for PauseOrStart and Restart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

/// <summary>
/// Function:该类主要用于控制古筝界面中的UI，将显示字符串，设置按钮和触摸事件，与midi播放有关操作。
/// </summary>
public class GuZhengManager : MonoBehaviour
{

    /// <summary>
    /// 按键父物体 用于保存音乐播放时开始 暂停和重播按键
    /// </summary>
    private GameObject buttonParent;

    /// <summary>
    /// 是否开始播放 播放结束或者返回按键时变为false
    /// </summary>
    private bool isRun = false;


    /// <summary>
    /// 计时UI
    /// </summary>
    private GameObject showTime;
    /// <summary>
    /// 是否开始计时 0不计时  1数字计时
    /// </summary>
    private int isTimer = 0;
    /// <summary>
    /// 当前时间
    /// </summary>
    private float currentTime = 0;

    /// <summary>
    /// 乐谱
    /// </summary>
    private ZenriRen.MusicScoreRender musicScoreRender;

    /// <summary>
    /// 单例对象
    /// </summary>
    public static GuZhengManager panelManager;

    /// <summary>
    /// 是否开启节拍器
    /// </summary>
    private bool isMetronomeOn;

    /// <summary>
    /// 当前播放的时间
    /// </summary>
    private float curPlayTime;

    /// <summary>
    /// 是否开启MIDI音乐播放
    /// </summary>
    private bool enableMIDIPlay;

    /// <summary>
    /// 当前演奏的母弦当前左手触摸的弦
    /// </summary>
    public int leftTouchStringIndex = -1;

    /// <summary>
    /// 保存弦父物体
    /// </summary>
    private Transform guZhengStringParentTran;

    /// <summary>
    /// Left-segment sprites indexed by string number 0 to 20, so the array needs at least 21
    /// entries or CreateGuZhengString throws.
    /// </summary>
    public Sprite[] guZhengStringLArr;

    /// <summary>
    /// Right-segment sprites, indexed and sized the same way as guZhengStringLArr.
    /// </summary>
    public Sprite[] guZhengStringRArr;


    /// <summary>
    /// Filled from jsonDatas in Awake, one entry per key with entry 0 being D调. Every array inside
    /// an entry has 21 values ordered from the highest string (pitch 86) down, so string i reads
    /// index 20 - i.
    /// </summary>
    private List<GuZhengStringData> guZhengStringDataList;

    /// <summary>
    /// 右弦对象对应的音高
    /// </summary>
    public Dictionary<GameObject, int> guZhengStringObjDic = new Dictionary<GameObject, int>();

    /// <summary>
    /// 左弦对象对应的简谱数字
    /// </summary>
    public Dictionary<GameObject, int> guZhengStringIndexDic = new Dictionary<GameObject, int>();

    /// <summary>
    /// These five fields and the point fields below are scratch slots overwritten for each string
    /// in CreateGuZhengString and UpdateUI, so after a loop they refer to the last string handled.
    /// </summary>
    private GameObject leftStringObj;
    private GameObject rightStringObj;
    private GameObject numberObj;
    private GameObject effectBGObj;
    private GameObject leftEffect;
    /// <summary>
    /// 第一个点
    /// </summary>
    private GameObject pointObj1;
    /// <summary>
    /// 第二个点
    /// </summary>
    private GameObject pointObj2;

    /// <summary>
    /// Starting pitches for strings 0 to 20 in creation order. This is tuneArr of the D调 entry
    /// reversed, so it matches what UpdateUI(0) would assign.
    /// </summary>
    private int[] guZhengPitchArr = new int[] { 38, 40, 42, 45, 47, 50, 52, 54, 57, 59, 62, 64, 66, 69, 71, 74, 76, 78, 81, 83, 86 };
    /// <summary>
    /// Cycled with i % 5 for the first number labels: string 7 gets DtoneArr[2] = 3. This produces
    /// the same sequence as the D调 numArr read from index 20 - i.
    /// </summary>
    private int[] DtoneArr = new int[] { 1, 2, 3, 5, 6 };

    /// <summary>
    /// 左边5根弦原宽度：
    /// </summary>
    private float leftStringWidth = 160;
    /// <summary>
    /// 宽度递增值
    /// </summary>
    private float stringWidthSpace = 20;
    /// <summary>
    /// Countdown seconds shown in showTime. Timer counts it down to 0 and resets it to 3, and
    /// PauseOrStart also resets it to 3 when it stops a running countdown.
    /// </summary>
    private int curTime = 3;

    //动态调音
    private Transform toneBtnPanelTran;
    public int toneIndex = -1;
    /// <summary>
    /// Scratch reference to the current string's number text while strings are created.
    /// </summary>
    private Text numText;

    /// <summary>
    /// 间隔
    /// </summary>
    private int stringSpace = 60;


    List<GameObject> stringObjList = new List<GameObject>();
    /// <summary>
    /// Holds the 21 created strings by creation index. UpdateUI walks it with Length - 1 - i as the
    /// data index, so its length must equal the length of the JSON arrays.
    /// </summary>
    private GameObject[] stringObjArr = new GameObject[21];

    /// <summary>
    /// Label on the key button; UpdateUI writes the chosen entry's name into it.
    /// </summary>
    private Text changeToneText;
    private Button backBtn;
    private Button backChangepanelBtn;
    private Button changeToneBtn;

    /// <summary>
    /// Tuning table for seven keys. LitJson maps each object onto GuZhengStringData by member name.
    /// The fields read here are name, tuneArr (MIDI pitch per string), numArr (number label),
    /// pointNumArr (how many dots) and pointPosIndexArr (dot placement). Each array has 21 values
    /// listed from the highest string down.
    /// </summary>
    string jsonDatas = "[{\"name\": \"D调\",     \"type\": \"D调\",   \"toneArr\": [\"d3\", \"b2\", \"a2\", \"♯f2\", \"e2\", \"d2\", \"b1\", \"a1\", \"♯f1\", \"e1\", \"d1\", \"b\", \"a\", \"♯f\", \"e\", \"d\", \"B\", \"A\", \"♯F\", \"E\", \"D\"],    \"tuneArr\": [86, 83, 81, 78, 76, 74, 71, 69, 66, 64, 62, 59, 57, 54, 52, 50, 47, 45, 42, 40, 38],  \"pointPosIndexArr\": [2, 2, 2, 2, 2, 2, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1],  \"pointNumArr\": [2, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2],   \"numArr\": [1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1] }, {    \"name\": \"G调\",   \"type\": \"G调\",   \"toneArr\": [\"♭e3\", \"c3\", \"♭b2\", \"g2\", \"f2\", \"♭e2\", \"c2\", \"♭b1\", \"g1\", \"f1\", \"♭e1\", \"c1\", \"♭b\", \"g\", \"f\", \"♭e\", \"c\", \"♭B\", \"G\", \"F\", \"♭E\"],  \"tuneArr\": [86, 83, 81, 79, 76, 74, 71, 69, 67, 64, 62, 59, 57, 55, 52, 50, 47, 45, 43, 40, 38],  \"pointPosIndexArr\": [2, 2, 2, 2, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1],  \"pointNumArr\": [1, 1, 1, 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3, 3],   \"numArr\": [5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5] }, {    \"name\": \"C调\",   \"type\": \"C调\",   \"toneArr\": [\"♯c3\", \"b2\", \"♭a2\", \"♯f2\", \"e2\", \"♯c2\", \"b1\", \"♭a1\", \"♯f1\", \"e1\", \"♯c1\", \"b\", \"♭a\", \"♯f\", \"e\", \"♯c\", \"B\", \"♭A\", \"♯F\", \"E\", \"♯C\"],   \"tuneArr\": [86, 84, 81, 79, 76, 74, 72, 69, 67, 64, 62, 60, 57, 55, 52, 50, 48, 45, 43, 40, 38],  \"pointPosIndexArr\": [2, 2, 2, 2, 2, 2, 2, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1],  \"pointNumArr\": [2, 2, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2],   \"numArr\": [2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2] }, {    \"name\": \"F调\",   \"type\": \"F调\",   \"toneArr\": [\"d3\", \"c3\", \"a2\", \"g2\", \"f2\", \"d2\", \"c2\", \"a1\", \"g1\", \"f1\", \"d1\", \"c1\", \"a\", \"g\", \"f\", \"d\", \"c\", \"A\", \"G\", \"F\", \"D\"],   \"tuneArr\": [86, 84, 81, 79, 77, 74, 72, 69, 67, 65, 62, 60, 57, 55, 53, 50, 48, 45, 43, 41, 38],  \"pointPosIndexArr\": [2, 2, 2, 2, 2, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1],  \"pointNumArr\": [1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3],   \"numArr\": [6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6] }, {    \"name\": \"Bb调\",  \"type\": \"Bb调\",  \"toneArr\": [\"d3\", \"b2\", \"a2\", \"g2\", \"e2\", \"d2\", \"b1\", \"a1\", \"g1\", \"e1\", \"d1\", \"b\", \"a\", \"g\", \"e\", \"d\", \"B\", \"A\", \"G\", \"E\", \"D\"],    \"tuneArr\": [86, 84, 82, 79, 77, 74, 72, 70, 67, 65, 62, 60, 58, 55, 53, 50, 48, 46, 43, 41, 38],  \"pointPosIndexArr\": [2, 2, 2, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1],  \"pointNumArr\": [1, 1, 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3, 3, 3],   \"numArr\": [3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3] }, {    \"name\": \"A调\",   \"type\": \"A调\",   \"toneArr\": [\"♯c3\", \"♭b2\", \"♭a2\", \"♯f2\", \"♭e2\", \"♯c2\", \"♭b1\", \"♭a1\", \"♯f1\", \"♭e1\", \"♯c1\", \"♭b\", \"♭a\", \"♯f\", \"♭e\", \"♯c\", \"♭B\", \"♭A\", \"♯F\", \"♭E\", \"♯C\"],   \"tuneArr\": [85, 83, 81, 78, 76, 73, 71, 69, 66, 64, 61, 59, 57, 54, 52, 49, 47, 45, 42, 40, 37],  \"pointPosIndexArr\": [2, 2, 2, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1],  \"pointNumArr\": [1, 1, 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3, 3, 3],   \"numArr\": [3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3] }, {    \"name\": \"E调\",   \"type\": \"E调\",   \"toneArr\": [\"♯c3\", \"b2\", \"a2\", \"♯f2\", \"e2\", \"♯c2\", \"b1\", \"a1\", \"♯f1\", \"e1\", \"♯c1\", \"b\", \"a\", \"♯f\", \"e\", \"♯c\", \"B\", \"A\", \"♯F\", \"E\", \"♯C\"],   \"tuneArr\": [85, 83, 80, 78, 76, 73, 71, 68, 66, 64, 61, 59, 56, 54, 52, 49, 47, 44, 42, 40, 37],  \"pointPosIndexArr\": [2, 2, 2, 2, 2, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1],  \"pointNumArr\": [1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3],   \"numArr\": [6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6, 5, 3, 2, 1, 6] }]";


    /// <summary>
    /// Unity runs Awake before Start, so the list exists before CreateGuZhengString reads entry 0.
    /// </summary>
    void Awake()
    {
        // A malformed string or a member name that does not match GuZhengStringData makes this
        // call throw, and then the list stays null.
        guZhengStringDataList =
            JsonMapper.ToObject<List<GuZhengStringData>>(jsonDatas);
    }


    // Use this for initialization
    void Start()
    {
        //帧率设置
        Application.targetFrameRate = 60;

        // Assigned in Start rather than Awake, so other scripts reading panelManager in their own
        // Awake still see null.
        panelManager = this;
        // Must come before CreateGuZhengString, which parents every string under
        // guZhengStringParentTran found here.
        AccessGameObject();
        MIDIToolbox.MidiToolbox.create(1, 0);

        CreateGuZhengString();
    }


    /// <summary>
    /// 获取GameObject相关对象
    /// </summary>
    private void AccessGameObject()
    {
        //弦父物体
        guZhengStringParentTran = transform.Find("GuZhengStringParent");
        // GameObject.Find searches the whole scene, not this panel, and returns null when nothing
        // matches, which would make BtnAddListener throw.
        buttonParent = GameObject.Find("ButtonParent");
        toneBtnPanelTran = transform.Find("ToneBtnPanel");
        backBtn = transform.Find("BackBtn").GetComponent<Button>();
        backChangepanelBtn = toneBtnPanelTran.Find("Back").GetComponent<Button>();
        changeToneBtn = transform.Find("ChangeToneBtn").GetComponent<Button>();
        changeToneText = changeToneBtn.transform.Find("Text").GetComponent<Text>();
        // The countdown display is loaded from Resources and parented to this panel. If the prefab
        // path does not resolve, Load returns null and the instantiation fails.
        showTime = GameObject.Instantiate(Resources.Load("Prefabs/GuZheng/ShowTime") as GameObject);
        showTime.transform.SetParent(transform);
        // x is fixed at 667; y is half this panel's rect height above its pivot, which is the
        // panel's top edge when the pivot is centered.
        showTime.transform.localPosition = new Vector3(667, transform.GetComponent<RectTransform>().rect.height / 2f, 0);
        showTime.transform.localScale = Vector3.one;
        showTime.transform.localRotation = Quaternion.identity;
        // Stays hidden until PauseOrStart or Restart starts a countdown.
        showTime.SetActive(false);
        BtnAddListener(buttonParent);
    }

    /// <summary>
    /// 按键添加监听
    /// </summary>
    private void BtnAddListener(GameObject parent)
    {
        // The lambda passes the button itself so PauseOrStart can read and flip the label on its
        // child Text.
        parent.transform.Find("StartOrPauseBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            PauseOrStart(parent.transform.Find("StartOrPauseBtn").gameObject);
        });
        parent.transform.Find("Restart").GetComponent<Button>().onClick.AddListener(() =>
        {
            //再次重新播放
            Restart();
        });

        // Both touch maps are emptied before ExitGameScene runs.
        backBtn.onClick.AddListener(() =>
        {
            guZhengStringObjDic.Clear();
            guZhengStringIndexDic.Clear();
            AIGameEntrance.ExitGameScene();
        });

        // Slides the key panel to local y 0 over 0.5 s. The Back button and UpdateUI send it back
        // to y -1300.
        changeToneBtn.onClick.AddListener(() =>
        {
            toneBtnPanelTran.DOLocalMoveY(0, 0.5f);
        });
        backChangepanelBtn.onClick.AddListener(() =>
        {
            toneBtnPanelTran.DOLocalMoveY(-1300, 0.5f);
        });
    }

    void Update()
    {
        // Advances the countdown once per frame.
        Timer();
    }

    /// <summary>
    /// Three-second countdown. currentTime collects frame time, and each time it reaches one second
    /// curTime drops by one. From 3 the label reads 2 after about 1 s and 1 after about 2 s; at
    /// about 3 s curTime hits 0, the timer stops, isRun becomes true and the display hides.
    /// currentTime is set back to 0 rather than reduced by 1, so any overshoot past the second is
    /// dropped and each step lasts at least a full second.
    /// </summary>
    void Timer()
    {
        if (isTimer == 1)
        {
            currentTime += Time.deltaTime;
            if (currentTime >= 1)
            {
                curTime--;

                if (curTime == 0)
                {
                    isTimer = 0;
                    curTime = 3;
                    isRun = true;
                    showTime.SetActive(false); ;
                }
                // After a finished countdown this runs once curTime is already back at 3, so the
                // hidden label reads 3 for the next start.
                showTime.transform.Find("ShowTime").GetComponent<Text>().text = curTime.ToString();

                currentTime = 0;
            }
        }
    }

    /// <summary>
    /// 创建密集弦
    /// </summary>
    private void CreateGuZhengString()
    {
        // These locals are reassigned for every string and carry nothing between iterations.
        Transform pillowTran = null;
        RectTransform pillowR = null;
        RectTransform leftStringObjR = null;
        RectTransform rightStringObjR = null;
        RectTransform imageObjR = null;
        RectTransform numberR = null;
        RectTransform leftHeadR = null;
        RectTransform rightHeadR = null;
        RectTransform effectBgObjR = null;
        int guZhengPitch = 0;
        // Builds 21 strings, a count that the sprite arrays, guZhengPitchArr and stringObjArr all
        // have to match. Index 0 is the top string and gets the lowest pitch, 38.
        for (int i = 0; i < 21; i++)
        {
            // Takes an object from the pool under the "guZhengString" key and passes
            // CreateGameObject as the callback.
            GameObject guZhengString = GuZhengObjectPool.objPoolInstance.GetGameObject("guZhengString", CreateGameObject, null);
            guZhengString.name = "GuZhengString" + i;
            guZhengString.transform.SetParent(guZhengStringParentTran);
            //添加margin 值
            float margin = (Screen.height - 20 * (stringSpace)) / 2f;
            float sHeight = Screen.height;
            float sWidth = Screen.width;
            float posY = Screen.height / 2f - margin - i * (stringSpace);
            float fitScale = sHeight / sWidth / (1334 / 750f);
            posY *= fitScale;
            guZhengString.transform.localPosition = new Vector3(0, posY, 0);
            guZhengString.transform.localScale = Vector3.one;
            guZhengString.transform.localRotation = Quaternion.identity;
            imageObjR = guZhengString.GetComponent<RectTransform>();
            pillowTran = guZhengString.transform.Find("Pillow");
            leftStringObj = guZhengString.transform.Find("LeftString/LeftTouch").gameObject;
            rightStringObj = guZhengString.transform.Find("RightString/RightTouch").gameObject;
            numberObj = guZhengString.transform.Find("NumBG").gameObject;
            effectBGObj = guZhengString.transform.Find("EffectBG").gameObject;
            leftEffect = guZhengString.transform.Find("LeftEffect").gameObject;
            numText = guZhengString.transform.Find("NumBG/NumText").GetComponent<Text>();
            pointObj1 = numberObj.transform.Find("Point1").gameObject;
            pointObj2 = numberObj.transform.Find("Point2").gameObject;

            // This first label comes from DtoneArr; UpdateUI later replaces it with numArr values.
            numText.text = DtoneArr[(i % 5)] + "";
            // Fades the left touch image and the effect background to zero alpha almost at once.
            // They stay active, only invisible.
            leftStringObj.GetComponent<Image>().DOFade(0, 0.01f);
            effectBGObj.GetComponent<Image>().DOFade(0, 0.01f);
            leftHeadR = guZhengString.transform.Find("LeftHead").GetComponent<RectTransform>();
            rightHeadR = guZhengString.transform.Find("RightHead").GetComponent<RectTransform>();
            leftStringObjR = leftStringObj.transform.parent.GetComponent<RectTransform>();
            rightStringObjR = rightStringObj.transform.parent.GetComponent<RectTransform>();
            pillowR = pillowTran.GetComponent<RectTransform>();
            numberR = numberObj.GetComponent<RectTransform>();
            effectBgObjR = effectBGObj.GetComponent<RectTransform>();
            leftStringObjR.gameObject.GetComponent<Image>().sprite = guZhengStringLArr[i];
            rightStringObjR.gameObject.GetComponent<Image>().sprite = guZhengStringRArr[i];
            guZhengPitch = guZhengPitchArr[i];
            // Dictionary.Add throws on a key that is already present, which is why UpdateUI clears
            // both maps before adding again.
            guZhengStringObjDic.Add(rightStringObj, guZhengPitch);
            stringObjArr[i] = guZhengString;
            // Uses the D调 numbers reversed: string 0 reads numArr[20] = 1, string 3 reads
            // numArr[17] = 5.
            guZhengStringIndexDic.Add(leftStringObj, guZhengStringDataList[0].numArr[20 - i]);

            // The strings fall into five layout groups: 0–4, 5–9, 10–14, 15–19 and 20. In each
            // group the left segment is leftStringWidth + k * stringWidthSpace wide, where k is
            // the position within the group. It starts at a group-specific x. The right segment
            // takes the remaining width minus a 22-unit end gap, and the number, pillow and effect
            // sit at the left segment's end. This first group reads leftStringWidth without
            // setting it, so it relies on the field still holding 160.
            if (i < 5)
            {
                stringWidthSpace = 14;
                // Example for i = 2: width 160 + 28 = 188, x offset 41 and y 8, so the number,
                // pillow and effect land at x 229.
                leftStringObjR.sizeDelta = new Vector2(leftStringWidth + i * stringWidthSpace, 13f);
                leftStringObjR.anchoredPosition = new Vector2((39 + i), (10 - i));
                rightStringObjR.sizeDelta = new Vector2(imageObjR.rect.width - (leftStringWidth + i * stringWidthSpace) - (39 + i) - 22, 13f); ;
                rightStringObjR.anchoredPosition = new Vector2(-(22 + i), (10 - i));
                rightHeadR.anchoredPosition = new Vector2(-14, 6.5f);
                leftHeadR.anchoredPosition = new Vector2(27 + i, (6.5f - i));
                numberR.anchoredPosition = new Vector2(leftStringWidth + i * stringWidthSpace + (39 + i), (10 - i));
                pillowR.anchoredPosition = new Vector2(leftStringWidth + i * stringWidthSpace + (39 + i), (10 - i));
                effectBgObjR.anchoredPosition = new Vector2(leftStringWidth + i * stringWidthSpace + (39 + i), (10 - i));

                // Both dots stay at the prefab's own positions here, and Point3 is not touched
                // until UpdateUI.
                pointObj1.SetActive(true);
                pointObj2.SetActive(true);
            }
            else if (i >= 5 && i < 10)
            {
                // Overwrites the fields, so they keep the last group's values afterwards. Example
                // for i = 7: width 223 + 10 = 233 at x 71, so the number lands at 304 with y 6.
                stringWidthSpace = 5;
                leftStringWidth = 223;
                leftStringObjR.sizeDelta = new Vector2(leftStringWidth + (i - 5) * stringWidthSpace, 13f);
                leftStringObjR.anchoredPosition = new Vector2(51 + (i - 5) * 10, 6);
                rightStringObjR.sizeDelta = new Vector2(imageObjR.rect.width - (leftStringWidth + (i - 5) * stringWidthSpace) - (51 + (i - 5) * 10) - 22, 13f);
                rightStringObjR.anchoredPosition = new Vector2(-22, 6);
                rightHeadR.anchoredPosition = new Vector2(-14, 3.5f);
                leftHeadR.anchoredPosition = new Vector2(39 + (i - 5) * 10, 2.5f);
                numberR.anchoredPosition = new Vector2(leftStringWidth + (i - 5) * stringWidthSpace + (51 + (i - 5) * 10), 6);
                pillowR.anchoredPosition = new Vector2(leftStringWidth + (i - 5) * stringWidthSpace + (51 + (i - 5) * 10), 6);
                effectBgObjR.anchoredPosition = new Vector2(leftStringWidth + (i - 5) * stringWidthSpace + (51 + (i - 5) * 10), 6);
                pointObj1.SetActive(true);
            }
            else if (i >= 10 && i < 15)
            {

                // Example for i = 12: width 238 + 2 = 240 at x 141, so the number lands at 381.
                // This group sets no dot visibility and keeps the pooled object's state.
                stringWidthSpace = 1;
                leftStringWidth = 238;
                leftStringObjR.sizeDelta = new Vector2(leftStringWidth + (i - 10) * stringWidthSpace, 13f);
                leftStringObjR.anchoredPosition = new Vector2(111 + (i - 10) * 15, 1);
                rightStringObjR.sizeDelta = new Vector2(imageObjR.rect.width - (leftStringWidth + (i - 10) * stringWidthSpace) - (111 + (i - 10) * 15) - 22, 13f);
                rightStringObjR.anchoredPosition = new Vector2(-22, 1);
                rightHeadR.anchoredPosition = new Vector2(-14, 0);
                leftHeadR.anchoredPosition = new Vector2(99 + (i - 10) * 15, (1 - 3.5f));
                numberR.anchoredPosition = new Vector2(leftStringWidth + (i - 10) * stringWidthSpace + (111 + (i - 10) * 15), 1);
                pillowR.anchoredPosition = new Vector2(leftStringWidth + (i - 10) * stringWidthSpace + (111 + (i - 10) * 15), 1);
                effectBgObjR.anchoredPosition = new Vector2(leftStringWidth + (i - 10) * stringWidthSpace + (111 + (i - 10) * 15), 1);
            }
            else if (i >= 15 && i < 20)
            {
                // Example for i = 17: width 253 + 20 = 273 at x 183, so the number lands at 456.
                // Point1 is then raised to y 45.
                stringWidthSpace = 10;
                leftStringWidth = 253;
                leftStringObjR.sizeDelta = new Vector2(leftStringWidth + (i - 15) * stringWidthSpace, 13f);
                leftStringObjR.anchoredPosition = new Vector2(173 + (i - 15) * 5, -5);
                rightStringObjR.sizeDelta = new Vector2(imageObjR.rect.width - (leftStringWidth + (i - 15) * stringWidthSpace) - (173 + (i - 15) * 5) - 22, 13f);
                rightStringObjR.anchoredPosition = new Vector2(-22, -5);
                rightHeadR.anchoredPosition = new Vector2(-14, -8.5f);
                leftHeadR.anchoredPosition = new Vector2(161 + (i - 15) * 5, (-8.5f));
                numberR.anchoredPosition = new Vector2(leftStringWidth + (i - 15) * stringWidthSpace + (173 + (i - 15) * 5), -5);
                pillowR.anchoredPosition = new Vector2(leftStringWidth + (i - 15) * stringWidthSpace + (173 + (i - 15) * 5), -5);
                effectBgObjR.anchoredPosition = new Vector2(leftStringWidth + (i - 15) * stringWidthSpace + (173 + (i - 15) * 5), -5);
                pointObj1.SetActive(true);
                pointObj1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 45f);
            }
            else if (i == 20)
            {
                // The last string uses fixed numbers instead of the group formula: a left width of
                // 310 at x 192 ends at 502, where the number, pillow and effect are placed. The
                // right width is the string's width minus 524.
                stringWidthSpace = 10;
                leftStringWidth = 253;
                leftStringObjR.sizeDelta = new Vector2(250 + 60, 13f);
                leftStringObjR.anchoredPosition = new Vector2(173 + 19, -9);
                rightStringObjR.sizeDelta = new Vector2(imageObjR.rect.width - 310 - (192) - 22, 13f);
                rightStringObjR.anchoredPosition = new Vector2(-22, -9);
                rightHeadR.anchoredPosition = new Vector2(-14, -12.5f);
                leftHeadR.anchoredPosition = new Vector2(183, -12.5f);
                pillowR.anchoredPosition = new Vector2(502, -5);
                numberR.anchoredPosition = new Vector2(502, -5);
                effectBgObjR.anchoredPosition = new Vector2(502, -5);

                // Both dots are raised to 45 and 55, the same heights UpdateUI uses when
                // pointPosIndexArr is at least 2.
                pointObj1.SetActive(true);
                pointObj2.SetActive(true);
                pointObj1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 45f);
                pointObj2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 55f);
            }
        }
    }

    /// <summary>
    /// 更新UI显示
    /// </summary>
    public void UpdateUI(int value)
    {
        // Retunes every string to entry value of the table, which must be 0 to 6 or the list index
        // throws. It hides the key panel, empties both touch maps and relabels the key button
        // before the loop rebuilds the maps.
        toneBtnPanelTran.DOLocalMoveY(-1300, 0.5f);
        guZhengStringObjDic.Clear();
        guZhengStringIndexDic.Clear();
        GameObject stringObj = null;
        Transform indexObj = null;

        GameObject point1 = null;
        GameObject point2 = null;
        GameObject point3 = null;
        RectTransform point1rT = null;
        RectTransform point2rT = null;
        RectTransform point3rT = null;
        changeToneText.text = guZhengStringDataList[value].name;
        for (int i = 0; i < stringObjArr.Length; i++)
        {
            stringObj = stringObjArr[i];
            //获取数字
            indexObj = stringObj.transform.Find("NumBG");
            leftStringObj = stringObj.transform.Find("LeftString/LeftTouch").gameObject;
            rightStringObj = stringObj.transform.Find("RightString/RightTouch").gameObject;
            // String i reads data index 20 - i, so the top string gets the last number in numArr.
            indexObj.Find("NumText").GetComponent<Text>().text = guZhengStringDataList[value].numArr[stringObjArr.Length - 1 - i].ToString();
            point1 = indexObj.Find("Point1").gameObject;
            point2 = indexObj.Find("Point2").gameObject;
            point3 = indexObj.Find("Point3").gameObject;
            point1rT = point1.GetComponent<RectTransform>();
            point2rT = point2.GetComponent<RectTransform>();
            point3rT = point3.GetComponent<RectTransform>();
            // All three dots return to their low positions (5, -5, -15) on every call, so a raised
            // layout from an earlier key does not carry over.
            point1rT.anchoredPosition = new Vector2(0, 5f);
            point2rT.anchoredPosition = new Vector2(0, -5f);
            point3rT.anchoredPosition = new Vector2(0, -15);

            // A value of 2 shows dots 1–2, 3 shows all three, 1 shows dot 1, and anything else,
            // including 0, hides them all. When pointPosIndexArr is 2 or more, the shown dots move
            // up to 45, 55 and 65. Example for G调 on string 0: data index 20 has pointNum 3 and
            // pointPos 1, so three dots stay at the low positions.
            int curPointNumIndex = guZhengStringDataList[value].pointNumArr[stringObjArr.Length - 1 - i];
            if ((curPointNumIndex - 1) == 1)
            {
                point1.SetActive(true);
                point2.SetActive(true);
                point3.SetActive(false);
                if ((guZhengStringDataList[value].pointPosIndexArr[stringObjArr.Length - 1 - i] - 1) > 0)
                {
                    point1rT.anchoredPosition = new Vector2(0, 45f);
                    point2rT.anchoredPosition = new Vector2(0, 55f);
                }
            }
            else if ((curPointNumIndex - 2) == 1)
            {
                point1.SetActive(true);
                point2.SetActive(true);
                point3.SetActive(true);
                if ((guZhengStringDataList[value].pointPosIndexArr[stringObjArr.Length - 1 - i] - 1) > 0)
                {
                    point1rT.anchoredPosition = new Vector2(0, 45f);
                    point2rT.anchoredPosition = new Vector2(0, 55f);
                    point3rT.anchoredPosition = new Vector2(0, 65f);
                }
            }
            else if ((curPointNumIndex - 1) == 0)
            {
                point1.SetActive(true);
                point2.SetActive(false);
                point3.SetActive(false);
                if ((guZhengStringDataList[value].pointPosIndexArr[stringObjArr.Length - 1 - i] - 1) > 0)
                {
                    point1rT.anchoredPosition = new Vector2(0, 45f);
                }
            }
            else
            {
                point1.SetActive(false);
                point2.SetActive(false);
                point3.SetActive(false);
            }
            // The right touch area maps to the key's MIDI pitch and the left touch area to its
            // number label; these are the same maps CreateGuZhengString first filled.
            guZhengStringObjDic.Add(rightStringObj, guZhengStringDataList[value].tuneArr[stringObjArr.Length - 1 - i]);
            guZhengStringIndexDic.Add(leftStringObj, guZhengStringDataList[value].numArr[stringObjArr.Length - 1 - i]);
        }
    }



    /// <summary>
    /// 创建弦对象
    /// </summary>
    public GameObject CreateGameObject(GameObject fretGameObj)
    {
        // Clones the template and resets its local transform. CreateGuZhengString then reparents
        // the clone and sets its final position.
        GameObject fretObj = GameObject.Instantiate(fretGameObj);
        fretObj.transform.localPosition = new Vector3(0, 0f, 0f);
        fretObj.transform.localRotation = Quaternion.identity;
        fretObj.transform.localScale = Vector3.one;
        return fretObj;
    }

    /// <summary>
    /// 重置弦索引为空
    /// </summary>
    public void ResetIndex()
    {

    }

    /// <summary>
    /// 暂停或者开始
    /// </summary>
    /// <param name="obj"></param>
    public void PauseOrStart(GameObject obj)
    {
        // The button's label is the state: "开始" means stopped and "暂停" means counting down or
        // playing.
        if (obj.GetComponentInChildren<Text>().text == "开始")
        {
            // Starts the countdown from curTime, which is 3 unless an earlier countdown was left
            // unfinished.
            isTimer = 1;
            obj.GetComponentInChildren<Text>().text = "暂停";
            showTime.SetActive(true);
            showTime.transform.Find("ShowTime").GetComponent<Text>().text = curTime.ToString();
        }
        else
        {
            obj.GetComponentInChildren<Text>().text = "开始";
            // isTimer is only ever 0 or 1 here, so this branch runs exactly when a countdown is
            // running. It cancels the countdown and resets it to 3.
            if (1 <= isTimer || isTimer >= 3)
            {
                isTimer = 0;
                showTime.SetActive(false);
                curTime = 3;
            }
            // Stopping always ends the running state, whether it came from a finished countdown or
            // not.
            isRun = false;
        }
    }
    /// <summary>
    /// 重新播放
    /// </summary>
    public void Restart()
    {
        //设置索引对象为空
        ResetIndex();
        // Empties the pool's lookup dictionary before the play state is reset.
        GuZhengObjectPool.objPoolInstance.gameObjPoolDic.Clear();
        isTimer = 1;
        // Child 0 of ButtonParent must be the start/pause button with a "Text" child. Traces: with
        // the label "开始" everything stays stopped. While playing, this block stops it and the "暂停"
        // check below starts a fresh three-second countdown. During a countdown, both branches
        // keep it running from the current curTime.
        if (isRun || buttonParent.transform.GetChild(0).transform.Find("Text").GetComponent<Text>().text == "开始")
        {
            isTimer = 0;
            showTime.SetActive(false);
            isRun = false;
        }
        else
        {
            showTime.SetActive(true);
            showTime.transform.Find("ShowTime").GetComponent<Text>().text = curTime.ToString();
        }

        if (buttonParent.transform.GetChild(0).transform.Find("Text").GetComponent<Text>().text == "暂停")
        {
            isTimer = 1;
            showTime.SetActive(true);
            showTime.transform.Find("ShowTime").GetComponent<Text>().text = curTime.ToString();
        }

        // Rewinds the playback position so the next _playMIDI starts from time 0.
        curPlayTime = 0;
    }

    #region MIDI音效播放

    /// <summary>
    /// 播放MIDI音效
    /// </summary>
    public void PlayMIDI()
    {
        // Delegates to _playMIDI, which does nothing while enableMIDIPlay is false.
        _playMIDI();
    }

    /// <summary>
    /// 初始化MIDI播放
    /// </summary>
    private void initMIDIPlayer()
    {
        // On Android the streaming assets folder is packed inside the application and is not a
        // plain file path, so the soundfont is expected in persistentDataPath there.
        string sf2Path = Application.streamingAssetsPath + "/MIDI/guzheng.sf2";
        if (PlatformUtil.isAndroid())
        {
            sf2Path = Application.persistentDataPath + "/guzheng.sf2";
        }
        // The player is created against the score renderer's native handle. Score tracks are
        // switched off first and then the metronome track is switched on.
        IntPtr msRender = ZenriRen.ZenriRen.currentMSRenderPtr();
        MidiPlayer.createWithMSRender(msRender, sf2Path);

        //关闭预听音符音轨
        _turnOffAllTrack();
        // 打开节拍器音轨
        turnOnMetronome();
    }

    private void _playMIDI()
    {
        if (enableMIDIPlay)
        {
            // Starts playback at curPlayTime, which Restart sets back to 0.
            MidiPlayer.startAtTime(curPlayTime);
        }
    }

    private void _stopMIDI()
    {
        MidiPlayer.stop();
    }

    private void _setMidiSpeed(float speeds)
    {
        MidiPlayer.setSpeed(speeds);
    }

    private void _turnOnTrack(int trackIndex)
    {
        MidiPlayer.turnOnTrack(trackIndex);
    }

    private void _turnOffTrack(int trackIndex)
    {
        MidiPlayer.turnOffTrack(trackIndex);
    }

    private void _turnOnAllTrack()
    {
        // Score tracks are numbered 0 to trackNum - 1. The metronome track at trackNum lies
        // outside this range, so these loops never touch it.
        int trackCount = musicScoreRender.trackNum;
        for (int i = 0; i < trackCount; ++i)
        {
            _turnOnTrack(i);
        }
    }

    private void _turnOffAllTrack()
    {
        int trackCount = musicScoreRender.trackNum;
        for (int i = 0; i < trackCount; ++i)
        {
            _turnOffTrack(i);
        }
    }

    /// <summary>
    /// 节拍器打开/关闭操作
    /// </summary>
    private void _turnMetronomeOn(bool flag)
    {
        if (flag)
        {
            turnOnMetronome();
        }
        else
        {
            turnOffMetronome();
        }
    }

    /// <summary>
    /// 打开节拍器
    /// **请注意此方法仅针对对2345节拍或者68节拍有效
    /// </summary>
    public void turnOnMetronome()
    {
        // The metronome is the track just past the score tracks. With 3 score tracks (0–2) it is
        // track 3.
        int trackCount = musicScoreRender.trackNum;
        int metronTrackIdx = trackCount;
        _turnOnTrack(metronTrackIdx);
        isMetronomeOn = true;
    }
    /// <summary>
    /// 关闭节拍器
    /// **请注意此方法仅针对对2345节拍或者68节拍有效
    /// </summary>
    public void turnOffMetronome()
    {
        // Uses the same index as turnOnMetronome and clears isMetronomeOn after switching the
        // track off.
        int trackCount = musicScoreRender.trackNum;
        int metronTrackIdx = trackCount;
        _turnOffTrack(metronTrackIdx);
        isMetronomeOn = false;
    }
    #endregion
}
