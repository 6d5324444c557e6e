/*
 * Drives the score-practice screen. It reads the score id, name, VIP flag and file path from scene
 * parameters and loads the score into mnLayer. Toolbar, panel and toggle clicks become calls on
 * mnLayer. Notes from a USB MIDI device or the on-screen keyboard reach mnLayer as key down and
 * up, and may be sounded through MidiToolbox. mnLayer calls back on game over, score changes,
 * locked-preview pause and keys to press, and those callbacks update the top bar, score, result
 * panel and key highlights. Play and Study need a VIP user; Listen does not.
 */
using System;
using BestHTTP;
using DG.Tweening;
using MIDIToolbox;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class MusicalNotationScene : MonoBehaviour
{
    public MidiUsbControl usbControl;
    public KeyboardControl keyboardControl;
    public OpernSharePanel resultPanel;

    /// <summary>
    /// Starts as Listen; OnGameOver only opens the result panel when this is Play.
    /// </summary>
    private GameMode _gameMode = GameMode.Listen;
    
    public MusicalNotationLayer mnLayer;
    public GameObject topBatObj;
    public GameObject button_pause;
    public GameObject button_metro;
    public GameObject button_speed;
    public GameObject button_hand;
    public GameObject button_keyborad;
    public GameObject scoreObj;
    public Text scoreText;
    public GameObject speedPanel;
    public Slider speedSlider;
    public Text speedText;
    public GameObject playModePanel;
    public Toggle toggle1;
    public Toggle toggle2;
    public Toggle toggle3;
    public GameObject handModelPanel;
    public Toggle handToggle1;
    public Toggle handToggle2;
    public Toggle handToggle3;
    public GameObject gameModePanel;
    
    /// <summary>
    /// Set when a MIDI device attaches and cleared on detach; the OTG play mode is refused while it
    /// is null.
    /// </summary>
    private string usbOTGName;
    private string scoreName;
    private string scoreId;
    private bool isVipUser;
    private bool isVipScore;
    
    /// <summary>
    /// Pitches last highlighted for hand 0 and hand 1, kept so OnGameKeyNeedDown can release them
    /// before it lights the next set.
    /// </summary>
    private int[] lastRightPitchArr;
    private int[] lastLeftPitchArr;
    
    void Awake()
    {
        ScreenResolution.SetAppropriateResolution(true);
        MidiToolbox.create(0, 25);

        isVipUser = Singleton<UserHelper>.Instance.myUserData.isVIP == 1;
        
        // Each parameter is read only when present, so a missing key leaves its field at the
        // default (null or false).
        if (UnitySingleton<AISceneManager>.Instance.currentParamsDict.ContainsKey("score_id"))
        {
            scoreId = UnitySingleton<AISceneManager>.Instance.GetParams("score_id");
        }

        if (UnitySingleton<AISceneManager>.Instance.currentParamsDict.ContainsKey("score_name"))
        {
            scoreName = UnitySingleton<AISceneManager>.Instance.GetParams("score_name");
        }

        if (UnitySingleton<AISceneManager>.Instance.currentParamsDict.ContainsKey("isVipScore"))
        {
            isVipScore = UnitySingleton<AISceneManager>.Instance.GetParams("isVipScore") == "1";
        }
        
        
        // While appleInReview is set, the user counts as VIP, so neither the Play/Study check nor
        // the preview lock applies.
        if (Singleton<ApplicationData>.Instance.appleInReview)
        {
            isVipUser = true;
        }
        
    }

	// Use this for initialization
	void Start ()
    {
	    // Replaces whatever the inspector assigned with the child found by this name.
	    speedPanel = gameObject.getChildByName("SpeedPanel");

        // The order matters. Callbacks are wired first, then the score is loaded. After that,
        // initUI reads tempo, metronome state and the left-hand track from mnLayer, and initMode
        // sets the starting play and game mode.
        initEvnet();

        initData();
        
        initUI();

	    initMode();

		// A non-VIP user opening a VIP score gets a toast and a locked stave; the end of the
		// preview comes back through onGameLockedPause.
		if (isVipScore && !isVipUser)
		{
			ToastPanel.ShowToast("VIP专享曲谱可部分预览，解锁后查看完整版", gameObject);
			mnLayer.lockStave();
		}
        
        sendRequest();
	}
    
    /// <summary>
    /// 设置初始游戏模式
    /// </summary>
    void initMode()
    {
        //默认显示音频识别模式
        topBatObj.getChildByName("Buttons/KeyboardButton/Button/Text").GetComponent<Text>().text = "音频识别";
        mnLayer.setPlayMode(PlayMode.AudioProcess);

        topBatObj.getChildByName("GameModeButton/Button/Text").GetComponent<Text>().text = "试听";
        // The mode is kept here as well as passed to mnLayer, because OnGameOver branches on it.
        _gameMode = GameMode.Listen;
        mnLayer.setGameMode(_gameMode);
        
        //音频识别模式隐藏手型和键盘
        button_hand.SetActive(false);
        button_keyborad.SetActive(false);
        
        //隐藏游戏分数
        scoreObj.SetActive(false);
    }

    void initEvnet()
    {
        usbControl.midiOutputDeviceAttached = MidiOutputDeviceAttached;
        usbControl.midiOutputDeviceDetached = MidiOutputDeviceDetached;
        usbControl.onMidiNoteOff += OnUsbControlMidiNoteOff;
        usbControl.onMidiNoteOn += OnUsbControlMidiNoteOn;

        keyboardControl.onKeyDownEvent += OnVirtualKeyDownEvent;
        keyboardControl.onKeyUpEvent += OnKeyVirtualUpEvent;

        gameModePanel.getChildByName("button_play").GetComponent<Button>().onClick.AddListener(onGameModePlayClick);
        gameModePanel.getChildByName("button_study").GetComponent<Button>().onClick.AddListener(onGameModeStudyClick);
        gameModePanel.getChildByName("button_listen").GetComponent<Button>().onClick.AddListener(onGameModeListenClick);
        
        mnLayer.onGameOver = OnGameOver;
        mnLayer.onGameScoreUpdate = OnGameScoreUpdate;
        mnLayer.onGameLockedPause = OnGameLockedPause;
		mnLayer.onGameKeyNeedDown = OnGameKeyNeedDown;
		mnLayer.onGameUnlockedClick = OnGameUnlockedClick;
		
        resultPanel.onPlayAgainClick = OnPlayAgainClick;
        resultPanel.onResultCloseClick = OnResultCloseClick;
    }

    /// <summary>
    /// 初始化曲谱数据
    /// </summary>
    void initData()
	{
		// Falls back to a score bundled in StreamingAssets when no ralvebexPath parameter was
		// passed.
		string ralvebexFilePath = Application.streamingAssetsPath + "/ralvebex/xiaoxingxing.ralvebex";
		if (UnitySingleton<AISceneManager>.Instance.currentParamsDict.ContainsKey("ralvebexPath"))
		{
			ralvebexFilePath = UnitySingleton<AISceneManager>.Instance.GetParams("ralvebexPath");
		}

		mnLayer.initData(ralvebexFilePath);
    }

    void initUI()
    {
        //节拍器
        topBatObj.getChildByName("Buttons/MetroButton/Button/Text").GetComponent<Text>().text = "节拍器 " + (mnLayer.IsMetronomeOn ? "ON" : "OFF");
        //速度
        topBatObj.getChildByName("Buttons/SpeedButton/Button/Text").GetComponent<Text>().text = mnLayer.Tempo + " bmp";
        //左右手
        if (mnLayer.leftHandTrackIndex == -1)
        {
            //当前曲谱不支持双手和左手模式
            topBatObj.getChildByName("Buttons/HandButton/Button/Text").GetComponent<Text>().text = "右手";
            // With leftHandTrackIndex -1, the both-hands and left-hand toggles are switched off
            // and made non-interactive, which leaves right hand selected; onHandOkButtonClick
            // checks the same value.
            handToggle1.isOn = false;
            handToggle2.isOn = false;
            handToggle3.isOn = true;
            handToggle1.interactable = false;
            handToggle2.interactable = false;
        }
        else
        {
            topBatObj.getChildByName("Buttons/HandButton/Button/Text").GetComponent<Text>().text = "双手";
        }
    }
	
	void OnDestroy()
	{
        // Frees what MidiToolbox.create set up in Awake.
        MidiToolbox.midiToolbox_free();
	}
    
    /// <summary>
    /// 隐藏或显示顶部导航
    /// </summary>
    /// <param name="isHidden"></param>
    void hideTopBar(bool isHidden)
    {
        if (isHidden)
        {
            gameModePanel.SetActive(false);
            
            // Hiding slides the bar to y 88 over 0.3 s, and only then deactivates it and shows the
            // pause button. From() plays the fade in reverse, so the button's image fades in from
            // alpha 0 over 1.3 s.
            topBatObj.GetComponent<RectTransform>().DOAnchorPosY(88,0.3f).SetAutoKill(true).onComplete = () =>
            {
                topBatObj.SetActive(false);
                button_pause.SetActive(true);
                button_pause.GetComponent<Image>()
                    .DOFade(0, 1.3f)
                    .From()
                    .SetAutoKill(true);
            };
        }
        else
        {
            // Showing reverses the steps: the pause button goes first, and the bar is activated
            // before it slides back to y 0, so it stays visible during the slide.
            button_pause.SetActive(false);
            
            topBatObj.SetActive(true);
            topBatObj.GetComponent<RectTransform>().DOAnchorPosY(0,0.3f).SetAutoKill(true);
        }
    }

    /// <summary>
    /// 显示购买VIP的提示弹窗
    /// </summary>
    void showBuyVIPAlert()
    {
        PanelManager.Instance.ShowPanle(UIName.DialogPanel, gameObject,"提示", "VIP会员才能使用该功能,是否立即开通?", "取消", "立即开通", (DialogPanel.OnDialogCallback)dialogCallback);
    }

    void dialogCallback(int index)
    {
        // Index 1 is the second button label passed to ShowPanle; any other index does nothing
        // here.
        if (index == 1)
        {
            AIGameEntrance.ExitGameScene();
            PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel,null);
        }
    }
    
    void sendRequest()
    {
        APIRequest.Create().Send(HTTPMethods.Get, "score/" + scoreId, null, (request, success, text) => {});
    }

    #region 界面按钮事件

    public void onBackButtonClick()
    {
        AIGameEntrance.ExitGameScene();
    }

    public void onPlayButtonClick()
    {
        // IsRun == 1 is taken as playing, so a tap pauses and brings the bar back; any other value
        // starts playback and hides the bar.
        if (mnLayer.IsRun == 1)
        {
            mnLayer.Pause();
            hideTopBar(false);
        }
        else
        {
            mnLayer.Play();
            hideTopBar(true);
        }
        
        // Clears key highlights after either branch, so no key stays drawn as pressed.
        keyboardControl.clearKeyboardDownStatus();
    }

    public void onPauseButtonClick()
    {
        mnLayer.Pause();
        hideTopBar(false);
    }

    public void onResetButtonClick()
    {
        mnLayer.Reset();
        keyboardControl.clearKeyboardDownStatus();
    }

    public void onMetroButtonClick()
    {
        if (mnLayer.IsMetronomeOn)
        {
            mnLayer.turnOffMetronome();
            ToastPanel.ShowToast("节拍器已关闭", gameObject);
        }
        else
        {
            mnLayer.turnOnMetronome();
            ToastPanel.ShowToast("节拍器已开启", gameObject);
        }
        Text textObj = topBatObj.getChildByName("Buttons/MetroButton/Button/Text").GetComponent<Text>();
        textObj.text = "节拍器 " + (mnLayer.IsMetronomeOn ? "ON" : "OFF");
    }
    
    public void onSpeedButtonClick()
    {
        speedPanel.SetActive(true);
        // Shows the effective tempo as floor(Tempo × slider); for example, Tempo 120 at slider
        // 0.75 gives 90.
        speedText.text = System.Math.Floor(mnLayer.Tempo * speedSlider.value).ToString();
    }

    public void onHandButtonClick()
    {
        handModelPanel.SetActive(true);
    }

    //显示演奏方式面板
    public void onKeyboardButtonClick()
    {
        playModePanel.SetActive(true);
    }

    //选择游戏模式
    public void onGameModeButtonClick()
    {
        gameModePanel.SetActive(!gameModePanel.activeSelf);
    }

    //更多菜单
    public void onMoreButtonClick()
    {
    }

    public void onSpeedSliderValueChange(float value)
    {
        speedText.text = System.Math.Floor(mnLayer.Tempo * value).ToString();
    }

    public void onSpeedOKButtonClick()
    {
        // setSpeed runs before the label is computed, so the panel and top-bar texts use whatever
        // Tempo reports after the change.
        mnLayer.setSpeed(speedSlider.value);
        speedPanel.SetActive(false);
        speedText.text = System.Math.Floor(mnLayer.Tempo * speedSlider.value).ToString();
        Text textObj = topBatObj.getChildByName("Buttons/SpeedButton/Button/Text").GetComponent<Text>();
        textObj.text = speedText.text + " bmp";
    }

    public void onSpeedResetButtonClick()
    {
        // Only the panel preview is reset; setSpeed is not called, so playback speed changes only
        // when OK is pressed.
        speedSlider.value = 1;
        speedText.text = mnLayer.Tempo.ToString();
    }

    public void onPlayModeToggleOkClick()
    {
        Text modeBtnText = topBatObj.getChildByName("Buttons/KeyboardButton/Button/Text").GetComponent<Text>();
        // Toggles are checked in order 1, 2, 3 and the first one on wins. If none is on, the label
        // and mode stay as they were, but Reset still runs and the panel closes.
        if (toggle1.isOn)
        {
            Debug.Log("显示虚拟键盘");
            modeBtnText.text = "虚拟键盘";
            mnLayer.setPlayMode(PlayMode.VirtualKeyboard);
        }
        else if (toggle2.isOn)
        {
            // Choosing OTG with no device attached shows a toast and returns early, leaving the
            // mode, the label and the open panel unchanged.
            if (usbOTGName == null)
            {
                ToastPanel.ShowToast("未检测到OTG键盘", null);
                return;
            }
            Debug.Log("外接OTG界面");
            modeBtnText.text = "外接OTG";
            mnLayer.setPlayMode(PlayMode.OTGKeyboard);
        }
        else if (toggle3.isOn)
        {
            Debug.Log("开启音频识别");
            modeBtnText.text = "声音识别";
            mnLayer.setPlayMode(PlayMode.AudioProcess);
        }
        
        //停止播放磨
        mnLayer.Reset();
        
        playModePanel.SetActive(false);
    }
    
    void onGameModePlayClick()
    {
        // For a non-VIP user, Play and Study only open the VIP purchase dialog and change nothing
        // else; Listen has no such check.
        if (!isVipUser)
        {
            showBuyVIPAlert();
            return;
        }
        
        _gameMode = GameMode.Play;
        mnLayer.setGameMode(_gameMode);
        mnLayer.Reset();

        // Play and Study both force the metronome on and write the ON label directly; Listen
        // forces it off.
        mnLayer.turnOnMetronome();
        topBatObj.getChildByName("Buttons/MetroButton/Button/Text").GetComponent<Text>().text = "节拍器 ON";
        
        button_hand.SetActive(true);
        button_keyborad.SetActive(true);
        
        // The score counter is shown only in Play mode; Study and Listen hide it.
        scoreObj.SetActive(true);
        
        topBatObj.getChildByName("GameModeButton/Button/Text").GetComponent<Text>().text = "弹奏";
        
        gameModePanel.SetActive(false);
        
        ToastPanel.ShowToast("已切换至弹奏模式", gameObject);
    }
    
    void onGameModeStudyClick()
    {
        if (!isVipUser)
        {
            showBuyVIPAlert();
            return;
        }
        
        _gameMode = GameMode.Study;
        mnLayer.setGameMode(_gameMode);
        mnLayer.Reset();

        mnLayer.turnOnMetronome();
        topBatObj.getChildByName("Buttons/MetroButton/Button/Text").GetComponent<Text>().text = "节拍器 ON";
        
        button_hand.SetActive(true);
        button_keyborad.SetActive(true);
        
        scoreObj.SetActive(false);
        
        topBatObj.getChildByName("GameModeButton/Button/Text").GetComponent<Text>().text = "练习";
        
        gameModePanel.SetActive(false);
        
        ToastPanel.ShowToast("已切换至练习模式", gameObject);
    }
    
    void onGameModeListenClick()
    {
        _gameMode = GameMode.Listen;
        mnLayer.setGameMode(_gameMode);
        mnLayer.Reset();

        mnLayer.turnOffMetronome();
        topBatObj.getChildByName("Buttons/MetroButton/Button/Text").GetComponent<Text>().text = "节拍器 OFF";
        
        // Listen hides the hand and keyboard buttons again, undoing what Play and Study showed.
        button_hand.SetActive(false);
        button_keyborad.SetActive(false);
        
        scoreObj.SetActive(false);
        
        topBatObj.getChildByName("GameModeButton/Button/Text").GetComponent<Text>().text = "试听";
        
        gameModePanel.SetActive(false);
        
        ToastPanel.ShowToast("已切换至试听模式", gameObject);
    }

    public void onHandOkButtonClick()
    {
        Text modeBtnText = topBatObj.getChildByName("Buttons/HandButton/Button/Text").GetComponent<Text>();
        if (handToggle1.isOn)
        {
            // The both-hands and left-hand choices need a left-hand track. Without one, a toast is
            // shown and the panel stays open with the previous hand mode.
            if (mnLayer.leftHandTrackIndex == -1)
            {
                ToastPanel.ShowToast("当前曲谱不支持双手模式", gameObject);
                return;
            }
            modeBtnText.text = "双手";
            // Hand mode values passed to mnLayer are 2 for both hands, 1 for left and 0 for right.
            mnLayer.setHandMode(2);
        }
        else if (handToggle2.isOn)
        {
            if (mnLayer.leftHandTrackIndex == -1)
            {
                ToastPanel.ShowToast("当前曲谱不支持左手模式", gameObject);
                return;
            }
            modeBtnText.text = "左手";
            mnLayer.setHandMode(1);
        }
        else if (handToggle3.isOn)
        {
            modeBtnText.text = "右手";
            mnLayer.setHandMode(0);
        }
        
        //停止播放磨
        mnLayer.Reset();
        
        handModelPanel.SetActive(false);
    }

    #endregion
    
    #region 播放器回调

    void OnGameLockedPause()
    {
        hideTopBar(false);
        ToastPanel.ShowToast("VIP曲谱预览结束！", null);
    }
	
	void OnGameUnlockedClick()
	{
			AIGameEntrance.ExitGameScene();
			PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel,null);
	}
    
    void OnGameOver(GameScoreSpace.GameScore gameScore)
    {
        hideTopBar(false);
        
        // Game over always restores the bar and clears key highlights, but the result panel
        // appears only in Play mode.
        if (_gameMode == GameMode.Play)
        {
            resultPanel.showResult(scoreId, scoreName, gameScore);
        }
        
        keyboardControl.clearKeyboardDownStatus();
    }

    void OnGameScoreUpdate(GameScoreSpace.GameScore gameScore)
    {
        scoreText.text = gameScore.curTotalScore.ToString();
    }

    void OnPlayAgainClick()
    {
        mnLayer.Reset();
        mnLayer.Play();
        hideTopBar(true);
    }

    void OnResultCloseClick()
    {
        hideTopBar(false);
    }

    /// <summary>
    /// 告诉虚拟键盘要触发的按键
    /// </summary>
    /// <param name="hand"></param>
    /// <param name="pitchArr"></param>
	void OnGameKeyNeedDown(int hand, int[] pitchArr)
    {
		// Hand 0 is tracked as right and hand 1 as left. The keys that hand lit last time are
		// released (hand -1, up) before the new set is stored. For example, hand 0 with [60, 64]
		// and then [62] releases 60 and 64 and presses 62. Any other hand value presses its keys
		// without releasing or storing anything.
		if(hand == 0){
			if (lastRightPitchArr != null) {
				foreach (int pitch in lastRightPitchArr) {
					keyboardControl.setKeyboardDown(pitch, -1, false);
				}
			}
			lastRightPitchArr = pitchArr;
		}else if(hand == 1){
			if (lastLeftPitchArr != null) {
				foreach (int pitch in lastLeftPitchArr) {
					keyboardControl.setKeyboardDown(pitch, -1, false);
				}
			}
			lastLeftPitchArr = pitchArr;
		}
		
		foreach (int pitch in pitchArr) {
			keyboardControl.setKeyboardDown (pitch, hand, true);
		}
		
    }
	
    #endregion
    
    #region OTG回调

    void MidiOutputDeviceAttached(string s)
    {
        Debug.Log("显示OTG设置面板");
        // Device names containing 网络 are ignored, so they neither set usbOTGName nor show a toast.
        // Detach uses the same test, so removing such a device does not clear the field.
        if (s.Contains("网络"))
            return;
        usbOTGName = s;
        if (PlatformUtil.isAndroid())
        {
            ToastPanel.ShowToast("OTG设备已插入", gameObject);
        }
        else
        {
            ToastPanel.ShowToast(string.Format("OTG设备[{0}]已插入", usbOTGName), gameObject);
        }
        
    }

    void MidiOutputDeviceDetached(string s)
    {
        Debug.Log("退出OTG模式 ");
        if (s.Contains("网络"))
            return;
        if (PlatformUtil.isAndroid())
        {
            ToastPanel.ShowToast("OTG设备已断开连接", gameObject);
        }
        else
        {
            ToastPanel.ShowToast(string.Format("OTG设备[{0}]已断开连接", usbOTGName), gameObject);
        }
        usbOTGName = null;
    }

    void OnUsbControlMidiNoteOn(MidiUsbControl.MidiNoteMessage midiNoteMessage)
    {
        // A USB note goes to mnLayer as a key press, lights the on-screen key with hand value 2,
        // and is sounded at velocity 127.
        int pitch = midiNoteMessage.note;
        mnLayer.onKeyDown(pitch);
        keyboardControl.setKeyboardDown(pitch, 2, true);
        
        MidiToolbox.midiToolbox_playNode(new int[] { pitch }, new int[] { 127 }, 0, 0f);
     }

    void OnUsbControlMidiNoteOff(MidiUsbControl.MidiNoteMessage midiNoteMessage)
    {
        int pitch = midiNoteMessage.note;
        mnLayer.onKeyUp(pitch);
        keyboardControl.setKeyboardDown(pitch, 2, false);

        // Note off mirrors note on: key up to mnLayer, highlight cleared, and the sound stopped.
        MidiToolbox.midiToolbox_stopNode(new int[] { pitch }, new int[] { 0 }, 0);
    }
    
    #endregion

    #region 虚拟键盘回调

    void OnVirtualKeyDownEvent(int note, bool play)
    {
        // The on-screen keyboard always reports the key to mnLayer; its play flag only decides
        // whether MidiToolbox sounds or stops the note.
        mnLayer.onKeyDown(note);
        if (play)
        {
            MidiToolbox.midiToolbox_playNode(new int[] { note }, new int[] { 127 }, 0, 0f);
        }
    }

    void OnKeyVirtualUpEvent(int note, bool play)
    {
        mnLayer.onKeyUp(note);
        if (play)
        {
            MidiToolbox.midiToolbox_stopNode(new int[] { note }, new int[] { 0 }, 0);
        }
    }

    #endregion
      
}
