/*
 * Runs a 21-string tuning screen, taking pitch readings from a native audio library and comparing
 * each one with a per-string target. The library reports each reading through the static
 * tuneCallBack. The reading is smoothed over a short window and then checked against rules built
 * from the preset chosen in jsonStr. In auto mode a reading picks the string whose rule range
 * contains it, scrolls the list to it and selects its toggle; in manual mode the toggle the user
 * selected is the target. The offset in Hz drives a colored cursor and a numeric readout, and an
 * offset under 1 Hz plays success animations that hold off new readings until they finish. List
 * position i and string number are mirrored (string = |i − 20| + 1), and the same mirroring
 * converts between toggle indexes and rule indexes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;
using AudioProcess;
using MyDll;
using LitJson;

public class TunerPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static native callback can only reach a panel through this field, so
    /// readings go to the most recently awakened panel.
    /// </summary>
    static TunerPanel instance;
    public Toggle autoToggle;
    public GameObject cursorObj;
    public GameObject cursorAnimObj;
    public Button backButton;
    public Dropdown dropDownItem;
    public UIWarpContent uiWarpContent;
    public GameObject scrollContentObj;
    public Text curContentText;

    public GameObject leftTailObj;
    public GameObject rightTailObj;
    public Text cursorText;
    public GameObject cursorTextObj;

    public GameObject successAnimObj;
    public GameObject successRightObj;
    public GameObject successCircleObj;

    public GameObject autoObj;
    public GameObject autoMarkObj;
    public Text autoText;



    Color redColor = ColorUtils.HexToColor("f53254");
    Color greenColor = ColorUtils.HexToColor("2BD57B");
    /// <summary>
    /// While true, dealWithFreData drops incoming readings and empties the smoothing window, and
    /// updateCursor returns at once. Set on a match; cleared when the success fade ends, or by
    /// resetMatchStatus two seconds after a toggle turns on.
    /// </summary>
    bool isShowMatch = false;
    /// <summary>
    /// Set when a valid reading arrives and cleared once moveCursor starts the fade, so a fresh
    /// reading ends resetCursorAnim's fade loop early.
    /// </summary>
    bool isShowCursor = false;

    /// <summary>
    /// Amplitude written into every smoothed reading built by getEffectData, in place of the
    /// sampled amplitudes.
    /// </summary>
    int SOUND_MAX = -24;
    /// <summary>
    /// Size of the sliding window in filterToneData; smoothing starts only once three readings are
    /// held.
    /// </summary>
    int CHECK_MAX_COUNT = 3;
    /// <summary>
    /// Fewest in-range readings getEffectData accepts, and the number of near-median readings that
    /// yields a plain average.
    /// </summary>
    int CHECK_MIN_COUNT = 2;
    /// <summary>
    /// Recent readings, oldest first; filterToneData edits and reads it under a lock.
    /// </summary>
    List<ToneData> toneDataQueue = new List<ToneData>();
    /// <summary>
    /// Frequency window: getEffectData counts readings in (55, 2200] and getMatchPos only searches
    /// readings inside (55, 2200).
    /// </summary>
    float instrumentMaxFre = 2200f;
    float instrumentMinFre = 55f;
    bool isAutoMode = true;
    /// <summary>
    /// Count of rules; setTunerInfo replaces it with ruleArr.Length, and it bounds the indexes used
    /// in getOffset and updateCursor.
    /// </summary>
    int ruleLength = 21;
    /// <summary>
    /// Selected list position, 0 to 20; 20 is string one because string number = |index − 20| + 1.
    /// </summary>
    int currentIndex = 20;
    /// <summary>
    /// Initial width only; Start overwrites it with the cursor parent's width, which moveCursor
    /// uses to clamp cursor travel.
    /// </summary>
    float cursorBgWidth = 750f;
    /// <summary>
    /// Unix time in milliseconds of the last auto-mode string switch, used to hold a selection for
    /// 800 ms.
    /// </summary>
    long currentTime = 0;
    int instrumentIndex = 0;
    Color checkColor = ColorUtils.HexToColor("FF5656");
    /// <summary>
    /// True from the start of showSuccessAnimation until its fade-out completes; updateCursor
    /// ignores readings meanwhile.
    /// </summary>
    bool isShowSuccessAnim = false;
    /// <summary>
    /// Per-string target rules from PitchUtil.initSpecialTuner, indexed by tone index (0 is string
    /// one); null until Start runs initData.
    /// </summary>
    TunerRule[] ruleArr = null;
    /// <summary>
    /// Hz offset and cursor offset recorded at the last jump in updateCursor; small changes are
    /// eased from these anchors, and OnDisable zeroes them.
    /// </summary>
    private float preOff = 0f;
    private float preCurOff = 0f;
    /// <summary>
    /// Preset index into _guzhengTuneDatas; equal to the dropdown value.
    /// </summary>
    int curCheckType = 0;
    /// <summary>
    /// Presets parsed from jsonStr in Awake; read by the dropdown, the list items and initData.
    /// </summary>
    List<GuzhengTuneData> _guzhengTuneDatas;

    string jsonStr2 = @"[{""name"":""A调"",""type"":""A调"",""keys"":[{""name"":""一弦"",""key"":""♯c3""},{""name"":""二弦"",""key"":""b2""},
                       {""name"":""三弦"",""key"":""a2""},{""name"":""四弦"",""key"":""♯f2""},{""name"":""五弦"",""key"":""e2""},
                       {""name"":""六弦"",""key"":""♯c2""},{""name"":""七弦"",""key"":""b1""},{""name"":""八弦"",""key"":""a1""},
                       {""name"":""九弦"",""key"":""♯f1""},{""name"":""十弦"",""key"":""e1""},{""name"":""十一弦"",""key"":""♯c1""},
                       {""name"":""十二"",""key"":""b""},{""name"":""十三弦"",""key"":""a""},{""name"":""十四弦"",""key"":""♯f""},
                       {""name"":""十五弦"",""key"":""e""},{""name"":""十六弦"",""key"":""♯c""},{""name"":""十七弦"",""key"":""B""},
                       {""name"":""十八弦"",""key"":""A""},{""name"":""十九弦"",""key"":""♯F""},{""name"":""二十弦"",""key"":""E""},
                       {""name"":""二十一弦"",""key"":""♯C""}]},
                       {""name"":""♭A调/♯G调"",""type"":""♭A调"",""keys"":[{""name"":""一弦"",""key"":""c3""},
                       {""name"":""二弦"",""key"":""♭b2""},{""name"":""三弦"",""key"":""♭a2""},{""name"":""四弦"",""key"":""f2""},
                       {""name"":""五弦"",""key"":""♭e2""},{""name"":""六弦"",""key"":""c2""},{""name"":""七弦"",""key"":""♭b1""},
                       {""name"":""八弦"",""key"":""♭a1""},{""name"":""九弦"",""key"":""f1""},{""name"":""十弦"",""key"":""♭e1""},
                       {""name"":""十一弦"",""key"":""c1""},{""name"":""十二"",""key"":""♭b""},{""name"":""十三弦"",""key"":""♭a""},
                       {""name"":""十四弦"",""key"":""f""},{""name"":""十五弦"",""key"":""♭e""},{""name"":""十六弦"",""key"":""c""},
                       {""name"":""十七弦"",""key"":""♭B""},{""name"":""十八弦"",""key"":""♭A""},{""name"":""十九弦"",""key"":""F""},
                       {""name"":""二十弦"",""key"":""♭E""},{""name"":""二十一弦"",""key"":""C""}]},
                       {""name"":""♭A调/♯G调-第二种定弦"",""type"":""♭A调"",""keys"":[{""name"":""一弦"",""key"":""♭e3""},
                       {""name"":""二弦"",""key"":""c3""},{""name"":""三弦"",""key"":""♭b2""},{""name"":""四弦"",""key"":""♭a2""},
                       {""name"":""五弦"",""key"":""f2""},{""name"":""六弦"",""key"":""♭e2""},{""name"":""七弦"",""key"":""c2""},
                       {""name"":""八弦"",""key"":""♭b1""},{""name"":""九弦"",""key"":""♭a1""},{""name"":""十弦"",""key"":""f1""},
                       {""name"":""十一弦"",""key"":""♭e1""},{""name"":""十二"",""key"":""c1""},{""name"":""十三弦"",""key"":""♭b""},
                       {""name"":""十四弦"",""key"":""♭a""},{""name"":""十五弦"",""key"":""f""},{""name"":""十六弦"",""key"":""♭e""},
                       {""name"":""十七弦"",""key"":""c""},{""name"":""十八弦"",""key"":""♭B""},{""name"":""十九弦"",""key"":""♭A""},
                       {""name"":""二十弦"",""key"":""F""},{""name"":""二十一弦"",""key"":""♭E""}]},
                       {""name"":""♭B调/♯A调"",""type"":""♭B调"",""keys"":[{""name"":""一弦"",""key"":""d3""},
                       {""name"":""二弦"",""key"":""c3""},{""name"":""三弦"",""key"":""♭b2""},{""name"":""四弦"",""key"":""g2""}
                       ,{""name"":""五弦"",""key"":""f2""},{""name"":""六弦"",""key"":""d2""},{""name"":""七弦"",""key"":""c2""},
                       {""name"":""八弦"",""key"":""♭b1""},{""name"":""九弦"",""key"":""g1""},{""name"":""十弦"",""key"":""f1""},
                       {""name"":""十一弦"",""key"":""d1""},{""name"":""十二"",""key"":""c1""},{""name"":""十三弦"",""key"":""♭b""},
                       {""name"":""十四弦"",""key"":""g""},{""name"":""十五弦"",""key"":""f""},{""name"":""十六弦"",""key"":""d""},
                       {""name"":""十七弦"",""key"":""c""},{""name"":""十八弦"",""key"":""♭B""},{""name"":""十九弦"",""key"":""G""},
                       {""name"":""二十弦"",""key"":""F""},{""name"":""二十一弦"",""key"":""D""}]},
                       {""name"":""B调/♭C调"",""type"":""B调"",""keys"":[{""name"":""一弦"",""key"":""♯c3""},{""name"":""二弦"",""key"":""b2""}
                       ,{""name"":""三弦"",""key"":""♭a2""},{""name"":""四弦"",""key"":""♯f2""},{""name"":""五弦"",""key"":""♭e2""},
                       {""name"":""六弦"",""key"":""♯c2""},{""name"":""七弦"",""key"":""b1""},{""name"":""八弦"",""key"":""♭a1""},
                       {""name"":""九弦"",""key"":""♯f1""},{""name"":""十弦"",""key"":""♭e1""},{""name"":""十一弦"",""key"":""♯c1""},
                       {""name"":""十二"",""key"":""b""},{""name"":""十三弦"",""key"":""♭a""},{""name"":""十四弦"",""key"":""♯f""},
                       {""name"":""十五弦"",""key"":""♭e""},{""name"":""十六弦"",""key"":""♯c""},{""name"":""十七弦"",""key"":""B""},
                       {""name"":""十八弦"",""key"":""♭A""},{""name"":""十九弦"",""key"":""♯F""},{""name"":""二十弦"",""key"":""♭E""},
                       {""name"":""二十一弦"",""key"":""♯C""}]},
                       {""name"":""C调"",""type"":""C调"",""keys"":[{""name"":""一弦"",""key"":""d3""},{""name"":""二弦"",""key"":""c3""},
                       {""name"":""三弦"",""key"":""a2""},{""name"":""四弦"",""key"":""g2""},{""name"":""五弦"",""key"":""e2""},
                       {""name"":""六弦"",""key"":""d2""},{""name"":""七弦"",""key"":""c2""},{""name"":""八弦"",""key"":""a1""},
                       {""name"":""九弦"",""key"":""g1""},{""name"":""十弦"",""key"":""e1""},{""name"":""十一弦"",""key"":""d1""},
                       {""name"":""十二"",""key"":""c1""},{""name"":""十三弦"",""key"":""a""},{""name"":""十四弦"",""key"":""g""},
                       {""name"":""十五弦"",""key"":""e""},{""name"":""十六弦"",""key"":""d""},{""name"":""十七弦"",""key"":""c""},
                       {""name"":""十八弦"",""key"":""A""},{""name"":""十九弦"",""key"":""G""},{""name"":""二十弦"",""key"":""E""},
                       {""name"":""二十一弦"",""key"":""D""}]},
                       {""name"":""♯C调/♭D调"",""type"":""♯C调"",""keys"":[{""name"":""一弦"",""key"":""♯c3""},{""name"":""二弦"",""key"":""♭b2""},
                       {""name"":""三弦"",""key"":""♭a2""},{""name"":""四弦"",""key"":""f2""},{""name"":""五弦"",""key"":""♭e2""},
                       {""name"":""六弦"",""key"":""♯c2""},{""name"":""七弦"",""key"":""♭b1""},{""name"":""八弦"",""key"":""♭a1""},
                       {""name"":""九弦"",""key"":""f1""},{""name"":""十弦"",""key"":""♭e1""},{""name"":""十一弦"",""key"":""♯c1""},
                       {""name"":""十二"",""key"":""♭b""},{""name"":""十三弦"",""key"":""♭a""},{""name"":""十四弦"",""key"":""f""},
                       {""name"":""十五弦"",""key"":""♭e""},{""name"":""十六弦"",""key"":""♯c""},{""name"":""十七弦"",""key"":""♭B""},
                       {""name"":""十八弦"",""key"":""♭A""},{""name"":""十九弦"",""key"":""F""},{""name"":""二十弦"",""key"":""♭E""},
                       {""name"":""二十一弦"",""key"":""♯C""}]},
                       {""name"":""♯C调/♭D调-第二种定弦"",""type"":""♯C调"",""keys"":[{""name"":""一弦"",""key"":""♭e3""},
                       {""name"":""二弦"",""key"":""♯c3""},{""name"":""三弦"",""key"":""♭b2""},{""name"":""四弦"",""key"":""♭a2""},
                       {""name"":""五弦"",""key"":""f2""},{""name"":""六弦"",""key"":""♭e2""},{""name"":""七弦"",""key"":""♯c2""},
                       {""name"":""八弦"",""key"":""♭b1""},{""name"":""九弦"",""key"":""♭a1""},{""name"":""十弦"",""key"":""f1""},
                       {""name"":""十一弦"",""key"":""♭e1""},{""name"":""十二"",""key"":""♯c1""},{""name"":""十三弦"",""key"":""♭b""},
                       {""name"":""十四弦"",""key"":""♭a""},{""name"":""十五弦"",""key"":""f""},{""name"":""十六弦"",""key"":""♭e""},
                       {""name"":""十七弦"",""key"":""♯c""},{""name"":""十八弦"",""key"":""♭B""},{""name"":""十九弦"",""key"":""♭A""},
                       {""name"":""二十弦"",""key"":""F""},{""name"":""二十一弦"",""key"":""♭E""}]},
                       {""name"":""D调"",""type"":""D调"",""keys"":[{""name"":""一弦"",""key"":""d3""},{""name"":""二弦"",""key"":""b2""},{""name"":""三弦"",""key"":""a2""},
                       {""name"":""四弦"",""key"":""♯f2""},{""name"":""五弦"",""key"":""e2""},{""name"":""六弦"",""key"":""d2""},
                       {""name"":""七弦"",""key"":""b1""},{""name"":""八弦"",""key"":""a1""},{""name"":""九弦"",""key"":""♯f1""},
                       {""name"":""十弦"",""key"":""e1""},{""name"":""十一弦"",""key"":""d1""},{""name"":""十二"",""key"":""b""},
                       {""name"":""十三弦"",""key"":""a""},{""name"":""十四弦"",""key"":""♯f""},{""name"":""十五弦"",""key"":""e""},
                       {""name"":""十六弦"",""key"":""d""},{""name"":""十七弦"",""key"":""B""},{""name"":""十八弦"",""key"":""A""},
                       {""name"":""十九弦"",""key"":""♯F""},{""name"":""二十弦"",""key"":""E""},{""name"":""二十一弦"",""key"":""D""}]},
                       {""name"":""♭E调/♯D调"",""type"":""♭E调"",""keys"":[{""name"":""一弦"",""key"":""♭e3""},{""name"":""二弦"",""key"":""c3""},
                       {""name"":""三弦"",""key"":""♭b2""},{""name"":""四弦"",""key"":""g2""},{""name"":""五弦"",""key"":""f2""},
                       {""name"":""六弦"",""key"":""♭e2""},{""name"":""七弦"",""key"":""c2""},{""name"":""八弦"",""key"":""♭b1""},
                       {""name"":""九弦"",""key"":""g1""},{""name"":""十弦"",""key"":""f1""},{""name"":""十一弦"",""key"":""♭e1""},
                       {""name"":""十二"",""key"":""c1""},{""name"":""十三弦"",""key"":""♭b""},{""name"":""十四弦"",""key"":""g""},
                       {""name"":""十五弦"",""key"":""f""},{""name"":""十六弦"",""key"":""♭e""},{""name"":""十七弦"",""key"":""c""},
                       {""name"":""十八弦"",""key"":""♭B""},{""name"":""十九弦"",""key"":""G""},{""name"":""二十弦"",""key"":""F""},
                       {""name"":""二十一弦"",""key"":""♭E""}]},
                       {""name"":""E调/♭F调"",""type"":""E调"",""keys"":[{""name"":""一弦"",""key"":""♯c3""},{""name"":""二弦"",""key"":""b2""},
                       {""name"":""三弦"",""key"":""♭a2""},{""name"":""四弦"",""key"":""♯f2""},{""name"":""五弦"",""key"":""e2""},
                       {""name"":""六弦"",""key"":""♯c2""},{""name"":""七弦"",""key"":""b1""},{""name"":""八弦"",""key"":""♭a1""},
                       {""name"":""九弦"",""key"":""♯f1""},{""name"":""十弦"",""key"":""e1""},{""name"":""十一弦"",""key"":""♯c1""},
                       {""name"":""十二"",""key"":""b""},{""name"":""十三弦"",""key"":""♭a""},{""name"":""十四弦"",""key"":""♯f""},
                       {""name"":""十五弦"",""key"":""e""},{""name"":""十六弦"",""key"":""♯c""},{""name"":""十七弦"",""key"":""B""},
                       {""name"":""十八弦"",""key"":""♭A""},{""name"":""十九弦"",""key"":""♯F""},{""name"":""二十弦"",""key"":""E""},
                       {""name"":""二十一弦"",""key"":""♯C""}]},
                       {""name"":""F调"",""type"":""F调"",""keys"":[{""name"":""一弦"",""key"":""d3""},{""name"":""二弦"",""key"":""c3""},
                       {""name"":""三弦"",""key"":""a2""},{""name"":""四弦"",""key"":""g2""},{""name"":""五弦"",""key"":""f2""},
                       {""name"":""六弦"",""key"":""d2""},{""name"":""七弦"",""key"":""c2""},{""name"":""八弦"",""key"":""a1""},
                       {""name"":""九弦"",""key"":""g1""},{""name"":""十弦"",""key"":""f1""},{""name"":""十一弦"",""key"":""d1""},
                       {""name"":""十二"",""key"":""c1""},{""name"":""十三弦"",""key"":""a""},{""name"":""十四弦"",""key"":""g""},
                       {""name"":""十五弦"",""key"":""f""},{""name"":""十六弦"",""key"":""d""},{""name"":""十七弦"",""key"":""c""},
                       {""name"":""十八弦"",""key"":""A""},{""name"":""十九弦"",""key"":""G""},{""name"":""二十弦"",""key"":""F""},
                       {""name"":""二十一弦"",""key"":""D""}]},
                       {""name"":""G调"",""type"":""G调"",""keys"":[{""name"":""一弦"",""key"":""d3""},{""name"":""二弦"",""key"":""b2""},
                       {""name"":""三弦"",""key"":""a2""},{""name"":""四弦"",""key"":""g2""},{""name"":""五弦"",""key"":""e2""},
                       {""name"":""六弦"",""key"":""d2""},{""name"":""七弦"",""key"":""b1""},{""name"":""八弦"",""key"":""a1""},
                       {""name"":""九弦"",""key"":""g1""},{""name"":""十弦"",""key"":""e1""},{""name"":""十一弦"",""key"":""d1""},
                       {""name"":""十二"",""key"":""b""},{""name"":""十三弦"",""key"":""a""},{""name"":""十四弦"",""key"":""g""},
                       {""name"":""十五弦"",""key"":""e""},{""name"":""十六弦"",""key"":""d""},{""name"":""十七弦"",""key"":""B""},
                       {""name"":""十八弦"",""key"":""A""},{""name"":""十九弦"",""key"":""G""},{""name"":""二十弦"",""key"":""E""},
                       {""name"":""二十一弦"",""key"":""D""}]},
                       {""name"":""♯F调/♭G调"",""type"":""♯F调"",""keys"":[{""name"":""一弦"",""key"":""♯c3""},
                       {""name"":""二弦"",""key"":""♭b2""},{""name"":""三弦"",""key"":""♭a2""},{""name"":""四弦"",""key"":""♯f2""}
                       ,{""name"":""五弦"",""key"":""♭e2""},{""name"":""六弦"",""key"":""♯c2""},{""name"":""七弦"",""key"":""♭b1""},
                       {""name"":""八弦"",""key"":""♭a1""},{""name"":""九弦"",""key"":""♯f1""},{""name"":""十弦"",""key"":""♭e1""},
                       {""name"":""十一弦"",""key"":""♯c1""},{""name"":""十二"",""key"":""♭b""},{""name"":""十三弦"",""key"":""♭a""},
                       {""name"":""十四弦"",""key"":""♯f""},{""name"":""十五弦"",""key"":""♭e""},{""name"":""十六弦"",""key"":""♯c""},
                       {""name"":""十七弦"",""key"":""♭B""},{""name"":""十八弦"",""key"":""♭A""},{""name"":""十九弦"",""key"":""♯F""},
                       {""name"":""二十弦"",""key"":""♭E""},{""name"":""二十一弦"",""key"":""♯C""}]}
                       ]";


    /// <summary>
    /// Fourteen tuning presets, parsed in Awake. Each has a name (used as dropdown text), a type,
    /// toneArr holding the display names, and tuneArr holding numbers that initData converts to
    /// frequencies with PitchUtil.getFre. Entries run from string one to string twenty-one, so
    /// toneArr[0] labels list position 20; the list and the index arithmetic assume 21 entries per
    /// preset.
    /// </summary>
    string jsonStr = @"[{""name"":""D调"",""type"":""D调"",""toneArr"":[""d3"",""b2"",""a2"",""♯f2"",""e2"",""d2"",""b1"",""a1"",""♯f1"",""e1"",""d1"",""b"",""a"",""♯f"",
                     ""e"",""d"",""B"",""A"",""♯F"",""E"",""D""],""tuneArr"":[86,83,81,78,76,74,71,69,66,64,62,59,57,54,52,50,47,45,42,40,38]},
                     {""name"":""♭E调/♯D调"",""type"":""♭E调"",""toneArr"":[""♭e3"",""c3"",""♭b2"",""g2"",""f2"",""♭e2"",""c2"",""♭b1"",""g1"",""f1"",""♭e1"",""c1"",""♭b"",""g"",""f"",
                     ""♭e"",""c"",""♭B"",""G"",""F"",""♭E""],""tuneArr"":[87,84,82,79,77,75,72,70,67,65,63,60,58,55,53,51,48,46,43,41,39]},
                     {""name"":""E调/♭F调"",""type"":""E调"",""toneArr"":[""♯c3"",""b2"",""♭a2"",""♯f2"",""e2"",""♯c2"",""b1"",""♭a1"",""♯f1"",""e1"",""♯c1"",""b"",""♭a"",""♯f"",
                     ""e"",""♯c"",""B"",""♭A"",""♯F"",""E"",""♯C""],""tuneArr"":[85,83,80,78,76,73,71,68,66,64,61,59,56,54,52,49,47,44,42,40,37]},
                     {""name"":""F调"",""type"":""F调"",""toneArr"":[""d3"",""c3"",""a2"",""g2"",""f2"",""d2"",""c2"",""a1"",""g1"",""f1"",""d1"",""c1"",""a"",""g"",""f"",
                     ""d"",""c"",""A"",""G"",""F"",""D""],""tuneArr"":[86,84,81,79,77,74,72,69,67,65,62,60,57,55,53,50,48,45,43,41,38]},
                     {""name"":""G调"",""type"":""G调"",""toneArr"":[""d3"",""b2"",""a2"",""g2"",""e2"",""d2"",""b1"",""a1"",""g1"",""e1"",""d1"",""b"",""a"",""g"",""e"",
                     ""d"",""B"",""A"",""G"",""E"",""D""],""tuneArr"":[86,83,81,79,76,74,71,69,67,64,62,59,57,55,52,50,47,45,43,40,38]},
                     {""name"":""♯F调/♭G调"",""type"":""♯F调"",""toneArr"":[""♯c3"",""♭b2"",""♭a2"",""♯f2"",""♭e2"",""♯c2"",""♭b1"",""♭a1"",""♯f1"",""♭e1"",""♯c1"",""♭b"",
                     ""♭a"",""♯f"",""♭e"",""♯c"",""♭B"",""♭A"",""♯F"",""♭E"",""♯C""],""tuneArr"":[85,82,80,78,75,73,70,68,66,63,61,58,56,54,51,49,46,44,42,39,37]},
                     {""name"":""A调"",""type"":""A调"",""toneArr"":[""♯c3"",""b2"",""a2"",""♯f2"",""e2"",""♯c2"",""b1"",""a1"",""♯f1"",""e1"",""♯c1"",""b"",""a"",""♯f"",
                     ""e"",""♯c"",""B"",""A"",""♯F"",""E"",""♯C""],""tuneArr"":[85,83,81,78,76,73,71,69,66,64,61,59,57,54,52,49,47,45,42,40,37]},
                     {""name"":""♭A调/♯G调"",""type"":""♭A调"",""toneArr"":[""c3"",""♭b2"",""♭a2"",""f2"",""♭e2"",""c2"",""♭b1"",""♭a1"",""f1"",""♭e1"",""c1"",""♭b"",""♭a"",""f"",
                     ""♭e"",""c"",""♭B"",""♭A"",""F"",""♭E"",""C""],""tuneArr"":[84,82,80,77,75,72,70,68,65,63,60,58,56,53,51,48,46,44,41,39,36]},
                     {""name"":""♭A调/♯G调-第二种定弦"",""type"":""♭A调"",""toneArr"":[""♭e3"",""c3"",""♭b2"",""♭a2"",""f2"",""♭e2"",""c2"",""♭b1"",""♭a1"",""f1"",""♭e1"",""c1"",""♭b"",""♭a"",""f"",
                     ""♭e"",""c"",""♭B"",""♭A"",""F"",""♭E""],""tuneArr"":[87,84,82,80,77,75,72,70,68,65,63,60,58,56,53,51,48,46,44,41,39]},
                     {""name"":""♭B调/♯A调"",""type"":""♭B调"",""toneArr"":[""d3"",""c3"",""♭b2"",""g2"",""f2"",""d2"",""c2"",""♭b1"",""g1"",""f1"",""d1"",""c1"",""♭b"",""g"",""f"",""d"",
                     ""c"",""♭B"",""G"",""F"",""D""],""tuneArr"":[86,84,82,79,77,74,72,70,67,65,62,60,58,55,53,50,48,46,43,41,38]},
                     {""name"":""B调/♭C调"",""type"":""B调"",""toneArr"":[""♯c3"",""b2"",""♭a2"",""♯f2"",""♭e2"",""♯c2"",""b1"",""♭a1"",""♯f1"",""♭e1"",""♯c1"",""b"",""♭a"",""♯f"",""♭e"",
                     ""♯c"",""B"",""♭A"",""♯F"",""♭E"",""♯C""],""tuneArr"":[85,83,80,78,75,73,71,68,66,63,61,59,56,54,51,49,47,44,42,39,37]},
                     {""name"":""C调"",""type"":""C调"",""toneArr"":[""d3"",""c3"",""a2"",""g2"",""e2"",""d2"",""c2"",""a1"",""g1"",""e1"",""d1"",""c1"",""a"",""g"",""e"",
                     ""d"",""c"",""A"",""G"",""E"",""D""],""tuneArr"":[86,84,81,79,76,74,72,69,67,64,62,60,57,55,52,50,48,45,43,40,38]},
                     {""name"":""♯C调/♭D调"",""type"":""♯C调"",""toneArr"":[""♯c3"",""♭b2"",""♭a2"",""f2"",""♭e2"",""♯c2"",""♭b1"",""♭a1"",""f1"",""♭e1"",""♯c1"",""♭b"",""♭a"",""f"",
                     ""♭e"",""♯c"",""♭B"",""♭A"",""F"",""♭E"",""♯C""],""tuneArr"":[85,82,80,77,75,73,70,68,65,63,61,58,56,53,51,49,46,44,41,39,37]},
                     {""name"":""♯C调/♭D调-第二种定弦"",""type"":""♯C调"",""toneArr"":[""♭e3"",""♯c3"",""♭b2"",""♭a2"",""f2"",""♭e2"",""♯c2"",""♭b1"",""♭a1"",""f1"",""♭e1"",""♯c1"",
                     ""♭b"",""♭a"",""f"",""♭e"",""♯c"",""♭B"",""♭A"",""F"",""♭E""],""tuneArr"":[87,85,82,80,77,75,73,70,68,65,63,61,58,56,53,51,49,46,44,41,39]}]";


    /// <summary>
    /// Parsing here ensures the presets exist before Start's initUI builds the dropdown and
    /// initData builds rules from preset 0.
    /// </summary>
    void Awake()
    {
        instance = this;
        _guzhengTuneDatas = JsonMapper.ToObject<List<GuzhengTuneData>>(jsonStr);
    }

    /// <summary>
    /// Measures the cursor track, resets the cursor, builds the list and dropdown, then runs
    /// initData last to fill ruleArr, which updateCursor reads.
    /// </summary>
    void Start()
    {
        // Half of this width, less 36, becomes the farthest the cursor may move in moveCursor.
        cursorBgWidth = cursorObj.getParent().getContentRectSize().x;
        cursorObj.setColor(redColor);
        UnityEngine.Debug.Log("宽度" + cursorBgWidth);
        resetCursor();
        initUI();

        initData();
    }


    /// <summary>
    /// Filled as list items are created in onItemInit; code indexes it by list position, which
    /// matches each item's numeric name once the dropdown handler sorts it.
    /// </summary>
    List<Toggle> _toggles;
    ToggleGroup _toggleGroup;
    /// <summary>
    /// Wires the mode switch, dropdown, list items and back button. The toggle group and its
    /// listeners keep isAutoMode, autoToggle, currentIndex and the readout text in step with each
    /// other.
    /// </summary>
    void initUI()
    {
        // Branches on autoToggle.isOn at click time and then copies it into isAutoMode.
        ClickListener.Get(autoToggle.gameObject).onClick = (_) =>
        {
            if (autoToggle.isOn == false)
            {
                // Entering manual mode selects string one (position 20) and scrolls to it, so
                // there is always a target string.
                currentIndex = 20;
                moveContentByIndex(20);
                _toggles[20].isOn = true;
            }
            else
            {
                // Returning to auto clears the selection, letting the next reading choose a
                // string.
                _toggleGroup.SetAllTogglesOff();
            }
            isAutoMode = autoToggle.isOn;

        };
        // Only changes the switch's label and marker; the mode flag itself is set by the click
        // handler and the toggle listeners.
        autoToggle.onValueChanged.AddListener((isOn) =>
        {
            UnityEngine.Debug.Log("自动" + isOn);
            switchAutoButtonStatus(isOn);
        });
        // Options follow preset order, so the dropdown index is the preset index.
        List<Dropdown.OptionData> optionDataList = new List<Dropdown.OptionData>();

        foreach (GuzhengTuneData guzhengTuneData in _guzhengTuneDatas)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData();
            optionData.text = guzhengTuneData.name;
            optionDataList.Add(optionData);
        }
        dropDownItem.options = optionDataList;
        dropDownItem.onValueChanged.AddListener((index) =>
        {
            UnityEngine.Debug.Log("选中----" + index);
            // Switching preset resets to auto mode with nothing selected; setting autoToggle.isOn
            // also runs switchAutoButtonStatus through its listener.
            curCheckType = index;
            currentIndex = 20;
            isAutoMode = true;
            autoToggle.isOn = true;
            _toggleGroup.SetAllTogglesOff();
            // Rebinds the list to the new preset's tone count so the labels come from the new
            // toneArr.
            uiWarpContent.setDataCount(_guzhengTuneDatas[curCheckType].toneArr.Length);
            uiWarpContent.refresh();
            moveContentByIndex(20);
            // Orders the toggles by their numeric GameObject names, so _toggles[i] is the item at
            // position i as updateCursor and resetCheckStatus expect.
            _toggles.Sort((Toggle toggle, Toggle toggle1) =>
            {
                return int.Parse(toggle.name) - int.Parse(toggle1.name);
            });
            // Rebuilds ruleArr for the chosen preset; without this, readings would still be
            // matched against the old tuning.
            initData();
        });
        _toggles = new List<Toggle>(21);
        // allowSwitchOff lets the group become empty; the listeners treat an empty group as a
        // return to auto mode.
        _toggleGroup = uiWarpContent.gameObject.AddComponent<ToggleGroup>();
        _toggleGroup.allowSwitchOff = true;
        // Runs once per created list item: caches its child views, joins it to the group and hooks
        // its selection and click handlers.
        uiWarpContent.onItemInit = (go) =>
        {
            Text noText = go.getChildByName("NoText").GetComponent<Text>();
            Text toneText = go.getChildByName("Text").GetComponent<Text>();
            Image stringImage = go.getChildByName("String").GetComponent<Image>();
            GameObject stringImageObj = go.getChildByName("String/Image");
            GameObject successMark = go.getChildByName("SuccessMark");
            Toggle currentToggle = go.GetComponent<Toggle>();
            currentToggle.group = _toggleGroup;
            _toggles.Add(currentToggle);
            currentToggle.onValueChanged.AddListener((isOn) =>
            {
                // The item's GameObject name holds its list position.
                int index = int.Parse(go.name);
                if (isOn)
                {
                    currentIndex = index;
                    noText.color = checkColor;
                    toneText.color = checkColor;
                    stringImage.color = checkColor;
                    // Example: index 18 shows string 3 followed by toneArr[2] of the current
                    // preset.
                    curContentText.text = (Math.Abs(index - 20) + 1).ToString() + "弦 " + _guzhengTuneDatas[curCheckType].toneArr[Math.Abs(index - 20)];
                    // Clears isShowMatch after two seconds, so a new selection is not blocked
                    // forever by an earlier match.
                    Invoke("resetMatchStatus", 2f);
                }
                else
                {
                    // Turning off also records this item's index, clears the highlight and empties
                    // the readout.
                    currentIndex = index;
                    noText.color = Color.white;
                    toneText.color = Color.white;
                    stringImage.color = Color.white;
                    curContentText.text = string.Empty;
                }
                // In manual mode, keeps the switch showing manual after any selection change.
                if (isAutoMode == false)
                {
                    autoToggle.isOn = false;
                }
                // Nothing selected means there is no manual target, so control returns to auto
                // detection.
                if (!_toggleGroup.AnyTogglesOn())
                {
                    isAutoMode = true;
                    autoToggle.isOn = true;
                    curContentText.text = string.Empty;
                }
            });
            // A user click forces manual mode and hides the success mark so the string can be
            // checked again.
            ClickListener.Get(go).onClick = (obj) =>
            {
                isAutoMode = false;
                autoToggle.isOn = false;
                successMark.SetActive(false);
                // If the click switched off the only selected item, the group is now empty and the
                // panel goes back to auto.
                if (!_toggleGroup.AnyTogglesOn())
                {
                    isAutoMode = true;
                    autoToggle.isOn = true;
                    curContentText.text = string.Empty;
                }

            };
        };
        // Runs with an item and its list position: sets its number and tone labels from the
        // current preset and places its string image.
        uiWarpContent.onInitializeItem = (go, index) =>
        {
            Text noText = go.getChildByName("NoText").GetComponent<Text>();
            Text toneText = go.getChildByName("Text").GetComponent<Text>();
            Image stringImage = go.getChildByName("String").GetComponent<Image>();
            GameObject stringImageObj = go.getChildByName("String/Image");
            // Base x of 100 plus per-band steps; the bands narrow toward higher positions.
            int x = 100;
            int gapX = 30;
            int offsetX = 0;

            // Four bands step by 30, 22, 18 and 12 and meet without jumps: index 0 → 100, 5 → 250,
            // 10 → 360, 15 → 450, 20 → 510.
            if (index <= 5)
            {
                offsetX = x + index * gapX;
                stringImageObj.setPositionX(offsetX);
            }
            else if (index <= 10)
            {
                offsetX = x + 5 * gapX + (index - 5) * 22;
                stringImageObj.setPositionX(offsetX);
            }
            else if (index <= 15)
            {
                offsetX = x + 5 * gapX + 110 + (index - 10) * 18;
                stringImageObj.setPositionX(offsetX);
            }
            else if (index <= 20)
            {
                offsetX = x + 5 * gapX + 110 + 90 + (index - 15) * 12;
                stringImageObj.setPositionX(offsetX);
            }
            GameObject successMark = go.getChildByName("SuccessMark");
            // A bound item starts without the success mark; setToggleSuccess turns it on after a
            // match.
            successMark.SetActive(false);
            // Mirrors the position to a string number: index 20 → 1, index 0 → 21.
            toneText.text = (Math.Abs(index - 20) + 1).ToString();
            // The same mirrored index picks the tone name, so position 20 shows toneArr[0].
            noText.text = _guzhengTuneDatas[curCheckType].toneArr[Math.Abs(index - 20)];
        };
        // Creates items for the current preset's tone count, which triggers onItemInit, then
        // scrolls to string one.
        uiWarpContent.Init(_guzhengTuneDatas[curCheckType].toneArr.Length);
        moveContentByIndex(20);

        backButton.onClick.AddListener(() =>
        {
            AIGameEntrance.ExitGameScene();
        });
    }


    /// <summary>
    /// Shows the auto or manual look of the switch and sets its label; it does not change
    /// isAutoMode.
    /// </summary>
    public void switchAutoButtonStatus(bool enable)
    {
        if (enable)
        {
            autoObj.SetActive(true);
            autoMarkObj.SetActive(false);
            autoText.alignment = TextAnchor.MiddleRight;
            autoText.text = "自动";
        }
        else
        {
            autoObj.SetActive(false);
            autoMarkObj.SetActive(true);
            autoText.alignment = TextAnchor.MiddleLeft;
            autoText.text = "手动";
        }
    }

    /// <summary>
    /// Guards moveContentByIndex so only one scroll tween runs at a time.
    /// </summary>
    bool isMoving = false;
    /// <summary>
    /// Turns on the matched item's success mark; onInitializeItem and item clicks hide it again.
    /// </summary>
    public void setToggleSuccess(Toggle toggle)
    {
        GameObject successMark = toggle.gameObject.getChildByName("SuccessMark");
        successMark.SetActive(true);
    }

    /// <summary>
    /// Scrolls the list to a position with a 0.5 s tween; requests that arrive while a tween runs
    /// are dropped, not queued.
    /// </summary>
    public void moveContentByIndex(int index)
    {
        // Positions 15 to 20 all scroll to position 15's offset, e.g. 20 → 15.
        if (index >= 15)
        {
            index = 15;
        }
        if (!isMoving)
        {
            isMoving = true;
            // The item's local y is negated to give the content's anchored y.
            Vector3 toneOffset = uiWarpContent.getLocalPositionByIndex(index);
            uiWarpContent.content.DOAnchorPosY(-toneOffset.y, 0.5f).OnComplete(() =>
            {
                isMoving = false;
            }).SetAutoKill();
        }
    }


    /// <summary>
    /// Hands audio setup to Loom.RunAsync; startTune registers the callback only after
    /// initAudioProcess has created and started the library.
    /// </summary>
    private void OnEnable()
    {
        Loom.RunAsync(() =>
        {
            initAudioProcess();
            startTune();
        });
    }

    /// <summary>
    /// Stops the tuning calculation before freeing the library, then restores the cursor, auto mode
    /// and the smoothing anchors for the next time the panel is shown.
    /// </summary>
    private void OnDisable()
    {
        endTune();
        freeAudioProcess();
        resetCursor();
        autoToggle.isOn = true;
        preCurOff = 0f;
        preOff = 0f;
    }

    /// <summary>
    /// Builds a TunerInfo from the current preset, converting each tuneArr number to a frequency
    /// with PitchUtil.getFre, and passes it to setTunerInfo to produce ruleArr.
    /// </summary>
    void initData()
    {
        int[] values = _guzhengTuneDatas[curCheckType].tuneArr;
        string[] keys = _guzhengTuneDatas[curCheckType].toneArr;
        string name = _guzhengTuneDatas[curCheckType].name;
        TunerInfo tunerInfo = new TunerInfo();
        tunerInfo.keys = keys;
        tunerInfo.name = name;
        tunerInfo.values = values;
        tunerInfo.freArr = new float[values.Length];
        float fre = 0;
        for (int i = 0; i < values.Length; i++)
        {
            int value = values[i];
            fre = PitchUtil.getFre(value);
            UnityEngine.Debug.Log("fre = " + fre);
            tunerInfo.freArr[i] = fre;
        }
        setTunerInfo(tunerInfo);
    }

    /// <summary>
    /// Target of the Invoke calls in the toggle listener; ends the block on readings.
    /// </summary>
    public void resetMatchStatus()
    {
        isShowMatch = false;
    }
    /// <summary>
    /// Only a non-empty rule set replaces ruleArr and resets the position and mode; a null or empty
    /// result keeps the previous rules.
    /// </summary>
    public void setTunerInfo(TunerInfo info)
    {
        TunerRule[] rules = PitchUtil.initSpecialTuner(info, 20);
        if (rules != null && rules.Length > 0)
        {
            ruleArr = rules;
            ruleLength = ruleArr.Length;
            currentIndex = 20;
            isAutoMode = true;
        }

    }



    /// <summary>
    /// Native code invokes this static method; the attribute lets AOT-compiled builds marshal it as
    /// a TuneCallBackDelegate.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(TuneCallBackDelegate))]
    static void tuneCallBack(float fre, float amp)
    {
        UnityEngine.Debug.Log("tuneCallBack------------- fre =" + fre + "---amp=" + amp);
        // Forwards each reading to the panel held in the static instance.
        TunerPanel.instance.dealWithFre(fre, amp);
    }
    void dealWithFre(float fre, float amp)
    {
        ToneData toneData = new ToneData();
        toneData.fre = fre;
        toneData.freAmp = amp;
        dealWithFreData(toneData);
    }
    /// <summary>
    /// Smooths the reading, then, unless a match is showing, marks the cursor active and updates it
    /// with any positive frequency; during a match the window is emptied so stale readings don't
    /// feed the next check.
    /// </summary>
    void dealWithFreData(ToneData data)
    {
        ToneData toneData = filterToneData(data);
        if (!isShowMatch)
        {
            if (checkToneData(toneData))
            {
                isShowCursor = true;
                updateCursor(toneData.fre);
            }
            else
            {
                UnityEngine.Debug.Log("dealWithFreData checkToneData else fre" + toneData.fre);
            }
        }
        else
        {
            UnityEngine.Debug.Log("dealWithFreData Clear");
            toneDataQueue.Clear();
        }
    }

    /// <summary>
    /// A non-positive argument resets at once with a red cursor; any positive value starts
    /// resetCursorAnim, which times itself at 1601 ms.
    /// </summary>
    void resetCursor(int minisecond)
    {
        if (minisecond <= 0)
        {
            cursorObj.setVisible(true);
            cursorObj.setPositionX(0f);
            cursorObj.setAlphaAll(1f);
            cursorObj.setColorAll(redColor);
        }
        else
        {
            StartCoroutine("resetCursorAnim");
        }
    }

    /// <summary>
    /// Fades the cursor, its text and both tails from full to clear over 1.601 s; e.g. at 0.8 s
    /// alpha is about 0.5. The fade stops early if a match or a new reading sets isShowMatch or
    /// isShowCursor.
    /// </summary>
    IEnumerator resetCursorAnim()
    {
        int ms = 1601;
        float ftime = ms / 1000f;
        float alpha = 0;
        cursorObj.setVisible(true);
        float timeCount = 0f;
        while (timeCount < ftime && !isShowMatch && !isShowCursor)
        {
            alpha = 1 - (timeCount / ftime);
            cursorTextObj.setAlphaAll(alpha);
            cursorObj.setAlphaAll(alpha);
            leftTailObj.setAlphaAll(alpha);
            rightTailObj.setAlphaAll(alpha);
            timeCount += Time.deltaTime;
            yield return 0;
        }
        // Runs whether the fade finished or was cut short, returning the cursor to its centered
        // white state.
        resetCursor();
        yield return 0;
    }

    /// <summary>
    /// Centers the cursor, makes it and its text white and opaque, shows "0" and collapses both
    /// tails.
    /// </summary>
    void resetCursor()
    {
        cursorObj.setVisible(true);
        cursorObj.setPositionX(0f);
        cursorObj.setAlphaAll(1f);
        cursorObj.setColorAll(Color.white);
        cursorTextObj.setVisible(true);
        cursorTextObj.setAlphaAll(1);
        showCursorText(0);
        cursorTextObj.setAlphaAll(1f);
        cursorTextObj.setColorAll(Color.white);
        leftTailObj.setAlphaAll(1);
        rightTailObj.setAlphaAll(1);
        rightTailObj.setContentSizeX(0);
        leftTailObj.setContentSizeX(0);
    }

    /// <summary>
    /// Turns one smoothed frequency into cursor movement or a match. In auto mode it first picks
    /// and selects the string whose rule range holds the frequency, then measures the offset from
    /// that string's target.
    /// </summary>
    void updateCursor(float fre)
    {
        UnityEngine.Debug.Log("updateCursor fre" + fre);
        if (isShowMatch || isShowSuccessAnim)
        {
            return;
        }
        if (fre > 0)
        {
            if (isAutoMode)
            {
                //自动检测
                int matchIndex = getMatchPos(fre);
                // No rule range contains the frequency, so nothing changes.
                if (matchIndex == -1)
                {
                    return;
                }
                // Converts the rule's tone index to a list position: tone 0 → position 20.
                matchIndex = Math.Abs(matchIndex - 20);
                if (matchIndex != currentIndex)
                {
                    // A different string is only accepted 800 ms after the last switch; e.g. a
                    // switch at t and a new match at t+500 ms is ignored.
                    if (getTimeStamp(false) - currentTime < 800)
                    {
                        return;
                    }
                }
                //auto check
                if (matchIndex >= 0 && matchIndex < ruleLength)
                {
                    currentTime = getTimeStamp(false);
                    currentIndex = matchIndex;
                    moveContentByIndex(matchIndex);
                    _toggles[matchIndex].isOn = true;
                }
            }
            //auto check end
            float curOff = getOffset(Math.Abs(currentIndex - 20), fre);
            // Within 1 Hz of the target counts as in tune.
            if (Mathf.Abs(curOff) < 1f)
            {
                isShowMatch = true;
                cursorTextObj.setVisible(false);
                leftTailObj.setContentSizeX(0);
                rightTailObj.setContentSizeX(0);
                cursorObj.setPositionX(0f);
                cursorObj.setColor(greenColor);
                // Stops any fade still running so it can't reset the green centered cursor.
                StopCoroutine("resetCursorAnim");
                showTuneSuccessAnimation();
                showSuccessAnimation();
                if (isAutoMode)
                {
                    // In auto mode, clears the selection 0.8 s later so the next string can be
                    // detected.
                    Invoke("resetCheckStatus", 0.8f);
                }
                setToggleSuccess(_toggles[currentIndex]);
                UnityEngine.Debug.Log("调音成功" + Math.Abs(currentIndex - 20));
            }
            else
            {
                // Eases small changes: if the Hz offset moved 2 Hz or less since the last jump,
                // the cursor moves a quarter of the way from the anchor; e.g. anchor 50, new 60 →
                // 52.5, and the anchors stay put. Larger changes jump and become the new anchors.
                float curCurOff = 0;
                cursorTextObj.setVisible(true);
                cursorObj.setVisible(true);
                curCurOff = getCursorOffset(Math.Abs(currentIndex - 20), fre);
                float dValueOff = curOff - preOff;
                if (Math.Abs(dValueOff) <= 2f)
                {
                    curCurOff = preCurOff + (curCurOff - preCurOff) / 4f;
                }
                else
                {
                    preCurOff = curCurOff;
                    preOff = curOff;
                }
                // Stops the running fade before moveCursor starts a new one.
                instance.StopCoroutine("resetCursorAnim");
                if (!isShowSuccessAnim)
                {
                    showCursorText(curOff);
                    moveCursor(curCurOff);
                }
                UnityEngine.Debug.Log("currentIndex________________" + Math.Abs(currentIndex - 20) + "_______fre______________" + fre + "_____curOff_________" + curCurOff);
            }

        }
    }

    /// <summary>
    /// Fades in over 0.5 s and spins the circle while the check mark bounces in from half scale.
    /// After a 1.8 s delay it fades out over 0.3 s, then stops the spin and clears
    /// isShowSuccessAnim and isShowMatch, so readings resume about 2.1 s after a match.
    /// </summary>
    void showSuccessAnimation()
    {
        isShowSuccessAnim = true;
        successAnimObj.SetActive(true);
        RectTransform successCircleRectTransform = successCircleObj.transform as RectTransform;
        RectTransform successRightRectTransform = successRightObj.transform as RectTransform;

        successRightObj.SetActive(false);
        CanvasGroup canvasGroup = successAnimObj.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1f, 0.5f).SetAutoKill();
        // Loops a −360° turn every 0.8 s until the fade-out completion calls DOKill.
        successCircleRectTransform.DORotate(new Vector3(0, 0, -360), 0.8f, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Restart).SetAutoKill();
        canvasGroup.DOFade(0f, 0.3f).SetDelay(1.8f).OnComplete(() =>
        {
            successCircleRectTransform.DOKill();
            successAnimObj.SetActive(false);
            isShowSuccessAnim = false;
            isShowMatch = false;
            cursorObj.setColor(Color.white);
        }).SetAutoKill();
        successRightObj.SetActive(true);
        // From() scales from 0.5 up to the mark's current scale, after a 0.1 s delay.
        successRightRectTransform.DOScale(0.5f, 0.5f).From().SetDelay(0.1f).SetEase(Ease.OutBounce).SetAutoKill();
    }

    /// <summary>
    /// Stretches the cursor copy to 80 times its width while fading its color over 1 s, then
    /// restores its color and scale and hides it for the next match.
    /// </summary>
    void showTuneSuccessAnimation()
    {
        cursorAnimObj.SetActive(true);
        cursorAnimObj.transform.DOScaleX(80f, 1f).SetEase(Ease.OutCirc).SetAutoKill();
        cursorAnimObj.GetComponent<Image>().DOColor(ColorUtils.HexToColor("2BD57B00"), 1f).SetEase(Ease.OutCirc).OnComplete(() =>
        {
            cursorAnimObj.setColor(ColorUtils.HexToColor("2BD57B50"));
            cursorAnimObj.setScaleX(1);
            cursorAnimObj.SetActive(false);
        }).SetAutoKill();
    }

    /// <summary>
    /// Turning every toggle off empties the group, so the item listener switches back to auto mode
    /// and clears the readout.
    /// </summary>
    void resetCheckStatus()
    {
        _toggleGroup.SetAllTogglesOff();
    }

    /// <summary>
    /// Clamps the offset to the track: with a 750 width the limit is 339, so −400 becomes −339. A
    /// negative offset grows the left tail in yellow; zero or a positive offset grows the right
    /// tail in red.
    /// </summary>
    void moveCursor(float curOff)
    {
        float fOffset = curOff;
        if (Mathf.Abs(curOff) > (cursorBgWidth / 2 - 36f))
        {
            fOffset = cursorBgWidth / 2 - 36f;
            if (curOff < 0)
            {
                fOffset *= -1;
            }
        }
        float offset = Math.Abs(fOffset);
        Color color = Color.white;
        if (curOff < 0)
        {
            leftTailObj.setContentSizeX(offset);
            rightTailObj.setContentSizeX(0);
            color = Color.yellow;
        }
        else
        {
            color = redColor;
            rightTailObj.setContentSizeX(offset);
            leftTailObj.setContentSizeX(0);
        }
        cursorObj.setColor(color);
        cursorTextObj.setColorAll(color);
        cursorObj.setPositionX(fOffset);
        // Clears the fresh-reading flag and restarts the fade, so the cursor drifts back to center
        // unless new readings keep arriving.
        isShowCursor = false;
        resetCursor(1601);
    }

    /// <summary>
    /// 获取偏差
    /// </summary>
    /// <returns></returns>
    float getOffset(int matchIndex, float fre)
    {
        float offset = -9999f;
        if (matchIndex >= 0 && matchIndex < ruleLength)
        {
            float curFre = ruleArr[matchIndex].fre;
            UnityEngine.Debug.Log("ruleArr fre" + curFre + "---fre" + fre);
            offset = fre - curFre;
        }
        return offset;
    }

    /// <summary>
    /// 获取显示在cursor中的位置
    /// </summary>
    float getCursorOffset(int matchIndex, float fre)
    {
        float cursorOffset = -9000f;
        float offset = 0f;
        offset = getOffset(matchIndex, fre);
        if (offset > -9000f)
        {
            cursorOffset = offset * ruleArr[matchIndex].cursorStep;
        }
        return cursorOffset;
    }

    /// <summary>
    /// 获得匹配的位置 
    /// 返回 -1  未匹配到/位置
    /// </summary>
    /// <param name="fre"></param>
    /// <returns></returns>
    int getMatchPos(float fre)
    {
        int pos = -1;
        if (fre > instrumentMinFre && fre < instrumentMaxFre)
        {
            TunerRule rule;
            int count = 0;
            count = ruleArr.Length;
            for (int i = 0; i < count; ++i)
            {
                rule = ruleArr[i];
                if (fre <= rule.maxFre && fre >= rule.minFre)
                {
                    UnityEngine.Debug.Log("getMatchPos fre" + fre + "-------max fre" + rule.maxFre + "-----min fre" + rule.minFre + "---position=" + rule.pos);
                    pos = rule.pos;
                    break;
                }
            }
        }
        return pos;
    }

    /// <summary>
    /// Adds the reading to a three-slot window, dropping the oldest. A non-positive reading, or a
    /// window not yet full, returns the reading unchanged. Otherwise it returns getEffectData's
    /// smoothed result for the whole window.
    /// </summary>
    ToneData filterToneData(ToneData toneData)
    {
        ToneData data = toneData;
        lock (toneDataQueue)
        {
            toneDataQueue.Add(toneData);
            while (toneDataQueue.Count > CHECK_MAX_COUNT)
            {
                toneDataQueue.RemoveAt(0);
            }
            if (!checkToneData(toneData))
            {
                UnityEngine.Debug.Log("filterToneData checkToneData return");
                return data;
            }
            if (toneDataQueue.Count < CHECK_MAX_COUNT)
            {
                UnityEngine.Debug.Log("filterToneData CHECK_MAX_COUNT return");
                return data;
            }
            data = getEffectData(toneDataQueue);
        }
        UnityEngine.Debug.Log("filterToneData getEffectData return");
        return data;
    }

    /// <summary>
    /// Truncates toward zero, clamps to ±999 and prefixes "+" only for positive values; e.g. 3.7 →
    /// "+3", −0.5 → "0", −4.2 → "−4".
    /// </summary>
    void showCursorText(float off)
    {
        string showStr = null;
        int intOff = (int)off;
        if (intOff > 999)
        {
            intOff = 999;
        }
        else if (intOff < -999)
        {
            intOff = -999;
        }
        if (intOff > 0)
        {
            showStr = "+" + intOff;
        }
        else
        {
            showStr = string.Empty + intOff;
        }
        cursorText.text = showStr;
    }

    bool checkToneData(ToneData toneData)
    {
        return toneData.fre > 0;
    }

    /// <summary>
    /// Keeps in-range readings and needs at least two of them. It sorts them to find the median and
    /// averages those within 1 Hz of it. With fewer than two such readings, it uses the median
    /// alone if the spread is under 20 Hz. Example: 440.2, 440.6, 452 → median 440.6, two near it →
    /// 440.4. Example: 440, 445, 460 → 445. Example: 400, 445, 470 → spread 45, so the fresh
    /// ToneData is returned unset.
    /// </summary>
    ToneData getEffectData(List<ToneData> toneDatas)
    {
        ToneData finalData = new ToneData();
        int count = 0;
        for (int i = 0; i < toneDatas.Count; i++)
        {
            if (toneDatas[i].fre <= instrumentMaxFre)
            {
                if (toneDatas[i].fre > instrumentMinFre)
                {
                    count++;
                }
            }
        }
        if (count < CHECK_MIN_COUNT)
        {
            return finalData;
        }
        else
        {
            ToneData[] datas = new ToneData[count];
            int arrPos = 0;
            for (int i = 0; i < toneDatas.Count; i++)
            {
                if (toneDatas[i].fre <= instrumentMaxFre)
                {
                    if (toneDatas[i].fre > instrumentMinFre)
                    {
                        datas[arrPos] = toneDatas[i];
                        arrPos++;
                    }
                }
            }

            // Ascending bubble sort by frequency; the window holds at most three readings.
            for (int i = 0; i < datas.Length - 1; i++)
            {//冒泡排序
                for (int j = 0; j < datas.Length - i - 1; j++)
                {
                    if (datas[j].fre > datas[j + 1].fre)
                    {
                        ToneData temp = datas[j];
                        datas[j] = datas[j + 1];
                        datas[j + 1] = temp;
                    }
                }
            }
            float centerValue = 0f;
            // For an even count the median is the mean of the two middle values; e.g. 440 and 442
            // → 441.
            if (datas.Length % 2 == 0)
            {
                centerValue = (datas[(datas.Length - 1) / 2].fre + datas[datas.Length / 2].fre) / 2f;
            }
            else
            {
                centerValue = datas[(datas.Length - 1) / 2].fre;
            }
            float fresSum = 0f;
            float freCount = 0f;
            float maxOffValue = 0f;
            // Tracks the largest distance from the median and sums the readings within 1 Hz of it;
            // the median itself always qualifies.
            for (int i = 0; i < datas.Length; i++)
            {
                float temp = Mathf.Abs(datas[i].fre - centerValue);
                if (temp > maxOffValue)
                {
                    maxOffValue = temp;
                }
                if (temp < 1f)
                {
                    fresSum += datas[i].fre;
                    freCount++;
                }
            }
            if (freCount >= CHECK_MIN_COUNT)
            {
                finalData.fre = fresSum / freCount;
                finalData.freAmp = SOUND_MAX;
            }
            else if (maxOffValue < 20f && freCount >= 1)
            {
                finalData.fre = fresSum / freCount;
                finalData.freAmp = SOUND_MAX;
            }
        }
        return finalData;
    }



    /// <summary>
    /// Unix time since 1970 UTC, in whole seconds by default or in milliseconds when false;
    /// updateCursor uses milliseconds.
    /// </summary>
    public long getTimeStamp(bool bflag = true)
    {
        TimeSpan cha = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
        long t;
        if (bflag)
            t = Convert.ToInt64(cha.TotalSeconds);
        else
            t = Convert.ToInt64(cha.TotalMilliseconds);
        return t;
    }

    /// <summary>
    /// Brings up the native audio library in sequence: reset the session, create, initialize,
    /// start, then enable tuning calculation.
    /// </summary>
    void initAudioProcess()
    {
        AudioProcess.AudioProcess.resetAudioSession();
        AudioProcess.AudioProcess.create(32000f, 2, 0);
        AudioProcess.AudioProcess.audioInit();
        AudioProcess.AudioProcess.start();
        AudioProcess.AudioProcess.startTune();
        AudioProcess.AudioProcess.enableTuneCal(1);
        AudioProcess.AudioProcess.debugFree(1);
    }

    /// <summary>
    /// Pauses and then frees the library; OnDisable calls endTune first.
    /// </summary>
    void freeAudioProcess()
    {
        AudioProcess.AudioProcess.pause();
        AudioProcess.AudioProcess.free();
    }

    /// <summary>
    /// Registers tuneCallBack with the library and switches chord calculation off and tuning
    /// calculation on.
    /// </summary>
    void startTune()
    {
        AudioProcess.AudioProcess.audioCallBackWith<TuneCallBackDelegate>(tuneCallBack, 2);
        AudioProcess.AudioProcess.enableChordCal(0);
        AudioProcess.AudioProcess.enableTuneCal(1);
        AudioProcess.AudioProcess.enableCal(1);
        AudioProcess.AudioProcess.enableES(0);
    }

    /// <summary>
    /// Turns off the tuning calculation so no more readings are sent while the panel is hidden.
    /// </summary>
    void endTune()
    {
        AudioProcess.AudioProcess.enableTuneCal(0);
    }

}
