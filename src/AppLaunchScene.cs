/*
 * Launch screen shared by the per-instrument variants. Each subclass sets the analytics keys and
 * instrument type in Awake, then calls init, which sets up logging, screen, native bridges, the
 * scene manager and analytics. Start then requests the start data. A successful response opens the
 * main UI scene whatever its error code, and stores the three data fields only when the code is 0.
 * A failed request shows a tappable text that sends the same request again.
 */
using BestHTTP;
using SimpleJSON;
using UnityEngine;

public class AppLaunchScene : MonoBehaviour
{
    /// <summary>
    /// Read by initUmeng, so a subclass must assign both keys before it calls init.
    /// </summary>
    protected string umengKey_iOS;      //友盟配置appKey
    protected string umengKey_Android;  //友盟配置appKey

    GameObject textObj; //显示网络错误的文字提示
    /// <summary>
    /// Stops retry taps from sending a second request while one is pending; the callback clears it
    /// first, so a failed request can be retried.
    /// </summary>
    bool isLoading;     //是否正在请求数据

    protected void init()
    {

        Debug.logger.logEnabled = true;
        // With the filter set to Error, only errors and exceptions are logged; warnings and plain
        // logs are dropped.
        Debug.logger.filterLogType = LogType.Error;

        ScreenResolution.init();
        AndroidCallbackHelper.instance.init();

        //初始化桥接器
        NativeBridgeHelper.Instance.init();

        ScreenResolution.setOrientation(ScreenOrientation.Portrait, true);

        ScreenResolution.resetUIRealRatio();

        Screen.sleepTimeout = -1;
        UnitySingleton<AISceneManager>.Instance.Init();

        initUmeng();

        // Found here, before Start runs, because a failed request in getStart shows it.
        textObj = gameObject.getChildByName("Text");
        textObj.SetActive(false);

        ClickListener.Get(textObj).onClick = OnRetryClick;
    }

    /// <summary>
    /// 初始化友盟统计
    /// </summary>
    void initUmeng()
    {
        //友盟数据统计
        var appKey = umengKey_iOS;
        var channelName = "App Store";
        if (PlatformUtil.isAndroid())
        {
            appKey = umengKey_Android;
            channelName = NativeBridgeHelper.getChannelName();
        }
        Umeng.Analytics.StartWithAppKeyAndChannelId(appKey, channelName);
        Umeng.Analytics.SetLogEncryptEnabled(true);
    }

    private void Start()
    {
        getStart();
    }

    /// <summary>
    /// 获取启动数据
    /// </summary>
    void getStart()
    {
        if (isLoading)
            return;

        isLoading = true;
        APIRequest.Create().Send(HTTPMethods.Get, "start", null, (request, success, text) =>
        {
            isLoading = false;

            if (success)
            {
                JSONNode jsonData = JSONNode.Parse(text);
                int error = jsonData["error"];
                if (error == 0)
                {
                    var dataNode = jsonData["data"];

                    bool isReview = dataNode["is_review"].AsBool;
                    Singleton<ApplicationData>.Instance.appleInReview = isReview;
                    Singleton<ApplicationData>.Instance.is_notice = dataNode["is_notice"].AsInt;
                    Singleton<ApplicationData>.Instance.is_support_wx_pay = dataNode["is_support_wx_pay"].AsBool;

                    enterMainScene();
                }
                else
                {
                    enterMainScene();
                }
            }
            else
            {
                textObj.SetActive(true);
            }
        });
    }

    void OnRetryClick(GameObject go)
    {
        getStart();
    }

    /// <summary>
    /// 进入主界面
    /// </summary>
    void enterMainScene()
    {
        UnitySingleton<AISceneManager>.Instance.Open("MainUIScene");
    }
}
