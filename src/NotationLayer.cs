/*
 * What the two lesson layers share (MusicalNotationLayer: staff, NumberedNotationLayer: jianpu).
 * initData parses the score through the score engine, registers the node pools, builds the MIDI
 * player and lays out one row per shown track (track 0 = right hand / melody, leftHandTrackIndex =
 * left hand / accompaniment). While playing, the layer follows MidiPlayer's clock: the rows scroll
 * under a fixed cursor, only the measures in view are drawn and the nodes of the others go back to
 * their pools. In Study and Play the beats of the chosen hand are muted and judged: from the
 * keyboards (onKeyDown) or from the microphone (AudioProcess callbacks); Study waits at each beat
 * until it is played. Judgements go through AudioProcess.getNewStatus into GameScoreClass.
 */
using System;
using System.Collections.Generic;
using GameScoreSpace;
using MyUI;
using UnityEngine;
using UnityEngine.UI;
using ZenriRen;

/// <summary>
/// The tracks the player takes (NumberedNotationScene). The values are MusicalNotationLayer's hand
/// numbers: 0 = the first track (right hand / melody), the only one a one-track score has; 1 = the
/// second track (left hand / accompaniment); 2 = both.
/// </summary>
public enum HandMode
{
    All = 2,
    Leading = 1,
    Accompany = 0,
}

public abstract class NotationLayer : MonoBehaviour
{
    public delegate void GameScoreEvent(GameScore gameScore);
    public GameScoreEvent onGameOver;
    public GameScoreEvent onGameScoreUpdate;
    public Action onGameLockedPause;
    public Action onGameUnlockedClick;

    /// <summary>
    /// -1: the score has one track only, so only the first track can be taken.
    /// </summary>
    public int leftHandTrackIndex = -1;
    // 游标(当前时间)在视图中的x
    public float cursorOffsetWidth = 240;
    // 两行乐谱之间的距离
    public float rowSpace = 240;
    public float viewWidth = 1334;

    // status → score (index = AudioProcess.getNewStatus: 0 miss, 1 early, 4 late, 5 exact)
    public static float[] StatusRuleArr = new float[] { 0, 60, 0, 0, 80, 100 };
    // a beat can be played this long (s) before or after its time
    public static float JudgeWindow = 0.4f;

    protected MusicScoreRender msRender;
    protected GameObject spriteNode;
    protected float spaceHeight = MusicNotationConfig.spaceHeight;
    protected int headNum = MusicNotationConfig.headMeasureNum;

    class Expect
    {
        public int hand, track, beat;
        public float time, duration;
        public int[] pitches;
        public bool[] hit;
        public bool done;
    }

    private GameObject content;
    private GameObject lockNode;
    private List<int> rowTracks = new List<int>();
    private List<GameObject> rows = new List<GameObject>();
    private List<Dictionary<int, List<GameObject>>> drawnNodes = new List<Dictionary<int, List<GameObject>>>();
    private List<int[]> visibleArr = new List<int[]>();
    private List<float[]> measureOffsetArr = new List<float[]>();
    private List<Expect> expects = new List<Expect>();
    private List<int> audioPending = new List<int>();
    private int nextIndex, passIndex;
    private bool waiting;
    private int isRun;
    private float curTime, speed = 1, lockTime = -1;
    private int lockMeasureIndex = -1;
    private int handMode;
    private GameMode gameMode = GameMode.Listen;
    private PlayMode playMode = PlayMode.AudioProcess;
    private bool audioCreated;
    private GameScore lastGameScore;
    private bool hasGameScore;

    /// <summary>1 while playing, 0 otherwise.</summary>
    public int IsRun { get { return isRun; } }
    public bool IsMetronomeOn { get; private set; }
    public int Tempo { get { return msRender.tempo; } }

    protected abstract string soundFontName { get; }
    // 把一个小节的所有节点画到 row 上
    protected abstract void drawMeasure(GameObject row, TrackRender trackRender, int measureIndex, List<CCNode> nodes);
    protected virtual void drawStaff(GameObject staff) { }
    protected virtual void createPools(ObjectPool pool) { }

    #region 数据

    protected void loadScore(string path)
    {
        Debug.Log("NotationLayer initData " + path);
        RenderInfor renderInfor = new RenderInfor();
        renderInfor.spaceHeight = MusicNotationConfig.spaceHeight;
        renderInfor.baseNoteWidth = MusicNotationConfig.baseNoteWidth;
        ZenriRen.ZenriRen.newRalvebexRender();
        msRender = ZenriRen.ZenriRen.parse(path, headNum, -1, 0, renderInfor, 0);
        if (msRender.trackRenderArr == null || msRender.trackNum == 0)
        {
            Debug.LogError("NotationLayer: the score could not be read " + path);
            msRender.trackRenderArr = new TrackRender[0];
            msRender.trackNum = 0;
            return;
        }
        if (msRender.tempo <= 0) msRender.tempo = msRender.trackRenderArr[0].majorTempo;
        BeatRender[] beatArr = msRender.trackRenderArr[0].beatRenderArr;
        if (msRender.totalTime <= 0 && beatArr.Length > 0) msRender.totalTime = beatArr[beatArr.Length - 1].beatOffsetTime + beatArr[beatArr.Length - 1].beatTime;
        leftHandTrackIndex = msRender.trackNum > 1 ? 1 : -1;
        handMode = leftHandTrackIndex == -1 ? 0 : 2;

        initPools();
        initView();

        string sf2Path = Application.streamingAssetsPath + "/MIDI/" + soundFontName;
        if (PlatformUtil.isAndroid()) sf2Path = Application.persistentDataPath + "/" + soundFontName;
        MidiPlayer.createWithMSRender(ZenriRen.ZenriRen.currentMSRenderPtr(), sf2Path);

        GameScoreClass.init(StatusRuleArr);
        GameScoreClass.OnGameScoreUpdate = onScoreUpdate;

        buildExpects();
        Reset();
    }

    /// <summary>
    /// The pools the node classes take from (GameObjectPanelExtend.clone by name).
    /// </summary>
    private void initPools()
    {
        ObjectPool pool = ObjectPool.getInstance();
        spriteNode = new GameObject("spriteNode", typeof(RectTransform));
        spriteNode.transform.SetParent(transform, false);
        spriteNode.SetActive(false);

        pool.createPool("ccNode", 300, new GameObject("ccNode", typeof(RectTransform)));
        GameObject imageNode = new GameObject("imageNode", typeof(RectTransform));
        imageNode.AddComponent<UISkewImage>();
        pool.createPool("imageNode", 1500, imageNode);
        pool.createPool("mnChordNameNode", 30, createTextNode("mnChordNameNode"));
        pool.createPool("lyricsNode", 60, createTextNode("lyricsNode"));
        createPools(pool);
    }

    private GameObject createTextNode(string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        Text text = go.AddComponent<Text>();
        text.fontSize = MNLyricsNode.LyricsFontSize;
        text.color = Color.black;
        text.alignment = TextAnchor.MiddleLeft;
        return go;
    }

    private static GameObject createChild(GameObject parent, string name, float y)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.SetParent(parent.transform, false);
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0, 0.5f);
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = new Vector2(0, y);
        return go;
    }

    /// <summary>
    /// Rows of the shown tracks (fixed staves behind, scrolling content in front) and the cursor.
    /// </summary>
    private void initView()
    {
        RectTransform rect = GetComponent<RectTransform>();
        if (rect != null && rect.rect.width > 0) viewWidth = rect.rect.width;

        rowTracks.Clear();
        rowTracks.Add(0);
        if (leftHandTrackIndex != -1) rowTracks.Add(leftHandTrackIndex);

        GameObject staves = createChild(gameObject, "Staves", 0);
        content = createChild(gameObject, "Content", 0);
        for (int i = 0; i < rowTracks.Count; i++)
        {
            float y = (rowTracks.Count - 1) * rowSpace / 2 - i * rowSpace - 2 * spaceHeight;
            drawStaff(createChild(staves, "Staff" + i, y));
            rows.Add(createChild(content, "Track" + i, y));
            drawnNodes.Add(new Dictionary<int, List<GameObject>>());
            visibleArr.Add(null);
            MeasureRender[] measureArr = msRender.trackRenderArr[rowTracks[i]].measureRenderArr;
            float[] offsetArr = new float[measureArr.Length];
            for (int j = 0; j < offsetArr.Length; j++) offsetArr[j] = measureArr[j].measureOffsetWidth;
            measureOffsetArr.Add(offsetArr);
        }

        GameObject cursor = createChild(gameObject, "Cursor", 0);
        cursor.AddComponent<Image>().color = new Color(1, 0.4f, 0, 0.6f);
        cursor.setContentSize(new Vector2(3, rowTracks.Count * rowSpace));
        cursor.setPositionX(cursorOffsetWidth);
    }

    /// <summary>
    /// The beats the player has to play: the non-rest beats of the hand's tracks, in time order.
    /// </summary>
    private void buildExpects()
    {
        expects.Clear();
        if (gameMode == GameMode.Listen) return;
        for (int hand = 0; hand < rowTracks.Count; hand++)
        {
            int track = rowTracks[hand];
            if (!isHandTrack(track)) continue;
            TrackRender trackRender = msRender.trackRenderArr[track];
            for (int i = 0; i < trackRender.beatRenderArr.Length; i++)
            {
                BeatRender beatRender = trackRender.beatRenderArr[i];
                if (beatRender.measureRenderIndex < headNum || beatRender.isEmpty != 0) continue;
                int[] pitches = beatPitches(trackRender, beatRender);
                if (pitches.Length == 0) continue;
                Expect e = new Expect();
                e.hand = hand; e.track = track; e.beat = i; e.pitches = pitches;
                e.time = beatRender.beatOffsetTime; e.duration = beatRender.beatTime;
                expects.Add(e);
            }
        }
        expects.Sort((a, b) => a.time.CompareTo(b.time));
    }

    /// <summary>
    /// MIDI pitches of a beat's struck notes (tied continuations are not struck again): the open
    /// pitch of the note's string plus its fret.
    /// </summary>
    public static int[] beatPitches(TrackRender trackRender, BeatRender beatRender)
    {
        List<int> list = new List<int>();
        if (beatRender.noteRenderArr == null) return list.ToArray();
        foreach (NoteRender note in beatRender.noteRenderArr)
        {
            if (note.isTied != 0) continue;
            int open = 0;
            if (trackRender.tuneArr != null && note.index >= 1 && note.index <= trackRender.tuneArr.Length)
                open = trackRender.tuneArr[note.index - 1];
            list.Add(open + note.fret + trackRender.capo);
        }
        return list.ToArray();
    }

    private bool isHandTrack(int track)
    {
        if (handMode == 2) return track == 0 || track == leftHandTrackIndex;
        return handMode == 1 ? track == leftHandTrackIndex : track == 0;
    }

    #endregion

    #region 设置

    public void setPlayMode(PlayMode mode)
    {
        playMode = mode;
        if (mode == PlayMode.AudioProcess && !audioCreated)
        {
            AudioProcess.AudioProcess.create(32000f, 1, 0);
            AudioProcess.AudioProcess.audioInit();
            AudioProcess.AudioProcess.audioCallBackWith<AudioProcess.CallBackDelegate>(onStaveCallback, 1);
            AudioProcess.AudioProcess.enableRecognize(1);
            audioCreated = true;
        }
    }

    public void setGameMode(GameMode mode)
    {
        gameMode = mode;
        buildExpects();
    }

    /// <summary>
    /// 0 right hand (first track), 1 left hand (second track), 2 both.
    /// </summary>
    protected void changeHandMode(int hand)
    {
        handMode = hand;
        buildExpects();
    }

    public void setSpeed(float value)
    {
        speed = value;
        MidiPlayer.setSpeed(value);
    }

    public void turnOnMetronome()
    {
        IsMetronomeOn = true;
        MidiPlayer.turnOnTrack(msRender.trackNum);
    }

    public void turnOffMetronome()
    {
        IsMetronomeOn = false;
        MidiPlayer.turnOffTrack(msRender.trackNum);
    }

    /// <summary>
    /// VIP score for a non-member: the first 30% of the measures (at least one) can be seen and
    /// played; the rest is covered by a lock that leads to the payment page.
    /// </summary>
    public void lockStave()
    {
        if (msRender.trackNum == 0) return;
        TrackRender trackRender = msRender.trackRenderArr[0];
        int measureNum = trackRender.measureRenderArr.Length - headNum;
        lockMeasureIndex = headNum + Math.Max(1, measureNum * 3 / 10);
        if (lockMeasureIndex >= trackRender.measureRenderArr.Length) lockMeasureIndex = -1;
        if (lockMeasureIndex == -1) return;
        MeasureRender measureRender = trackRender.measureRenderArr[lockMeasureIndex];
        lockTime = trackRender.beatRenderArr[measureRender.beatOffsetLength].beatOffsetTime;

        lockNode = createChild(content, "LockNode", 0);
        lockNode.AddComponent<Image>().color = new Color(0.9f, 0.9f, 0.9f, 0.9f);
        lockNode.AddComponent<Button>().onClick.AddListener(() => { if (onGameUnlockedClick != null) onGameUnlockedClick(); });
        lockNode.setPositionX(measureRender.measureOffsetWidth + cursorOffsetWidth);
        lockNode.setContentSize(new Vector2(trackRender.totalWidth - measureRender.measureOffsetWidth + viewWidth, rowTracks.Count * rowSpace));
        for (int i = 0; i < rows.Count; i++) visibleArr[i] = null;
        scrollTo(curTime);
    }

    #endregion

    #region 播放控制

    public void Play()
    {
        if (msRender.trackNum == 0) return;
        if (lockTime >= 0 && curTime >= lockTime)
        {
            if (onGameLockedPause != null) onGameLockedPause();
            return;
        }
        for (int i = 0; i < msRender.trackNum; i++)
        {
            if (gameMode != GameMode.Listen && isHandTrack(i)) MidiPlayer.turnOffTrack(i);
            else MidiPlayer.turnOnTrack(i);
        }
        if (IsMetronomeOn) MidiPlayer.turnOnTrack(msRender.trackNum);
        else MidiPlayer.turnOffTrack(msRender.trackNum);
        MidiPlayer.setSpeed(speed);
        if (playMode == PlayMode.AudioProcess && gameMode != GameMode.Listen) AudioProcess.AudioProcess.start();
        isRun = 1;
        if (!waiting) MidiPlayer.startAtTime(curTime);
    }

    public void Pause()
    {
        if (isRun == 1)
        {
            MidiPlayer.stop();
            if (playMode == PlayMode.AudioProcess && gameMode != GameMode.Listen) AudioProcess.AudioProcess.pause();
        }
        isRun = 0;
    }

    /// <summary>
    /// Back to the start: stopped, nothing judged, the score cleared.
    /// </summary>
    public void Reset()
    {
        Pause();
        waiting = false;
        curTime = 0;
        nextIndex = passIndex = 0;
        audioPending.Clear();
        foreach (Expect e in expects)
        {
            e.done = false;
            e.hit = new bool[e.pitches.Length];
        }
        GameScoreClass.resetData();
        hasGameScore = false;
        if (content != null) scrollTo(0);
    }

    protected void Update()
    {
        if (isRun != 1) return;
        if (!waiting) curTime = MidiPlayer.curTime();
        if (lockTime >= 0 && curTime >= lockTime)
        {
            Pause();
            curTime = lockTime;
            scrollTo(curTime);
            if (onGameLockedPause != null) onGameLockedPause();
            return;
        }
        follow();
        scrollTo(curTime);
        if (curTime >= msRender.totalTime && !waiting)
        {
            for (; passIndex < expects.Count; passIndex++) if (!expects[passIndex].done) judge(passIndex, 0, 0);
            gameOver();
        }
    }

    private void gameOver()
    {
        Pause();
        if (onGameOver != null) onGameOver(hasGameScore ? lastGameScore : new GameScore());
        Reset();
    }

    protected void OnDestroy()
    {
        if (GameScoreClass.OnGameScoreUpdate == (GameScoreClass.GameScoreUpdateEvent)onScoreUpdate) GameScoreClass.OnGameScoreUpdate = null;
        GameScoreClass.free();
        MidiPlayer.stop();
        MidiPlayer.free();
        if (audioCreated)
        {
            AudioProcess.AudioProcess.pause();
            AudioProcess.AudioProcess.free();
        }
        ZenriRen.ZenriRen.ralvebex_free();
    }

    #endregion

    #region 判定

    /// <summary>
    /// Runs each frame while playing: shows the coming beats, waits in Study mode, counts misses.
    /// </summary>
    private void follow()
    {
        float lead = 0.3f * speed;
        for (; nextIndex < expects.Count && expects[nextIndex].time <= curTime + lead; nextIndex++)
        {
            Expect e = expects[nextIndex];
            if (playMode == PlayMode.AudioProcess) dispatchAudio(nextIndex);
            else beatComing(e.hand, e.pitches);
        }
        while (passIndex < expects.Count)
        {
            Expect e = expects[passIndex];
            if (!e.done && gameMode == GameMode.Study && curTime >= e.time)
            {
                if (!waiting)
                {
                    waiting = true;
                    curTime = e.time;
                    MidiPlayer.stop();
                }
                break;
            }
            // 音频识别要等识别结果(拍子时长之内)
            float window = JudgeWindow * speed + (playMode == PlayMode.AudioProcess ? e.duration : 0);
            if (!e.done && curTime <= e.time + window) break;
            if (!e.done) judge(passIndex, 0, 0);
            passIndex++;
        }
    }

    /// <summary>
    /// The next beat of a hand is near (keyboard input): MusicalNotationLayer lights its keys.
    /// </summary>
    protected virtual void beatComing(int hand, int[] pitches) { }

    /// <summary>
    /// A key pressed on the virtual or the OTG keyboard: it counts for the first open beat near the
    /// cursor that needs it; when all of a beat's keys are down the beat is judged by its offset.
    /// </summary>
    protected void keyDown(int pitch)
    {
        if (isRun != 1 || gameMode == GameMode.Listen) return;
        for (int i = passIndex; i < expects.Count; i++)
        {
            Expect e = expects[i];
            if (e.time > curTime + JudgeWindow * speed) break;
            if (e.done) continue;
            int k = Array.IndexOf(e.pitches, pitch);
            if (k < 0 || e.hit[k]) continue;
            e.hit[k] = true;
            if (Array.IndexOf(e.hit, false) < 0)
            {
                // 偏移以20毫秒为单位(与音频识别相同, ±3以内为准确)
                judge(i, 1, (int)Math.Round((curTime - e.time) / speed * 50));
            }
            return;
        }
    }

    private void dispatchAudio(int index)
    {
        Expect e = expects[index];
        TrackRender trackRender = msRender.trackRenderArr[e.track];
        BeatRender beatRender = trackRender.beatRenderArr[e.beat];
        AudioProcess.AudioEvent audioEvent = new AudioProcess.AudioEvent();
        audioEvent.timeStamp = AudioProcess.AudioProcess.getTimeStamp() + (ulong)Math.Max(0, (e.time - curTime) / speed * 1000);
        audioEvent.duration = e.duration / speed * 1000;
        audioEvent.soundArr = beatRender.soundArr;
        audioEvent.beatIndex = e.beat;
        audioEvent._tuneArr = trackRender.tuneArr;
        audioEvent._adKey = trackRender._adKey;
        audioPending.Add(index);
        AudioProcess.AudioProcess.audioDispatch(audioEvent);
    }

    /// <summary>
    /// The recognizer's answer for a dispatched beat (reserve = its beatIndex; else the oldest).
    /// </summary>
    private void onStaveCallback(int status, int reserve, int isExistEndPoint, int offsetTime)
    {
        if (audioPending.Count == 0 || isRun != 1) return;
        int k = audioPending.FindIndex(i => expects[i].beat == reserve);
        int index = audioPending[k < 0 ? 0 : k];
        audioPending.RemoveAt(k < 0 ? 0 : k);
        if (!expects[index].done) judge(index, status, offsetTime);
    }

    private void judge(int index, int status, int offsetTime)
    {
        Expect e = expects[index];
        e.done = true;
        GameScoreClass.update(AudioProcess.AudioProcess.getNewStatus(status, offsetTime));
        if (waiting && index == passIndex)
        {
            waiting = false;
            if (isRun == 1) MidiPlayer.startAtTime(curTime);
        }
    }

    private void onScoreUpdate(GameScore gameScore)
    {
        lastGameScore = gameScore;
        hasGameScore = true;
        if (onGameScoreUpdate != null) onGameScoreUpdate(gameScore);
    }

    #endregion

    #region 滚动和节点复用

    /// <summary>
    /// x of the time t on the score: within the beat that holds t, in proportion to its time.
    /// </summary>
    protected float timeToX(float t)
    {
        BeatRender[] beatArr = msRender.trackRenderArr[0].beatRenderArr;
        int lo = 0, hi = beatArr.Length - 1;
        if (hi < 0) return 0;
        while (lo < hi)
        {
            int mid = (lo + hi + 1) / 2;
            if (beatArr[mid].beatOffsetTime <= t) lo = mid; else hi = mid - 1;
        }
        BeatRender beatRender = beatArr[lo];
        float ratio = beatRender.beatTime > 0 ? Mathf.Clamp01((t - beatRender.beatOffsetTime) / beatRender.beatTime) : 0;
        return beatRender.beatOffsetWidth + ratio * beatRender.beatWidth;
    }

    private void scrollTo(float t)
    {
        float x = timeToX(t);
        content.setPositionX(-x);
        for (int i = 0; i < rows.Count; i++)
        {
            int[] arr = ZenriRen.ZenriRen.reuse_createArr(x - cursorOffsetWidth, measureOffsetArr[i], viewWidth);
            if (ZenriRen.ZenriRen.reuse_isEqual(arr, visibleArr[i])) continue;
            visibleArr[i] = arr;
            refreshRow(i, arr);
        }
    }

    /// <summary>
    /// Measures that left the view give their nodes back; measures that came in are drawn.
    /// </summary>
    private void refreshRow(int row, int[] arr)
    {
        Dictionary<int, List<GameObject>> drawn = drawnNodes[row];
        int first = arr == null ? 0 : arr[0], last = arr == null ? -1 : arr[arr.Length - 1];
        if (lockMeasureIndex >= 0) last = Math.Min(last, lockMeasureIndex - 1);
        List<int> gone = new List<int>();
        foreach (int m in drawn.Keys) if (m < first || m > last) gone.Add(m);
        foreach (int m in gone)
        {
            foreach (GameObject go in drawn[m]) recycleNode(go);
            drawn.Remove(m);
        }
        TrackRender trackRender = msRender.trackRenderArr[rowTracks[row]];
        for (int m = first; m <= last; m++)
        {
            if (drawn.ContainsKey(m)) continue;
            List<CCNode> nodes = new List<CCNode>();
            drawMeasure(rows[row], trackRender, m, nodes);
            drawMeasureLyrics(trackRender, m, nodes);
            List<GameObject> list = new List<GameObject>();
            foreach (CCNode node in nodes)
            {
                rows[row].addChild(node.getGameObject());
                list.Add(node.getGameObject());
            }
            drawn[m] = list;
        }
    }

    private void drawMeasureLyrics(TrackRender trackRender, int m, List<CCNode> nodes)
    {
        if (trackRender.lyricsRenderArr == null) return;
        MeasureRender measureRender = trackRender.measureRenderArr[m];
        for (int i = 0; i < trackRender.lyricsRenderArr.Length; i++)
        {
            LyricsRender lyricsRender = trackRender.lyricsRenderArr[i];
            if (!inMeasure(measureRender, lyricsRender.beatRenderIndex)) continue;
            MNLyricsNode node = new MNLyricsNode();
            node.cursorOffsetWidth = cursorOffsetWidth;
            node.beatRenderArr = trackRender.beatRenderArr;
            node.lyricsRenderArr = trackRender.lyricsRenderArr;
            node.lyricsRender = lyricsRender;
            node.lyricsIndex = i;
            node.spriteNode = spriteNode;
            node.initLyricsNode();
            node.drawLyricsNode();
            nodes.Add(node);
        }
    }

    protected static bool inMeasure(MeasureRender measureRender, int beatRenderIndex)
    {
        return beatRenderIndex >= measureRender.beatOffsetLength && beatRenderIndex < measureRender.beatOffsetLength + measureRender.length;
    }

    /// <summary>
    /// Children first, then the node itself, each to the pool of its name (unknown names are
    /// destroyed by the pool).
    /// </summary>
    private static void recycleNode(GameObject go)
    {
        for (int i = go.transform.childCount - 1; i >= 0; i--) recycleNode(go.transform.GetChild(i).gameObject);
        ObjectPool pool = ObjectPool.getInstance();
        go.transform.SetParent(pool.getPoolRootObject().transform, false);
        pool[go.name] = go;
    }

    #endregion
}
