/*
 * Drives the account page. It shows the signed-in user's name, avatar and membership badge, or a
 * sign-in prompt, and sends taps on the header and cards to other panels through PanelManager.
 * Awake finds the child views by fixed paths, themes the header by instrument type, wires the
 * click handlers and calls inActive. inActive first renders from the shared UserHelper.myUserData
 * and, when logged in, requests "me". A successful reply is written back into that shared user
 * data and the page is rendered again.
 */
using System;
using BestHTTP;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MinePanel : BasePanel
{

	private GameObject topPanel;
	private Image userIcon;
	private Text userName;
	private GameObject nobodyPanel;
	private GameObject vipPanel;
	private Text vipText;
	private Button signinBtn;

	private GameObject vipInfoPanel;
	private Text vipDes;

	private GameObject opusPanel;
	private GameObject collectionPanel;
	private GameObject couponPanel;
	private GameObject feedbackPanel;
	private GameObject settingPanel;

	private Button msgBtn;
	private GameObject reddot;

	APIRequest req;

	APIRequest reqMsgCount;

	/// <summary>
	/// Holds the vip_info object from the last reply; it is only set when is_vip is 1, so a later
	/// non-member reply leaves the earlier value here.
	/// </summary>
	JSONNode vipInfo;

	void OnEnable()
	{
		// Registered in OnEnable but removed only in OnDestroy; EventManager ignores a second
		// registration of the same handler, so a re-enable adds none.
		EventManager.Instance.Register("ReloadMine", ReloadMine);
	}

	void OnDestroy()
	{
		EventManager.Instance.UnRegister("ReloadMine", ReloadMine);
	}

	/// <summary>
	/// Raised when the sign-in, edit-profile, settings or payment panel is disabled and after a
	/// successful payment, so closing one of them or signing out refreshes this page.
	/// </summary>
	void ReloadMine(params object[] param)
	{
		inActive();
	}

	// Use this for initialization
	void Awake ()
	{
		Init();
	}

	/// <summary>
	/// Renders from cached user data first so the page fills at once. Only when logged in does it
	/// fetch fresh profile data, which re-renders on success; when logged out no request is made.
	/// </summary>
	public void inActive()
	{
		Debug.Log("inActive");

		checkLoginForSetting();
		if (UserHelper.Instance.IsLoggedIn)
		{
			sendRequset();
		}
	}

	void sendRequset()
    {
		// The callback passes only the success flag and body on. A transport failure leaves the
		// cached rendering as it is.
		req = APIRequest.Create(string.Empty)
			  .Send(HTTPMethods.Get, "me", null, (APIRequest apiRequest, bool isSuccess, string responseText) =>
			  {
				  RequestComplete(isSuccess, responseText);
			  });

	}
	void RequestComplete(bool isSuccess, string responseText)
	{
		if (!isSuccess)
		{
			return;
		}

		// A reply with a nonzero error code is dropped silently, the same as a transport failure.
		var rnData = JSON.Parse(responseText);
		var error = (int)rnData["error"];
		if (isSuccess && error == 0)
		{
			var data = rnData["data"];

			// Fields are written into the shared user data object itself, so other readers of
			// UserHelper see the new values. hello_word feeds both vip_lead and the membership
			// card's text.
			var u = UserHelper.Instance.myUserData;
			u.nickname = data["username"];
			u.avatar_url = data["avatar_url"];
			u.isReceive = data["is_receive"].AsInt;
			u.isVIP = data["is_vip"].AsInt;
			u.vip_lead = data["hello_word"];
            vipDes.text = data["hello_word"];

			// end_time and vip_type are read only for members; for a non-member the earlier
			// endTime and vipLevel stay in the user data.
			if(data["is_vip"].AsInt == 1)
            {
				vipInfo = data["vip_info"];
				u.endTime = vipInfo["end_time"];
				u.vipLevel = vipInfo["vip_type"].AsInt;
            }

			// Stored before rendering, because checkLoginForSetting reads everything back from
			// UserHelper rather than from this reply.
			UserHelper.Instance.SetLoginData(u,true);

			checkLoginForSetting();
		}
	}
    #region init & set info
    /// <summary>
    /// If a path stops matching the hierarchy, transform.Find returns null and the chained call
    /// throws during Awake. signinBtn must be found before SetTopBgImage, which swaps its sprite.
    /// </summary>
    void Init()
    {
		topPanel = transform.Find("MinePanel/TopPanel").gameObject;
		userIcon = transform.Find("MinePanel/TopPanel/Icon/Image").GetComponent<Image>();
		userName = transform.Find("MinePanel/TopPanel/Name").GetComponent<Text>();
		nobodyPanel = transform.Find("MinePanel/TopPanel/Vip/NobodyPanel").gameObject;
		vipPanel = transform.Find("MinePanel/TopPanel/Vip/VipPanel").gameObject;
		vipText = transform.Find("MinePanel/TopPanel/Vip/VipPanel/VipText").GetComponent<Text>();
		signinBtn = transform.Find("MinePanel/TopPanel/SigninBtn").GetComponent<Button>();
		vipInfoPanel = transform.Find("MinePanel/Panel/Card01").gameObject;
		vipDes = transform.Find("MinePanel/Panel/Card01/Text/Title").GetComponent<Text>();
		collectionPanel = transform.Find("MinePanel/Panel/Card1").gameObject;
		feedbackPanel = transform.Find("MinePanel/Panel/Card3").gameObject;
		settingPanel = transform.Find("MinePanel/Panel/Card4").gameObject;
		msgBtn = transform.Find("TitleBar/BackButton").GetComponent<Button>();
		reddot = transform.Find("TitleBar/BackButton/Image").gameObject;

		SetTopBgImage();
		// The red dot reflects is_notice only as read at Awake; ReloadMine does not refresh it.
		if(ApplicationData.Instance.is_notice == 1)
        {
			reddot.SetActive(true);
        }
        else
        {
			reddot.SetActive(false);
        }

		setAction();
		inActive();

	}

	/// <summary>
	/// Each of the three instrument types gets its own header background and sign-in sprite from
	/// Resources. Any other type keeps the prefab's sprites.
	/// </summary>
	void SetTopBgImage()
    {
		var bgImage = transform.Find("MinePanel/TopPanel/Image").GetComponent<Image>();
		switch(ApplicationData.Instance.instrumentType)
        {
            case ApplicationData.InstrumentType.Piano:
				bgImage.sprite = Resources.Load<Sprite>("Textures/Mine/mine_topBg");
				signinBtn.image.sprite = Resources.Load<Sprite>("Textures/Mine/icon_preaonal_login");
				break;
			case ApplicationData.InstrumentType.Guzheng:
				bgImage.sprite = Resources.Load<Sprite>("Textures/Mine/mine_topBg1");
				signinBtn.image.sprite = Resources.Load<Sprite>("Textures/Mine/icon_preaonal_login1");
				break;
			case ApplicationData.InstrumentType.Drum:
				bgImage.sprite = Resources.Load<Sprite>("Textures/Mine/mine_topBg2");
				signinBtn.image.sprite = Resources.Load<Sprite>("Textures/Mine/icon_preaonal_login2");
				break;
        }

    }
    

	void checkLoginForSetting()
    {
		Debug.Log("isLogin: " + UserHelper.Instance.IsLoggedIn);
		if (UserHelper.Instance.IsLoggedIn)
		{
			userName.text = UserHelper.Instance.myUserData.nickname;
			string imageUrl = UserHelper.Instance.myUserData.avatar_url;
			// With an empty avatar URL the icon's active state is left as it was.
			if (imageUrl.Length > 0)
			{
				userIcon.gameObject.SetActive(true);
				ImageLoader.Instance.LoadImage(imageUrl, userIcon, false);
			}

			signinBtn.gameObject.SetActive(false);

			// vipLevel 1, 2 and 3 get the regular, trial and lifetime labels. Any other value
			// leaves vipText unchanged but still shows the member badge.
			if (UserHelper.Instance.myUserData.isVIP == 1)
			{
				switch (UserHelper.Instance.myUserData.vipLevel)
				{
					case 1:
						vipText.text = "VIP 会员";
						break;
					case 2:
						vipText.text = "试用会员";
						break;
					case 3:
						vipText.text = "终身会员";
						break;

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
			// When signed out, the greeting text is cleared and both badges are hidden, so only
			// the sign-in button remains in the header.
			userName.text = "您尚未登录";
			vipDes.text = string.Empty;
			userIcon.gameObject.SetActive(false);
			nobodyPanel.SetActive(false);
			vipPanel.SetActive(false);
			signinBtn.gameObject.SetActive(true);
		}
	}
    #endregion



    #region Action
    /// <summary>
    /// Card GameObjects take taps through ClickListener, while the two real Buttons use
    /// AddListener. Awake runs once per instance, so each listener is added once.
    /// </summary>
    void setAction()
    {
		ClickListener.Get(topPanel).onClick = UserInfoClick;
		ClickListener.Get(nobodyPanel).onClick = NobodyPanelClick;
		signinBtn.onClick.AddListener(SigninBtnClick);
		ClickListener.Get(vipInfoPanel).onClick = VipInfoPanelClick;
		ClickListener.Get(collectionPanel).onClick = CollectionPanelClick;
		ClickListener.Get(feedbackPanel).onClick = FeedbackPanelClick;
		ClickListener.Get(settingPanel).onClick = SettingPanelClick;
		msgBtn.onClick.AddListener(MsgBtnClick);
    }


	void UserInfoClick(GameObject go)
    {
		if (UtilTools.checkLoginForAction())
		{
			PanelManager.Instance.ShowPanleWithAnim(UIName.EditPanel, null);
		}
	}

	void NobodyPanelClick(GameObject go)
    {
		PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel,null);
    }

	void SigninBtnClick()
    {
		PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel,null);
	}

	/// <summary>
	/// Trial members (vipLevel 2) and non-members go to the payment panel; other members see the
	/// privilege panel.
	/// </summary>
	void VipInfoPanelClick(GameObject go)
    {
		if (UtilTools.checkLoginForAction())
		{
            if(UserHelper.Instance.myUserData.isVIP == 1)
            {
                if(UserHelper.Instance.myUserData.vipLevel == 2)
                {
					PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel, null);
				}
                else
                {
					PanelManager.Instance.ShowPanleWithAnim(UIName.PrivilegePanel, null);
				}
               
            }
            else
            {
				PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel, null);
			}
			  
		}
	}
	void OpusPanelClick(GameObject go)
    {
		if (UtilTools.checkLoginForAction())
		{
			PanelManager.Instance.ShowPanleWithAnim(UIName.ProductionPanel, null);
		}
		Debug.Log(" 我的作品");
	}

	void CollectionPanelClick(GameObject go)
    {
		if (UtilTools.checkLoginForAction())
		{
			PanelManager.Instance.ShowPanleWithAnim(UIName.CollectPanel, null);
		}
		Debug.Log(" 我的收藏");
	}

	void CouponPanelClick(GameObject go)
    {
		if (UtilTools.checkLoginForAction())
		{
			PanelManager.Instance.ShowPanleWithAnim(UIName.CouponPanel, null);
		}
	}

	void FeedbackPanelClick(GameObject go)
	{
		PanelManager.Instance.ShowPanleWithAnim(UIName.FeedbackPanel, null);
	}

	void SettingPanelClick(GameObject go)
	{
		if (UtilTools.checkLoginForAction())
		{
			PanelManager.Instance.ShowPanleWithAnim(UIName.SettingPanel, null);
		}
	}

	void MsgBtnClick()
    {
		if (UtilTools.checkLoginForAction())
		{
			PanelManager.Instance.ShowPanleWithAnim(UIName.MessageCenterPanel, null);
		}
	}

    #endregion
}
