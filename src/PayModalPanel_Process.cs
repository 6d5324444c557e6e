/*
 * Slide-up sheet where the user picks Alipay or WeChat to pay for one goods id. Awake finds the
 * buttons and hides WeChat when the app flag turns it off. Start slides the sheet up from -272 to
 * 0. The goods id and callback arrive through the "UpdatePayModalData" event, registered in
 * OnEnable. Each pay button starts the charge and then runs the close path.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PayModalPanel_Process : MonoBehaviour {

    private GameObject panel;
    public string good_id;
    private GameObject payTypePanel;
    public bool wxSwitch; //微信支付开关
    private Button alipayBtn;
    private Button wxpayBtn;
    private Button canelBtn;
    private Vector3 localPs;
    private Tween tweenAlpha;
    public delegate void CallBack();
    public CallBack callBack;

    void Awake()
    {
        Init();
    }

	// Use this for initialization
	void Start () {
        payTypePanel.setPositionY(-272);
        RectTransform payType = payTypePanel.transform as RectTransform;
        payType.DOAnchorPosY(0, 0.25f).SetAutoKill();
	}

    void OnEnable()
    {
        EventManager.Instance.Register("UpdatePayModalData", UpdatePayModalData);
    }
    void OnDestroy()
    {
        EventManager.Instance.UnRegister("UpdatePayModalData", UpdatePayModalData);
    }

    void UpdatePayModalData(object[] param)
    {
        // param[0] must be a string goods id and param[1] a CallBack, matching the order
        // PayPanel_Process sends them in.
        good_id = (string)param[0]; 
        callBack = (CallBack)param[1];
    }

    void Init()
    {
        panel = this.transform.Find("Panel").gameObject;

        payTypePanel = this.transform.Find("Panel/PayType").gameObject;
        alipayBtn = this.transform.Find("Panel/PayType/Alipay").GetComponent<Button>();
        localPs = alipayBtn.transform.localPosition;
        wxpayBtn = this.transform.Find("Panel/PayType/Wxpay").GetComponent<Button>();
        canelBtn = this.transform.Find("Panel/PayType/Cancel").GetComponent<Button>();

        // The WxSwitch setter uses wxpayBtn and localPs, so it has to run after they are found.
        WxSwitch = ApplicationData.Instance.is_support_wx_pay;
        SetAction();
    }

    void SetAction()
    {
        // A click on the Panel object itself runs the same close path as Cancel.
        ClickListener.Get(panel).onClick = (go) =>
        {
            CanelBtnClick();
        };
        alipayBtn.onClick.AddListener(AlipayBtnClick);
        wxpayBtn.onClick.AddListener(WxpayBtnClick);
        canelBtn.onClick.AddListener(CanelBtnClick);
    }

    void AlipayBtnClick()
    {
        Pay("alipay");
        CanelBtnClick();
    }

    void WxpayBtnClick()
    {
        Pay("wx");
        CanelBtnClick();
    }

    void CanelBtnClick()
    {
        RectTransform payType = payTypePanel.transform as RectTransform;
        // The callback runs only once the 0.3 s slide down has finished, just before the panel
        // closes. PayPanel uses it to enable its buttons again.
        payType.DOAnchorPosY(-272, 0.3f).OnComplete(() =>
        {
            if (callBack != null) callBack();
            PanelManager.Instance.ClosePanel(UIName.PayModalPanel);
        }).SetAutoKill();
    }

    void Pay(string channel)
    {
        Debug.Log("good_id : " + good_id + " channel : " + channel);
        PayHelper.Instance.PayCharge(good_id, channel, good_id);
    }

    public bool WxSwitch
    {
        set
        {
            wxSwitch = value;
            SettingWxSwitch(value);
        }
    }

    void SettingWxSwitch(bool isOn)//设置微信支付
    {
        wxpayBtn.gameObject.SetActive(isOn);
        // Without WeChat, the Alipay button moves 90 units down, for example from local y 0 to
        // -90. localPs is saved before any move, so turning WeChat back on restores the position.
        alipayBtn.transform.localPosition = isOn ? localPs : new Vector3(localPs.x, localPs.y - 90, localPs.z); ;

    }
}
