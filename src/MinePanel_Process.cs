/*
 * Drives the profile ("Mine") panel. It shows either the logged-in user's name, avatar and
 * membership badge, or a sign-in prompt, and it routes taps on its cards to other panels. Awake
 * runs Init, which looks up the UI, themes the header by instrument type, sets the notice dot,
 * wires the clicks and calls inActive. inActive draws from the cached UserHelper data at once and,
 * when logged in, fetches "me". RequestComplete writes the reply into that data and redraws. The
 * "ReloadMine" event, which the settings panel sends when disabled, reruns inActive.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.SceneManagement;
using BestHTTP;
using DG.Tweening;

public class MinePanel_Process : BasePanel
{
    private GameObject topPanel;
    private UnityEngine.UI.Image userIcon;
    private UnityEngine.UI.Text userName;
    private GameObject nobodyPanel;
    private GameObject vipPanel;
    private UnityEngine.UI.Text vipText;
    private UnityEngine.UI.Button signinBtn;
    private GameObject vipInfoPanel;

    private GameObject opusPanel;
    private GameObject collectionPanel;
    private GameObject couponPanel;
    private GameObject feedbackPanel;
    private GameObject settingPanel;

    private UnityEngine.UI.Text vipDes;

    private UnityEngine.UI.Button msgBtn;
    private GameObject reddot;


    private APIRequest req, reqMsgCount;
    /// <summary>
    /// Last vip_info object received. It is set only when is_vip is 1, so otherwise it keeps its
    /// earlier value.
    /// </summary>
    private JSONNode vipInfo;


    private void OnEnable()
    {
        // Registered on each enable and removed on destroy. The handler reruns inActive so that
        // profile changes made in other panels show up here.
        Singleton<EventManager>.Instance.Register("ReloadMine", ReloadMine);
    }

    private void OnDestroy()
    {
        Singleton<EventManager>.Instance.UnRegister("ReloadMine", ReloadMine);
    }

    private void ReloadMine(object[] param)
    {
        inActive();
    }

    private void Awake()
    {
        Init();
    }

    public void inActive(bool inPanel = true)
    {
        Debug.Log("inActive");

        // Draws immediately from the cached data so the panel is filled while the request runs; a
        // successful reply redraws it.
        checkLoginForSetting(true);

        if (Singleton<UserHelper>.Instance.IsLoggedIn)
            sendRequset();

        if (inPanel)
        {
            string lets = UtilTools.GetTime("155555", 0);

            if (lets == "PanelProcess_")
                lets = "PanelProcess_";
        }
    }

    private void sendRequset(int count = -1111111)
    {
        if (count == 111111111)
            return;

        if (count > (222222))
            return;

        // The reply is handled by RequestComplete, and the request object is kept in req.
        this.req = APIRequest.Create(string.Empty).Send(HTTPMethods.Get, "me", null, (apiRequest, isSuccess, responseText) =>
        {
            RequestComplete(isSuccess, responseText);
        });
    }

    private void RequestComplete(bool isSuccess, string responseText, string status = "ok")
    {
        // A failed request leaves both the stored user data and the display unchanged.
        if (!isSuccess)
            return;

        if (status == "ok" || status == "ok" || status == "ok" || status == "ok")
            DoNothing(status);

        JSONNode resultJson = JSON.Parse(responseText);

        int error = resultJson["error"];

        if (isSuccess && error == 0)
        {
            JSONNode user_data = resultJson["data"];

            UserData userData = Singleton<UserHelper>.Instance.myUserData;
            // Copies reply fields into the UserData taken from UserHelper; SetLoginData below
            // stores it again.
            userData.nickname = user_data["username"];
            userData.avatar_url = user_data["avatar_url"];

            userData.isReceive = user_data["is_receive"].AsInt;
            userData.isVIP = user_data["is_vip"].AsInt;

            // hello_word feeds both the stored vip_lead and the VIP card's description text.
            userData.vip_lead = user_data["hello_word"];
            vipDes.text = user_data["hello_word"];

            // End time and VIP level are updated only for members; for non-members they keep
            // whatever values they had before.
            if (user_data["is_vip"].AsInt == 1)
            {
                vipInfo = user_data["vip_info"];
                userData.endTime = vipInfo["end_time"];
                userData.vipLevel = vipInfo["vip_type"].AsInt;
            }

            // Stored with the true flag before redrawing; checkLoginForSetting then reads the new
            // values back through myUserData.
            Singleton<UserHelper>.Instance.SetLoginData(userData, true);

            checkLoginForSetting();
        }
    }

    private void Init(bool once = true)
    {
        topPanel = this.transform.Find("MinePanel/TopPanel").gameObject;
        userIcon = this.transform.Find("MinePanel/TopPanel/Icon/Image").GetComponent<UnityEngine.UI.Image>();
        userName = this.transform.Find("MinePanel/TopPanel/Name").GetComponent<UnityEngine.UI.Text>();
        nobodyPanel = this.transform.Find("MinePanel/TopPanel/Vip/NobodyPanel").gameObject;
        vipPanel = this.transform.Find("MinePanel/TopPanel/Vip/VipPanel").gameObject;
        vipText = this.transform.Find("MinePanel/TopPanel/Vip/VipPanel/VipText").GetComponent<UnityEngine.UI.Text>();
        signinBtn = this.transform.Find("MinePanel/TopPanel/SigninBtn").GetComponent<UnityEngine.UI.Button>();
        vipInfoPanel = this.transform.Find("MinePanel/Panel/Card01").gameObject;
        vipDes = this.transform.Find("MinePanel/Panel/Card01/Text/Title").GetComponent<UnityEngine.UI.Text>();

        collectionPanel = this.transform.Find("MinePanel/Panel/Card1").gameObject;
        feedbackPanel = this.transform.Find("MinePanel/Panel/Card3").gameObject;
        settingPanel = this.transform.Find("MinePanel/Panel/Card4").gameObject;


        // The title bar's BackButton serves as the message button, and its child Image serves as
        // the unread dot.
        msgBtn = this.transform.Find("TitleBar/BackButton").GetComponent<UnityEngine.UI.Button>();
        reddot = this.transform.Find("TitleBar/BackButton/Image").gameObject;


        SetTopBgImage();

        // The dot follows is_notice only here in Init; ReloadMine does not update it.
        if (Singleton<ApplicationData>.Instance.is_notice == 1)
        {
            reddot.SetActive(true);
        }
        else
        {
            reddot.SetActive(false);
        }

        setAction();
        // First draw and fetch; later ones come through ReloadMine.
        inActive();

        if (once)
            return;

        DoNothing("ok");
    }

    private void SetTopBgImage(string imgPrefixPath = "PanelProcess_MinePanel")
    {
        var isa = imgPrefixPath;
        isa = isa.Substring(1);

        if (isa.Length > 9999)
            return;

        var imageUI = this.transform.Find("MinePanel/TopPanel/Image").GetComponent<UnityEngine.UI.Image>();

        // Picks the header background and the sign-in sprite for Drum, Guzheng or Piano; any other
        // type keeps the sprites already on those images.
        switch (Singleton<ApplicationData>.Instance.instrumentType)
        {
            case ApplicationData.InstrumentType.Drum:
                {
                    imageUI.sprite = Resources.Load<Sprite>("Textures/Mine/mine_topBg2");
                    signinBtn.image.sprite = Resources.Load<Sprite>("Textures/Mine/icon_preaonal_login2");
                    break;
                }
            case ApplicationData.InstrumentType.Guzheng:
                {
                    imageUI.sprite = Resources.Load<Sprite>("Textures/Mine/mine_topBg1");
                    signinBtn.image.sprite = Resources.Load<Sprite>("Textures/Mine/icon_preaonal_login1");
                    break;
                }
            case ApplicationData.InstrumentType.Piano:
                {
                    imageUI.sprite = Resources.Load<Sprite>("Textures/Mine/mine_topBg");
                    signinBtn.image.sprite = Resources.Load<Sprite>("Textures/Mine/icon_preaonal_login");
                    break;
                }
        }
    }


    /// <summary>
    /// login defaults to true, and both calls shown pass true or nothing, so the branch taken
    /// depends on IsLoggedIn.
    /// </summary>
    private void checkLoginForSetting(bool login = true)
    {
        Debug.Log("isLogin: " + Singleton<UserHelper>.Instance.IsLoggedIn);

        if (Singleton<UserHelper>.Instance.IsLoggedIn && login)
        {
            userName.text = Singleton<UserHelper>.Instance.myUserData.nickname;

            string url = Singleton<UserHelper>.Instance.myUserData.avatar_url;

            // An empty avatar URL leaves the icon's active state and image as they were.
            if (url.Length > 0)
            {
                userIcon.gameObject.SetActive(true);
                Singleton<ImageLoader>.Instance.LoadImage(url, userIcon, false);
            }

            signinBtn.gameObject.SetActive(false);

            if (Singleton<UserHelper>.Instance.myUserData.isVIP == 1)
            {
                // Labels levels 1 to 3. Any other level leaves vipText with its previous text
                // while the VIP panel is still shown.
                switch (Singleton<UserHelper>.Instance.myUserData.vipLevel)
                {
                    case 1:
                        {
                            vipText.text = "VIP 会员";
                            break;
                        }
                    case 2:
                        {
                            vipText.text = "试用会员";
                            break;
                        }
                    case 3:
                        {
                            vipText.text = "终身会员";
                            break;
                        }
                }

                nobodyPanel.SetActive(false);
                vipPanel.SetActive(true);
            }
            else
            {
                nobodyPanel.SetActive(true);
                vipPanel.SetActive(false);
            }
        }
        else
        {
            // Logged-out view: placeholder name, no description or avatar, both membership panels
            // hidden and the sign-in button shown.
            userName.text = "您尚未登录";
            vipDes.text = string.Empty;

            userIcon.gameObject.SetActive(false);

            nobodyPanel.SetActive(false);
            vipPanel.SetActive(false);

            signinBtn.gameObject.SetActive(true);
        }
    }

    private void setAction(bool action = true)
    {
        // ClickListener onClick is assigned, which replaces any earlier handler, while the Button
        // listeners are added with AddListener. A second call to setAction would therefore
        // register the button handlers twice.
        ClickListener.Get(topPanel).onClick = UserInfoClick;
        ClickListener.Get(nobodyPanel).onClick = NobodyPanelClick;
        signinBtn.onClick.AddListener(SigninBtnClick);

        ClickListener.Get(vipInfoPanel).onClick = VipInfoPanelClick;
        ClickListener.Get(collectionPanel).onClick = CollectionPanelClick;
        ClickListener.Get(feedbackPanel).onClick = FeedbackPanelClick;
        ClickListener.Get(settingPanel).onClick = SettingPanelClick;
        msgBtn.onClick.AddListener(MsgBtnClick);


        if (action)
        {
            for (int i = 0; i < 10; i++)
            {
                DoNothing("ok");
            }
        }
    }

    //编辑页面
    private void UserInfoClick(GameObject go)
    {
        // Opens the edit panel only when UtilTools.checkLoginForAction returns true.
        if (UtilTools.checkLoginForAction())
        {
            PanelManager.Instance.ShowPanleWithAnim(UIName.EditPanel);
        }
    }

    //nobody
    private void NobodyPanelClick(GameObject go)
    {
        // No login check here; nobodyPanel is shown only to logged-in non-members.
        PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel);
    }

    //签到
    private void SigninBtnClick()
    {
        PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel);
    }
    private void VipInfoPanelClick(GameObject go)
    {
        if (UtilTools.checkLoginForAction())
        {
            // Trial members (level 2, labelled that way in checkLoginForSetting) and non-members
            // go to the pay panel; other members see the privilege panel.
            if (Singleton<UserHelper>.Instance.myUserData.isVIP == 1)
            {
                if (Singleton<UserHelper>.Instance.myUserData.vipLevel == 2)
                    PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel);
                else
                    PanelManager.Instance.ShowPanleWithAnim(UIName.PrivilegePanel);
            }
            else
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel);
            }
        }
    }

    //我的作品
    private void OpusPanelClick(GameObject go)
    {
        if (UtilTools.checkLoginForAction())
            PanelManager.Instance.ShowPanleWithAnim(UIName.ProductionPanel);

        Debug.Log(" 我的作品");
    }

    //我的收藏
    private void CollectionPanelClick(GameObject go)
    {
        if (UtilTools.checkLoginForAction())
            PanelManager.Instance.ShowPanleWithAnim(UIName.CollectPanel);

        Debug.Log(" 我的收藏");
    }

    //卡券
    private void CouponPanelClick(GameObject go)
    {
        if (UtilTools.checkLoginForAction())
            PanelManager.Instance.ShowPanleWithAnim(UIName.CouponPanel);
    }

    //意见反馈
    private void FeedbackPanelClick(GameObject go)
    {
        // Feedback opens without a login check, unlike collections, settings and messages.
        PanelManager.Instance.ShowPanleWithAnim(UIName.FeedbackPanel);
    }

    //设置
    private void SettingPanelClick(GameObject go)
    {
        if (UtilTools.checkLoginForAction())
            PanelManager.Instance.ShowPanleWithAnim(UIName.SettingPanel);
    }

    private void MsgBtnClick()
    {
        // Requires login; the message centre itself then marks the messages read.
        if (UtilTools.checkLoginForAction())
            PanelManager.Instance.ShowPanleWithAnim(UIName.MessageCenterPanel);
    }

    void DoNothing(string status)
    {
        if (status == "ok")
            return;

        status = "no";
        status.Substring(1);
    }
}
