/*
 * The note-waterfall game ("别踩白块", WhiteBlocksScene). The bundled score is parsed through the
 * score engine; each sounding beat of its first track becomes a row (WhiteBlockBeatItem<N>) of four
 * cells with one black block (WhiteBlockNoteItem) in a random column, as tall as the beat lasts.
 * The rows fall at `speed` px/s, so the blocks come in the score's time. BlockTouchControl handles the
 * taps: the next block in order sounds its notes through MidiToolbox and scores, a long block
 * (shorter duration value than maxProPortionDura) is held, a tap on a white cell ends the run. A
 * block that leaves the bottom untapped ends it too. The over panel then offers a revive for 4 s;
 * reviving puts the missed row back above the bottom and a 3-2-1 countdown resumes the run.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenriRen;

public class WhiteBlockGameManager : MonoBehaviour
{
    public static WhiteBlockGameManager panelManager;

    // 结束界面: score(Text), revive(Button)/revive(倒计时Image), restart, back
    public Transform overPanelTran;
    // 掉落的行的父物体(底部对齐)
    public RectTransform blockParent;
    public Text scoreText;
    // 复活后的 3-2-1 倒计时
    public Text showTimeText;
    // 四分音符一行的高度
    public float rowHeight = 300;
    public float viewHeight = 1334;
    public float viewWidth = 750;
    public int columnNum = 4;

    /// <summary>px per second the rows fall (rowHeight per quarter note at the score's tempo).</summary>
    public float speed;
    public bool isRun;
    public int curCollisionIndex;
    public Action<int> scoreDelegate;
    public int scoreNum;
    /// <summary>Long rows → their duration value (1 whole, 2 half...); short ones are not added.</summary>
    public Dictionary<GameObject, byte> noteSliderIndexDic = new Dictionary<GameObject, byte>();
    public int maxProPortionDura = 4;
    // 黑块 → 音高 / 力度
    public Dictionary<GameObject, int[]> blockIndexDic = new Dictionary<GameObject, int[]>();
    public Dictionary<GameObject, int[]> dynamicDic = new Dictionary<GameObject, int[]>();
    /// <summary>Seconds left of the current countdown.</summary>
    public float curTime;
    /// <summary>0 none, 1 the revive chance (4 s), 2 the countdown before the run goes on.</summary>
    public int isTimer;
    /// <summary>The run stopped on a miss and may be revived.</summary>
    public bool isResurrection;
    /// <summary>The game is over: the over panel shows the final score.</summary>
    public bool isShowTime;
    /// <summary>The revive chance's countdown is running.</summary>
    public bool isCurTime;

    class Row
    {
        public float y, height;
        public int[] pitches, velocities;
        public byte duration;
        public int column;
        public GameObject obj;
    }

    private List<Row> rows = new List<Row>();
    private int nextIndex;      // 下一个要点的行
    private int createdIndex;   // 已创建到的行
    private int recycledIndex;  // 已回收到的行
    private Sprite noteSprite;

    void Awake()
    {
        panelManager = this;
        scoreDelegate = addScore;
    }

    void Start()
    {
        MIDIToolbox.MidiToolbox.create(0, 0);
        overPanelTran.Find("revive").GetComponent<Button>().onClick.AddListener(onReviveClick);
        overPanelTran.Find("restart").GetComponent<Button>().onClick.AddListener(Restart);
        overPanelTran.Find("back").GetComponent<Button>().onClick.AddListener(() => AIGameEntrance.ExitGameScene());
        RectTransform rect = blockParent.parent as RectTransform;
        if (rect != null && rect.rect.height > 0)
        {
            viewHeight = rect.rect.height;
            viewWidth = rect.rect.width;
        }
        parseScore(Application.streamingAssetsPath + "/ralvebex/xiaoxingxing.ralvebex");
        Restart();
    }

    void OnDestroy()
    {
        MIDIToolbox.MidiToolbox.midiToolbox_free();
        ZenriRen.ZenriRen.ralvebex_free();
        if (panelManager == this) panelManager = null;
    }

    /// <summary>
    /// One row per sounding beat of the first track, stacked upwards in time order.
    /// </summary>
    private void parseScore(string path)
    {
        RenderInfor renderInfor = new RenderInfor();
        renderInfor.spaceHeight = MusicNotationConfig.spaceHeight;
        renderInfor.baseNoteWidth = MusicNotationConfig.baseNoteWidth;
        ZenriRen.ZenriRen.newRalvebexRender();
        MusicScoreRender msRender = ZenriRen.ZenriRen.parse(path, 0, -1, 0, renderInfor, 0);
        if (msRender.trackRenderArr == null || msRender.trackNum == 0) return;
        TrackRender trackRender = msRender.trackRenderArr[0];
        float tempo = msRender.tempo > 0 ? msRender.tempo : 120;
        speed = rowHeight * tempo / 60;
        System.Random random = new System.Random(trackRender.beatRenderArr.Length);
        int column = -1;
        foreach (BeatRender beatRender in trackRender.beatRenderArr)
        {
            int[] pitches = NotationLayer.beatPitches(trackRender, beatRender);
            if (beatRender.isEmpty != 0 || pitches.Length == 0) continue;
            Row row = new Row();
            row.y = beatRender.beatOffsetTime * speed;
            row.height = beatRender.beatTime * speed;
            row.pitches = pitches;
            row.velocities = new int[pitches.Length];
            int k = 0;
            foreach (NoteRender note in beatRender.noteRenderArr)
            {
                if (note.isTied == 0) row.velocities[k++] = note.dynamic > 0 ? 40 + note.dynamic * 10 : 100;
            }
            row.duration = beatRender.duration;
            // 与上一行不同列
            int c = random.Next(columnNum - 1);
            row.column = column = c >= column && column >= 0 ? c + 1 : c;
            rows.Add(row);
        }
    }

    /// <summary>
    /// From the first row again, score 0, after a 3-2-1 countdown.
    /// </summary>
    public void Restart()
    {
        overPanelTran.Find("revive/revive").GetComponent<Image>().DOKill();
        overPanelTran.Find("revive").gameObject.SetActive(true);
        overPanelTran.gameObject.SetActive(false);
        for (int i = recycledIndex; i < createdIndex; i++) recycleRow(rows[i]);
        nextIndex = createdIndex = recycledIndex = 0;
        scoreNum = 0;
        scoreText.text = "0";
        isResurrection = isShowTime = isCurTime = false;
        blockParent.anchoredPosition = new Vector2(0, viewHeight / 2);
        startCountdown();
    }

    private void startCountdown()
    {
        isRun = false;
        isTimer = 2;
        curTime = 3;
        showTimeText.gameObject.SetActive(true);
        showTimeText.text = "3";
        updateRows();
    }

    private void addScore(int score)
    {
        scoreNum += score;
        scoreText.text = scoreNum.ToString();
    }

    /// <summary>
    /// Taps go in order: only the lowest row not yet tapped counts.
    /// </summary>
    public bool ContinuityClick(int index)
    {
        if (index != nextIndex) return false;
        nextIndex++;
        return true;
    }

    void Update()
    {
        if (isTimer == 1)
        {
            curTime -= Time.deltaTime;
            if (curTime <= 0) gameOver();
        }
        else if (isTimer == 2)
        {
            curTime -= Time.deltaTime;
            showTimeText.text = Mathf.CeilToInt(curTime).ToString();
            if (curTime <= 0)
            {
                isTimer = 0;
                showTimeText.gameObject.SetActive(false);
                isRun = true;
            }
        }
        if (!isRun) return;

        blockParent.anchoredPosition -= new Vector2(0, speed * Time.deltaTime);
        updateRows();
        float bottom = blockParent.anchoredPosition.y;
        if (nextIndex < rows.Count && rows[nextIndex].y + rows[nextIndex].height + bottom < 0)
        {
            missed(rows[nextIndex]);
        }
        else if (nextIndex >= rows.Count && (rows.Count == 0 || rows[rows.Count - 1].y + bottom < 0))
        {
            gameOver();
        }
    }

    /// <summary>
    /// Rows come in above the top and go back to the pool below the bottom.
    /// </summary>
    private void updateRows()
    {
        float bottom = blockParent.anchoredPosition.y;
        while (createdIndex < rows.Count && rows[createdIndex].y + bottom < viewHeight) createRow(createdIndex++);
        while (recycledIndex < Math.Min(createdIndex, nextIndex) && rows[recycledIndex].y + rows[recycledIndex].height + bottom < 0)
        {
            recycleRow(rows[recycledIndex++]);
        }
    }

    private void createRow(int index)
    {
        Row row = rows[index];
        WhiteBlockGameObjectPool pool = WhiteBlockGameObjectPool.objPoolInstance;
        GameObject rowObj = pool.GetGameObject("WhiteBlockBeat", buildRow);
        rowObj.name = "WhiteBlockBeatItem" + index;
        rowObj.transform.SetParent(blockParent, false);
        RectTransform rt = rowObj.GetComponent<RectTransform>();
        rt.anchorMin = rt.anchorMax = rt.pivot = Vector2.zero;
        rt.sizeDelta = new Vector2(viewWidth, row.height);
        rt.anchoredPosition = new Vector2(0, row.y);

        float cellWidth = viewWidth / columnNum;
        Transform cells = rowObj.transform.Find("CheckNotes");
        for (int i = 0; i < cells.childCount; i++)
        {
            Image cell = cells.GetChild(i).GetComponent<Image>();
            cell.DOKill();
            cell.color = new Color(1, 0, 0, 0);
            placeCell(cell.rectTransform, i * cellWidth, cellWidth, row.height);
        }

        GameObject note = rowObj.transform.Find("WhiteBlockNoteItem").gameObject;
        Image noteImage = note.GetComponent<Image>();
        noteImage.DOKill();
        noteImage.sprite = noteSprite;
        noteImage.color = Color.black;
        placeCell(noteImage.rectTransform, row.column * cellWidth, cellWidth, row.height);
        note.transform.Find("MoveBG").gameObject.SetActive(false);
        note.transform.Find("Text").gameObject.SetActive(false);
        blockIndexDic[note] = row.pitches;
        dynamicDic[note] = row.velocities;
        if (row.duration < maxProPortionDura) noteSliderIndexDic[rowObj] = row.duration;
        row.obj = rowObj;
    }

    private static void placeCell(RectTransform rt, float x, float width, float height)
    {
        rt.anchorMin = rt.anchorMax = rt.pivot = Vector2.zero;
        rt.sizeDelta = new Vector2(width, height);
        rt.anchoredPosition = new Vector2(x, 0);
    }

    /// <summary>
    /// A new row: the four white cells under "CheckNotes", then the black block with its hold
    /// background "MoveBG".
    /// </summary>
    private GameObject buildRow(GameObject template)
    {
        WhiteBlockGameObjectPool pool = WhiteBlockGameObjectPool.objPoolInstance;
        GameObject rowObj = Instantiate(template);
        Transform cells = rowObj.transform.Find("CheckNotes");
        for (int i = 0; i < columnNum; i++)
        {
            GameObject cell = pool.GetGameObject("checkNote", Instantiate);
            cell.name = "CheckNoteItem";
            cell.transform.SetParent(cells, false);
        }
        GameObject note = pool.GetGameObject("WhiteBlockNote", Instantiate);
        note.name = "WhiteBlockNoteItem";
        note.transform.SetParent(rowObj.transform, false);
        if (noteSprite == null) noteSprite = note.GetComponent<Image>().sprite;
        GameObject moveBG = pool.GetGameObject("moveBG", Instantiate);
        moveBG.name = "MoveBG";
        moveBG.transform.SetParent(note.transform, false);
        moveBG.transform.SetAsFirstSibling();
        return rowObj;
    }

    private void recycleRow(Row row)
    {
        if (row.obj == null) return;
        GameObject note = row.obj.transform.Find("WhiteBlockNoteItem").gameObject;
        blockIndexDic.Remove(note);
        dynamicDic.Remove(note);
        noteSliderIndexDic.Remove(row.obj);
        row.obj.name = "WhiteBlockBeatItem";
        WhiteBlockGameObjectPool.objPoolInstance.StoreObj("WhiteBlockBeat", row.obj);
        row.obj = null;
    }

    /// <summary>
    /// A block left the bottom untapped: it flashes red and the run stops as on a wrong tap.
    /// </summary>
    private void missed(Row row)
    {
        isRun = false;
        curCollisionIndex = nextIndex;
        Image noteImage = row.obj.transform.Find("WhiteBlockNoteItem").GetComponent<Image>();
        noteImage.color = Color.red;
        blockParent.anchoredPosition = new Vector2(0, -row.y);
        noteImage.DOFade(0.3f, 0.1f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
        {
            curTime = 4;
            isTimer = 1;
            isResurrection = true;
            isShowTime = false;
            isCurTime = true;
            overPanelTran.gameObject.SetActive(true);
            overPanelTran.Find("score").GetComponent<Text>().text = scoreNum + " 分";
            Image timeImage = overPanelTran.Find("revive/revive").GetComponent<Image>();
            timeImage.fillAmount = 1;
            timeImage.DOFillAmount(0, 4f);
        });
    }

    /// <summary>
    /// Revive within the 4 s: the row to play next is put back above the bottom, and the run goes
    /// on after the countdown.
    /// </summary>
    private void onReviveClick()
    {
        if (isTimer != 1 || !isResurrection) return;
        overPanelTran.Find("revive/revive").GetComponent<Image>().DOKill();
        overPanelTran.gameObject.SetActive(false);
        isResurrection = isCurTime = false;
        if (nextIndex < rows.Count)
        {
            Row row = rows[nextIndex];
            if (row.obj != null) row.obj.transform.Find("WhiteBlockNoteItem").GetComponent<Image>().color = Color.black;
            blockParent.anchoredPosition = new Vector2(0, 200 - row.y);
        }
        startCountdown();
    }

    /// <summary>
    /// The revive chance ran out or the song is over: the final score, no revive.
    /// </summary>
    private void gameOver()
    {
        isRun = false;
        isTimer = 0;
        isResurrection = isCurTime = false;
        isShowTime = true;
        overPanelTran.gameObject.SetActive(true);
        overPanelTran.Find("score").GetComponent<Text>().text = scoreNum + " 分";
        overPanelTran.Find("revive").gameObject.SetActive(false);
    }
}
