/*
 * Drives the numbered-notation lesson screen. Awake reads the score id, name, VIP flag and file
 * path from the scene parameters. Start then wires the buttons and layer callbacks, loads the
 * score into nnLayer, syncs the top-bar labels from the layer's metronome, tempo and hand tracks,
 * and enters listen mode. Most user actions call an nnLayer setter followed by Reset, then rewrite
 * the matching top-bar button text. Playing slides the top bar away and shows a pause button;
 * pausing, game over or the end of a preview bring the bar back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NumberedNotationScene : MonoBehaviour
{
    /// <summary>
    /// Shown only after a game that ended in Play mode; initEvnet binds its play-again and close
    /// callbacks.
    /// </summary>
    public OpernSharePanel resultPanel;

    /// <summary>
    /// Owns playback, scoring, metronome, tempo and hand tracks; every control on this screen
    /// delegates to it.
    /// </summary>
    public NumberedNotationLayer nnLayer;

    // 上面的菜单
    public GameObject topBatObj;

    // 开始界面的Button
    public GameObject button_pause, button_metro, button_speed, button_hand;
    // 分数
    public GameObject scoreObj;
    /// <summary>
    /// Receives the running total from the layer's score-update callback.
    /// </summary>
    public Text scoreText;
    // Speed界面
    public GameObject speedPanel;
    /// <summary>
    /// The value is a tempo multiplier: the displayed tempo is floor(nnLayer.Tempo * value), so a
    /// tempo of 120 at 0.75 shows 90.
    /// </summary>
    public Slider speedSlider;
    public Text speedText;

    // Keyboard界面
    public GameObject playModePanel;
    /// <summary>
    /// Read in the order 1, 2, 3 when OK is pressed, and the first one that is on wins.
    /// </summary>
    public Toggle toggle1, toggle2, toggle3;

    // Hand界面
    public GameObject handModelPanel;
    /// <summary>
    /// Toggles 1 and 2 need a left-hand track; initUI disables them and selects 3 when the score
    /// has none.
    /// </summary>
    public Toggle handToggle1, handToggle2, handToggle3;

    // 游戏模式界面
    public GameObject gameModePanel;
    private string scoreName;
    private string scoreId;
    private bool isVipUser;
    private bool isVipScore;
    /// <summary>
    /// OnGameOver checks this field and opens the result panel only in Play.
    /// </summary>
    private GameMode _gameMode = GameMode.Listen;

    /// <summary>
    /// Runs before Start, so the VIP lock check in Start sees these values. A missing key leaves
    /// scoreId and scoreName null and isVipScore false.
    /// </summary>
    void Awake()
    {
        ScreenResolution.SetAppropriateResolution(true);

        isVipUser = Singleton<UserHelper>.Instance.myUserData.isVIP == 1;

        if (UnitySingleton<AISceneManager>.Instance.currentParamsDict.ContainsKey("score_id") == true)
        {
            scoreId = UnitySingleton<AISceneManager>.Instance.GetParams("score_id");
        }
        if (UnitySingleton<AISceneManager>.Instance.currentParamsDict.ContainsKey("score_name") == true)
        {
            scoreName = UnitySingleton<AISceneManager>.Instance.GetParams("score_name");
        }
        if (UnitySingleton<AISceneManager>.Instance.currentParamsDict.ContainsKey("isVipScore") == true)
        {
            isVipScore = UnitySingleton<AISceneManager>.Instance.GetParams("isVipScore") == "1";
        }

        if (Singleton<ApplicationData>.Instance.appleInReview == true)
        {
            isVipUser = true;
        }
    }

    /// <summary>
    /// The order matters. initUI reads Tempo and leftHandTrackIndex, so the score must already be
    /// loaded by initData. The preview lock is applied after initMode has set listen mode.
    /// </summary>
    void Start()
    {

        // Replaces any value assigned in the inspector with the child object named "SpeedPanel".
        speedPanel = GameObjectPanelExtend.getChildByName(gameObject, "SpeedPanel");

        initEvnet();

        initData();

        initUI();

        initMode();

        // A non-VIP user on a VIP score gets a toast and a locked stave, so only part of the score
        // is playable.
        if (isVipScore == true && isVipUser == false)
        {
            ToastPanel.ShowToast("VIP专享曲谱可部分预览，解锁后查看完整版", this.gameObject);
            nnLayer.lockStave();
        }

        sendRequest();
    }

    /// <summary>
    /// Each visit starts in listen mode with audio-recognition input, and the hand button and score
    /// are hidden.
    /// </summary>
    private void initMode()
    {
        nnLayer.setPlayMode(PlayMode.AudioProcess);

        GameObjectPanelExtend.getChildByName(topBatObj, "GameModeButton/Button/Text").GetComponent<Text>().text = "试听";
        _gameMode = GameMode.Listen;
        nnLayer.setGameMode(_gameMode);
        button_hand.SetActive(false);
        scoreObj.SetActive(false);
    }

    /// <summary>
    /// 初始化事件
    /// </summary>
    private void initEvnet()
    {
        // Listeners are added, not replaced, so calling this method more than once would fire each
        // handler several times.
        GameObjectPanelExtend.getChildByName(gameModePanel, "button_play").GetComponent<Button>().onClick.AddListener(onGameModePlayClick);
        GameObjectPanelExtend.getChildByName(gameModePanel, "button_study").GetComponent<Button>().onClick.AddListener(onGameModeStudyClick);
        GameObjectPanelExtend.getChildByName(gameModePanel, "button_listen").GetComponent<Button>().onClick.AddListener(onGameModeListenClick);

        // Assigning with = replaces any earlier layer handler instead of chaining onto it.
        nnLayer.onGameOver = OnGameOver;
        nnLayer.onGameScoreUpdate = OnGameScoreUpdate;
        nnLayer.onGameLockedPause = OnGameLockedPause;
        nnLayer.onGameUnlockedClick = OnGameUnlockedClick;

        resultPanel.onPlayAgainClick = OnPlayAgainClick;
        resultPanel.onResultCloseClick = OnResultCloseClick;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void initData()
    {
        // Used when the scene parameters have no "ralvebexPath".
        string path = Application.streamingAssetsPath + "/ralvebex/xiaochou.ralvebex";
        if (UnitySingleton<AISceneManager>.Instance.currentParamsDict.ContainsKey("ralvebexPath") == true)
        {
          path = UnitySingleton<AISceneManager>.Instance.GetParams ("ralvebexPath");
        }
        nnLayer.initData(path ,"");
    }

    /// <summary>
    /// 初始化其它UI
    /// </summary>
    private void initUI()
    {
        //初始化节拍器ui
        GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/MetroButton/Button/Text").GetComponent<Text>().text
            = "节拍器 " + (nnLayer.IsMetronomeOn ? "ON" : "OFF");
        //初始化Speed
        GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/SpeedButton/Button/Text").GetComponent<Text>().text
            = nnLayer.Tempo + " bmp";
        // An index of -1 means the score has no left-hand track. The melody track is the only
        // choice left, and the other two toggles are locked.
        if (nnLayer.leftHandTrackIndex == -1)     //没有两只手
        {
            GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/HandButton/Button/Text").GetComponent<Text>().text = "旋律轨";
            handToggle1.isOn = false;
            handToggle2.isOn = false;
            handToggle3.isOn = true;

            handToggle1.interactable = false;
            handToggle2.interactable = false;
        }
        else {
            GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/HandButton/Button/Text").GetComponent<Text>().text = "合轨";
        }
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// 显示或隐藏顶部菜单
    /// </summary>
    private void hideTopBar(bool isHidden)
    {
        // The game-mode panel closes at once. The bar slides to y = 88 over 0.3 s, and only when
        // the tween completes is it deactivated and the pause button faded in from transparent
        // over 1.3 s.
        if (isHidden == true)
        {
            // 隐藏游戏模式框
            gameModePanel.SetActive(false);
            ((RectTransform)topBatObj.transform).DOAnchorPosY(88, 0.3f).SetAutoKill(true).onComplete = () => {
                topBatObj.SetActive(false);
                button_pause.SetActive(true);
                button_pause.GetComponent<Image>().DOFade(0, 1.3f).From().SetAutoKill(true);
            };
        }
        else
        {
            // The bar is activated before it tweens back to 0; a tween on an inactive object would
            // not be seen.
            button_pause.SetActive(false);
            topBatObj.SetActive(true);
            ((RectTransform)topBatObj.transform).DOAnchorPosY(0, 0.3f).SetAutoKill(true);
        }
    }

    /// <summary>
    /// 弹出要购买VIP的提示
    /// </summary>
    private void showBuyVIPAlert()
    {
        // The arguments are title, message, cancel label, confirm label and callback. The confirm
        // button reports index 1 to dialogCallback.
        PanelManager.Instance.ShowPanle(UIName.DialogPanel, gameObject, new object[] {
            "提示", "VIP会员才能使用该功能,是否立即开通?", "取消", "立即开通", (DialogPanel.OnDialogCallback)dialogCallback });
    }

    private void dialogCallback(int index)
    {
        // Any other index only closes the dialog and leaves the scene as it was.
        if (index == 1)
        {
            AIGameEntrance.ExitGameScene();     //退出当前场景
            PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel);    //显示购买VIP面板
        }
    }

    /// <summary>
    /// 发送请求
    /// </summary>
    private void sendRequest()
    {
        APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "score/" + scoreId, null, (request, success, text) =>
         {
         });
    }

    public void onBackButtonClick()
    {
        AIGameEntrance.ExitGameScene();
    }

    public void onPlayButtonClick()
    {
        // Only IsRun == 1 counts as playing; any other value starts playback and hides the bar.
        if (nnLayer.IsRun == 1)
        {
            nnLayer.Pause();
            hideTopBar(false);
        }

        else
        {
            nnLayer.Play();
            hideTopBar(true);
        }
    }

    public void onPauseButtonClick()
    {
        nnLayer.Pause();
        hideTopBar(false);
    }

    public void onResetButtonClick()
    {
        nnLayer.Reset();
    }

    /// <summary>
    /// 节拍器按扭的响应
    /// </summary>
    public void onMetroButtonClick()
    {
        // The label is recomputed from IsMetronomeOn after the toggle instead of being assumed.
        if (nnLayer.IsMetronomeOn)
        {
            nnLayer.turnOffMetronome();
            ToastPanel.ShowToast("节拍器已关闭", this.gameObject);
        }
        else
        {
            nnLayer.turnOnMetronome();
            ToastPanel.ShowToast("节拍器已开启", this.gameObject);
        }

        //更新按扭上的文字
        Text text = GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/MetroButton/Button/Text").GetComponent<Text>();
        text.text = "节拍器 " + (nnLayer.IsMetronomeOn ? "ON" : "OFF");
    }

    public void onSpeedButtonClick()
    {
        // Opens showing the tempo for the current slider value, which may still be a multiplier
        // that was never applied.
        speedPanel.SetActive(true);
        speedText.text = System.Math.Floor (nnLayer.Tempo * speedSlider.value) + "";
    }

    public void onHandButtonClick()
    {
        handModelPanel.SetActive(true);
    }

    public void onKeyboardButtonClick()
    {
        playModePanel.SetActive(true);
    }

    /// <summary>
    /// 显示切换游戏模式弹窗
    /// </summary>
    public void onGameModeButtonClick()
    {
        gameModePanel.SetActive(!gameModePanel.activeSelf);
    }

    public void onMoreButtonClick()
    {
        
    }

    // -- Speed界面的响应 ----------------------------------------------------------------------------

    public void onSpeedSliderValueChange(float value)
    {  
        // Preview only; the layer keeps its old speed until OK is pressed.
        speedText.text = System.Math.Floor (nnLayer.Tempo * value) + "";
    }

    public void onSpeedOKButtonClick()
    {
        // Applies the multiplier, then copies the same floored value into the top-bar label.
        nnLayer.setSpeed(speedSlider.value);
        speedPanel.SetActive(false);
        speedText.text = System.Math.Floor (nnLayer.Tempo * speedSlider.value) + "";
        GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/SpeedButton/Button/Text").GetComponent<Text>().text
            = speedText.text + " bmp";
    }

    public void onSpeedResetButtonClick()
    {
        // Resets only the slider and the preview text. The layer keeps its current multiplier
        // until OK is pressed.
        speedSlider.value = 1f;
        speedText.text = nnLayer.Tempo + "";
    }

    /// <summary>
    /// 切换演奏模式
    /// </summary>
    public void onPlayModeToggleOkClick()
    {
        Text text = GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/KeyboardButton/Button/Text").GetComponent<Text>();
        // If no toggle is on, the label and input mode stay unchanged, but Reset still runs.
        if (toggle1.isOn)
        {
            Debug.Log("显示虚拟键盘");
            text.text = "虚拟键盘";
            nnLayer.setPlayMode(PlayMode.VirtualKeyboard);
        }
        else if (toggle2.isOn)
        {
            Debug.Log("外接OTG界面");
            text.text = "外接OTG";
            nnLayer.setPlayMode(PlayMode.OTGKeyboard);
        }
        else if (toggle3.isOn)
        {
            Debug.Log("开启音频识别");
            text.text = "声音识别";
            nnLayer.setPlayMode(PlayMode.AudioProcess);
        }

        // Reset after a change of input so that playback starts again from the beginning.
        nnLayer.Reset();
        playModePanel.SetActive(false);
    }

    /// <summary>
    /// 游戏模式-弹奏模式响应
    /// </summary>
    private void onGameModePlayClick()
    {
        // Returns before any state change, so the mode panel stays open behind the dialog.
        if (isVipUser == false)
        {
            showBuyVIPAlert();
            return;
        }
        // Play shows the score and forces the metronome on, so the label is set without reading
        // IsMetronomeOn.
        _gameMode = GameMode.Play;
        nnLayer.setGameMode(_gameMode);
        nnLayer.Reset();
        nnLayer.turnOnMetronome();

        GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/MetroButton/Button/Text").GetComponent<Text>().text = "节拍器 ON";
        button_hand.SetActive(true);
        scoreObj.SetActive(true);
        
        GameObjectPanelExtend.getChildByName(topBatObj, "GameModeButton/Button/Text").GetComponent<Text>().text = "弹奏";
        gameModePanel.SetActive(false);

        ToastPanel.ShowToast("已切换至弹奏模式", this.gameObject);
    }

    /// <summary>
    /// 游戏模式-练习模式响应
    /// </summary>
    private void onGameModeStudyClick()
    {
        if (isVipUser == false)
        {
            showBuyVIPAlert();
            return;
        }

        // Same as Play except that the score display stays hidden.
        _gameMode = GameMode.Study;
        nnLayer.setGameMode(_gameMode);
        nnLayer.Reset();
        nnLayer.turnOnMetronome();
        GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/MetroButton/Button/Text").GetComponent<Text>().text = "节拍器 ON";
        button_hand.SetActive(true);
        scoreObj.SetActive(false);
        GameObjectPanelExtend.getChildByName(topBatObj, "GameModeButton/Button/Text").GetComponent<Text>().text = "练习";
        gameModePanel.SetActive(false);

        ToastPanel.ShowToast("已切换至练习模式", this.gameObject);
    }

    /// <summary>
    /// 游戏模式-试听模式响应
    /// </summary>
    private void onGameModeListenClick()
    {
        // Listen is not VIP-gated. It turns the metronome off and hides both the hand button and
        // the score.
        _gameMode = GameMode.Listen;
        nnLayer.setGameMode(_gameMode);
        nnLayer.Reset();
        nnLayer.turnOffMetronome();
        GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/MetroButton/Button/Text").GetComponent<Text>().text = "节拍器 OFF";
        button_hand.SetActive(false);
        scoreObj.SetActive(false);
        GameObjectPanelExtend.getChildByName(topBatObj, "GameModeButton/Button/Text").GetComponent<Text>().text = "试听";
        gameModePanel.SetActive(false);

        ToastPanel.ShowToast("已切换至试听模式", this.gameObject);
    }

    public void onHandOkButtonClick()
    {
        Text text = GameObjectPanelExtend.getChildByName(topBatObj, "Buttons/HandButton/Button/Text").GetComponent<Text>();
        // Toggles 1 and 2 are refused with a toast when there is no left-hand track. The method
        // returns before Reset and leaves the panel open.
        if (handToggle1.isOn)
        {
            if (nnLayer.leftHandTrackIndex == -1)
            {
                ToastPanel.ShowToast("当前曲谱不支持双手模式", this.gameObject);
                return;
            }
                
            text.text = "合轨";
            nnLayer.setHandMode(HandMode.All);
        }
        else if (handToggle2.isOn)
        {
            if (nnLayer.leftHandTrackIndex == -1)
            {
                ToastPanel.ShowToast("当前曲谱不支持左手模式", this.gameObject);
                return;
            }

            text.text = "伴奏轨";
            nnLayer.setHandMode(HandMode.Leading);
        }
        else if (handToggle3.isOn)
        {
            // Toggle 3 is always accepted.
            text.text = "旋律轨";
            nnLayer.setHandMode(HandMode.Accompany);
        }

        nnLayer.Reset();
        handModelPanel.SetActive(false);
    }

    /// <summary>
    /// The layer calls this when the preview of a locked score ends. The bar is restored so the
    /// user can leave or change mode.
    /// </summary>
    private void OnGameLockedPause()
    {
        hideTopBar(false);
        ToastPanel.ShowToast("VIP曲谱预览结束！", null);
    }

    /// <summary>
    /// Leaves the scene and opens the pay panel, the same as confirming the VIP dialog.
    /// </summary>
    private void OnGameUnlockedClick()
    {
        AIGameEntrance.ExitGameScene();     //退出当前场景
        PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel);    //显示购买VIP面板
    }

    /// <summary>
    /// The top bar is always restored at game over, and results appear only in Play, the one mode
    /// that keeps a score.
    /// </summary>
    private void OnGameOver(GameScoreSpace.GameScore gameScore)
    {
        hideTopBar(false);
        if (_gameMode == GameMode.Play)
        {
            resultPanel.showResult(scoreId, scoreName, gameScore);
        }
    }

    private void OnGameScoreUpdate(GameScoreSpace.GameScore gameScore)
    {
        scoreText.text = gameScore.curTotalScore.ToString();
    }

    private void OnPlayAgainClick()
    {
        // Reset comes before Play so that the new attempt starts from the beginning with the score
        // cleared.
        nnLayer.Reset();
        nnLayer.Play();
        hideTopBar(true);
    }

    private void OnResultCloseClick()
    {
        hideTopBar(false);
    }
}
