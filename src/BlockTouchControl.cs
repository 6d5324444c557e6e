/*
 * Pointer events on a note or check item change the shared game state in
 * WhiteBlockGameManager.panelManager. A valid note press fades the block, adds score and sets
 * isDown, so the next Update plays and consumes its MIDI notes. A press on a block listed in
 * noteSliderIndexDic sets isSlider, and Update then grows the MoveBG bar each frame until it fills
 * and gives a bonus; pointer up stops it early. A press on a check item blinks it and then opens
 * the over panel with a four-second revive countdown. Start must run before any press, since it
 * caches the over-panel parts and the speed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class BlockTouchControl : MonoBehaviour,IPointerEnterHandler,IPointerUpHandler,IPointerDownHandler {
    private bool isSlider = false;
    private bool isEnter = false;
    private bool isDown = false;
    private Transform curDownTran = null;
    public Sprite bgSprite;
    /// <summary>
    /// Bar height and star offset build up in UI units and both reset to 0 on release or on
    /// completion.
    /// </summary>
    private float sliderBGHeight = 0;
    private float sliderBGChildY = 0;
    private float speed;
    private Text overScoreNumText;//结束界面的分数
    public Image overTimeBG;//结束界面的倒计时

    void Start() {
        // Transform.Find returns null if these child paths change, and the GetComponent call then
        // throws.
        overScoreNumText = WhiteBlockGameManager.panelManager.overPanelTran.Find("score").GetComponent<Text>();
        overTimeBG = WhiteBlockGameManager.panelManager.overPanelTran.Find("revive/revive").GetComponent<Image>();
        // The speed is copied once, so later changes to panelManager.speed do not reach this
        // block's bar.
        speed = WhiteBlockGameManager.panelManager.speed;
    }

    void Update() {
        if(isSlider) {
            UpdateSliderBG();
        }
        // This runs every frame but does nothing unless a press has set isDown.
        DownPlayMIDI();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if(transform.name.Contains("WhiteBlockNoteItem")) {
            isEnter = true;
        }
    }
    public void OnPointerUp(PointerEventData eventData) {
        string curName = null;
        string num = null;
        int curNoteIndex = 0;
        if(!WhiteBlockGameManager.panelManager.isRun) {//是否暂停状态
            return;
        }
        // Up is ignored while alpha is above 0.6. The press starts a 0.1 s fade from 1 to 0.3, so
        // a release before the fade passes 0.6 leaves the slider running.
        if(transform.GetComponent<Image>().color.a > 0.6f) {
            return;
        }
        if(transform.name.Contains("WhiteBlockNoteItem")) {//点击到黑块up的音符
            curName = transform.parent.name;
            // The parent name needs an integer after its first 18 characters, so
            // 'WhiteBlockBeatItem12' gives 12; any other shape makes Substring or int.Parse throw.
            num = curName.Substring(18);
            curNoteIndex = int.Parse(num);
            // Releasing stops the bar where it is and resets the counters, so the completion bonus
            // in UpdateSliderBG is not given.
            isSlider = false;
            sliderBGHeight = 0;//背景高度复位
            sliderBGChildY = 0;
        }
    }
    public void OnPointerDown(PointerEventData eventData) {
        string curName = null;
        string num = null;
        int curNoteIndex = 0;//当前正在更新的音符索引

        if(!WhiteBlockGameManager.panelManager.isRun) {//是否暂停状态
            return;
        }
        if(transform.name.Contains("CheckNoteItem")) {//点击到行数检测的音符
            // The check item sits two levels below the numbered row, so the grandparent's name is
            // parsed.
            curName = transform.parent.parent.name;
            num = curName.Substring(18);
            curNoteIndex = int.Parse(num);
            WhiteBlockGameManager.panelManager.curCollisionIndex = curNoteIndex;
            // Once the blink finishes, a press on a check item stops the run.
            changeAlpha(transform);
        }
        if(transform.name.Contains("WhiteBlockNoteItem")) {//点击到黑块上的音符
            // Alpha below 1 means the block was already tapped and is fading, so repeat taps score
            // nothing.
            if(transform.GetComponent<Image>().color.a < 1) {
                return;
            }
            curName = transform.parent.name;
            num = curName.Substring(18);
            curNoteIndex = int.Parse(num);
            // ContinuityClick decides from the row index whether this tap is in order; on false,
            // nothing changes.
            if(!WhiteBlockGameManager.panelManager.ContinuityClick(curNoteIndex)) {
                return;//点击是否连贯
            }
            // Moving the row to the last sibling draws it above the other rows.
            transform.parent.SetAsLastSibling();
            transform.GetComponent<Image>().DOFade(0.3f,0.1f);
            transform.GetComponent<Image>().sprite = bgSprite;
            WhiteBlockGameManager.panelManager.scoreDelegate(3);
            // The sound is played by DownPlayMIDI on this object's next Update, not here.
            isDown = true;
        }
        // This test runs after either branch and uses the parent's entry. Removing the entry stops
        // a second press on the same block from restarting the bar.
        if(WhiteBlockGameManager.panelManager.noteSliderIndexDic.ContainsKey(transform.parent.gameObject)
                && WhiteBlockGameManager.panelManager.noteSliderIndexDic[transform.parent.gameObject] < (byte)WhiteBlockGameManager.panelManager.maxProPortionDura) {//短音符不加入字典
            curDownTran = transform;
            isSlider = true;
            WhiteBlockGameManager.panelManager.noteSliderIndexDic.Remove(transform.parent.gameObject);
        }
    }

    private void UpdateSliderBG() {
        RectTransform rectTran;
        Transform bgTran = null;
        Transform starTran = null;
        Transform scoreTran = null;
        float width = 0;

        if(curDownTran != null) {
            if(curDownTran != transform) {
                return;
            }
            rectTran = transform.GetComponent<RectTransform>();
            width = rectTran.rect.width;
            bgTran = curDownTran.Find("MoveBG");
            starTran = bgTran.Find("Star");
            scoreTran = curDownTran.Find("Text");
            RectTransform moveBGRect = bgTran.GetComponent<RectTransform>();
            // The bar grows until it is 70 units shorter than the block. With speed 500 and a 0.02
            // s frame it grows 10 units per frame, and the star moves up by the same amount.
            if(moveBGRect.rect.height < rectTran.rect.height - 70) {
                bgTran.gameObject.SetActive(true);
                sliderBGHeight += speed * Time.deltaTime;
                sliderBGChildY += speed * Time.deltaTime;
                moveBGRect.sizeDelta = new Vector2(width,sliderBGHeight);
                starTran.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,sliderBGChildY);

            } else {
                // When the bar fills, the score label starts at the bar's middle, moves to local y
                // equal to the bar height plus 100 in 0.4 s, then fades out over 0.4 s.
                scoreTran.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,(sliderBGHeight / 2));
                scoreTran.gameObject.SetActive(true);
                scoreTran.DOLocalMoveY((sliderBGHeight + 100),0.4f).OnComplete(() => {
                    DOTween.ToAlpha(() => scoreTran.GetComponent<Text>().color,x => scoreTran.GetComponent<Text>().color = x,0,0.4f);
                });
                WhiteBlockGameManager.panelManager.scoreDelegate(4);
                // Four 0.1 s yoyo loops flash the star and leave it at its starting alpha.
                starTran.GetComponent<Image>().DOFade(1,0.1f).SetLoops(4,LoopType.Yoyo);
                sliderBGHeight = 0;//滑块组件高度
                sliderBGChildY = 0;//滑块滑动高度
                isSlider = false;
            }
        }
    }

    private void changeAlpha(Transform tran) {
        // Four 0.1 s yoyo loops blink the item for 0.4 s before the over panel opens.
        tran.GetComponent<Image>().DOFade(1,0.1f).SetLoops(4,LoopType.Yoyo).OnComplete(() => {
            WhiteBlockGameManager.panelManager.curTime = 4;
            WhiteBlockGameManager.panelManager.isRun = false;//割断滚动（游戏是否结束状态）
            WhiteBlockGameManager.panelManager.isTimer = 1;//当前是否为一机会倒计时状态
            WhiteBlockGameManager.panelManager.isResurrection = true;//当前已经复活
            WhiteBlockGameManager.panelManager.isShowTime = false;//是否游戏结束，显示原来分数
            WhiteBlockGameManager.panelManager.overPanelTran.gameObject.SetActive(true);
            WhiteBlockGameManager.panelManager.isCurTime = true;//是否只复活一次倒计时
            overScoreNumText.text = WhiteBlockGameManager.panelManager.scoreNum.ToString() + " 分";
            overTimeBG.fillAmount = 1;
            // The fill tween and curTime both use 4 seconds, and the fill restarts from full each
            // time.
            overTimeBG.DOFillAmount(0,4f);
        });
    }

    private void DownPlayMIDI() {
        // Taking this object's note and dynamics arrays out of the shared dictionaries makes each
        // tap play once; a missing entry is passed as null.
        if(isDown) {
            int[] dynamics = null;
            int[] nodes = null;
            if(WhiteBlockGameManager.panelManager.dynamicDic.ContainsKey(transform.gameObject)) {
                dynamics = WhiteBlockGameManager.panelManager.dynamicDic[transform.gameObject];
                WhiteBlockGameManager.panelManager.dynamicDic.Remove(transform.gameObject);
            }
            if(WhiteBlockGameManager.panelManager.blockIndexDic.ContainsKey(transform.gameObject)) {
                nodes = WhiteBlockGameManager.panelManager.blockIndexDic[transform.gameObject];
                WhiteBlockGameManager.panelManager.blockIndexDic.Remove(transform.gameObject);
            }
            MIDIToolbox.MidiToolbox.midiToolbox_playNode(nodes,dynamics,0,0);
            isEnter = false;
            isDown = false;
        }
    }

    private void EnterPlayMIDI() {
        if(isEnter) {
            // Unlike DownPlayMIDI, this indexes both dictionaries without checking, so it needs
            // entries for this object.
            int length = WhiteBlockGameManager.panelManager.blockIndexDic[transform.gameObject].Length;//当前音符按下音高数量
            int[] nodes = new int[length];
            //声明一个数组来存放当前音符按下的音符下表
            int[] dynamics = WhiteBlockGameManager.panelManager.dynamicDic[transform.gameObject];
            nodes = WhiteBlockGameManager.panelManager.blockIndexDic[transform.gameObject];
            Debug.Log(nodes.Length);
            MIDIToolbox.MidiToolbox.midiToolbox_playNode(nodes,dynamics,0,0);
            isEnter = false;
            Debug.LogError("enter播放midi");
            WhiteBlockGameManager.panelManager.blockIndexDic.Remove(transform.gameObject);
            WhiteBlockGameManager.panelManager.dynamicDic.Remove(transform.gameObject);
        }
    }
}
