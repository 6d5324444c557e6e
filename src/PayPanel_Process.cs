/*
 * Membership purchase page that shows up to two goods from "goods/get_goods". Awake finds the
 * items and buttons, picks the privilege image by instrument type, wires the buttons and sends the
 * request. The reply fills the OrderItem components from data entries 0 and 1. A buy button
 * disables both buttons and opens PayModalPanel, passing the goods id and SetBtnInteractable
 * through "UpdatePayModalData", so the buttons come back when the modal closes. Disabling the page
 * sends "ReloadMine".
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PayPanel_Process : BasePanel {
    private GameObject leftOrder;
    private GameObject rightOrder;
    private Button oneBtn;
    private Button twoBtn;
    private Image privilegeImg;
    private Button gobackBtn;
    private APIRequest reqOrder;
    private JSONArray orderData;
    private bool hasModal;
    /// <summary>
    /// Filled from parameter[0] in Start and OnEnable, and passed to PayCharge by Pay.
    /// </summary>
    private string originPanel = string.Empty;
    void Awake()
    {
        init();
    }

    void Start() {
        RegistGobackAction(); 
    }

    void OnEnable()
    {
        RegistGobackAction();
    }

    void OnDisable()
    {
        EventManager.Instance.Send("ReloadMine");
    }

    void RegistGobackAction()
    {
        // When parameter is null, the earlier originPanel is kept, which is the empty string at
        // first.
        if (parameter != null)
        {
            originPanel = (string)parameter[0];
        }
    }

    void RequestOrderComplete(bool isSuccess, string responseText)
    {
        // After a failed request or a nonzero error, orderData stays null, and both buy buttons
        // then return at once.
        if (!isSuccess) return;
        JSONNode nodeData = JSONNode.Parse(responseText);
        int error = nodeData["error"];
        if (isSuccess && (error == 0))
        {
            orderData = nodeData["data"].AsArray;
            if (orderData.Count > 0)
            {
                OrderItem leftItem = leftOrder.transform.GetComponent<OrderItem>();
                leftItem.index = 0;
                leftItem.Data = orderData[0];

                OrderItem rightItem = rightOrder.transform.GetComponent<OrderItem>();
                rightItem.index = 1;
                // The right item is shown only when there is more than one goods entry.
                rightOrder.SetActive(orderData.Count > 1);
                rightItem.Data = orderData[1];
            }
        }
    }

    void init()
    {
        leftOrder = this.transform.Find("Scroll View/Viewport/Content/OrderItemBtn0").gameObject;
        rightOrder = this.transform.Find("Scroll View/Viewport/Content/OrderItemBtn1").gameObject;

        oneBtn = this.transform.Find("Scroll View/Viewport/Content/OrderItemBtn0/Panel/Button").GetComponent<Button>();
        twoBtn = this.transform.Find("Scroll View/Viewport/Content/OrderItemBtn1/Panel/Button").GetComponent<Button>();
        privilegeImg = this.transform.Find("Scroll View/Viewport/Content/Image").GetComponent<Image>();
        // Drum and Guzheng share vip_privilege2 and Piano uses vip_privilege. Any other type keeps
        // the sprite the Image already has.
        switch (ApplicationData.Instance.instrumentType)
        {
            case ApplicationData.InstrumentType.Drum:
                privilegeImg.sprite = Resources.Load<Sprite>("Textures/Pay/vip_privilege2");
                break;
            case ApplicationData.InstrumentType.Guzheng:
                privilegeImg.sprite = Resources.Load<Sprite>("Textures/Pay/vip_privilege2");
                break;
            case ApplicationData.InstrumentType.Piano:
                privilegeImg.sprite = Resources.Load<Sprite>("Textures/Pay/vip_privilege");
                break;
            default:
                break;
        }



        gobackBtn = this.transform.Find("TitleBar/BackButton").GetComponent<Button>();
        setAction();
        // Sent from Awake, so the goods load once per instance rather than on each OnEnable.
        sendOrderRequest();
    }

    void sendOrderRequest()
    {
        reqOrder = APIRequest.Create(string.Empty).Send(BestHTTP.HTTPMethods.Get, "goods/get_goods", null, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            RequestOrderComplete(isSuccess, responseText);
        });
    }

    void Pay(string channel, string goods)
    {
        PayHelper.Instance.PayCharge(goods, channel, originPanel);
    }

    void setAction()
    {
        oneBtn.onClick.AddListener(OneBtnClick);
        twoBtn.onClick.AddListener(TwoBtnClick);
        gobackBtn.onClick.AddListener(gobackBtnClick);
    }

    void AlipayClick(GameObject go)
    {
        Debug.Log(" Alipay Click");
    }

    void WechatClick(GameObject go)
    {
        Debug.Log(" Wechat Click");
    }

    void gobackBtnClick()
    {
        PanelManager.Instance.ClosePanelWidthAnim(UIName.PayPanel);
    }

    void ItemClick(GameObject go)
    {
        Debug.Log(" ItemClick");
        Toggle toggle = go.transform.Find("Panel/Toggle").GetComponent<Toggle>();
        toggle.isOn = true;//点击Item 就点toggle
        OrderItem item = go.GetComponent<OrderItem>();
    }

    void OneBtnClick()
    {
        if (orderData == null) return;
        // Both buttons are disabled so no second modal can open until the modal's callback enables
        // them again.
        oneBtn.interactable = false;
        twoBtn.interactable = false;
        // Indices 0 and 1 match leftOrder and rightOrder, which hold entries 0 and 1.
        ModalPayPanel((string)orderData[0]["_id"], 0);
    }

    void TwoBtnClick()
    {
        if (orderData == null) return;
        oneBtn.interactable = false;
        twoBtn.interactable = false;
        ModalPayPanel((string)orderData[1]["_id"], 1);
    }
    
    void ModalPayPanel(string good_id,int who)//弹出支付方式
    {
        PanelManager.Instance.ShowPanle(UIName.PayModalPanel);
        // The argument order matters: PayModalPanel_Process reads param[0] as the goods id string
        // and param[1] as its CallBack.
        EventManager.Instance.Send("UpdatePayModalData", good_id, new PayModalPanel_Process.CallBack(SetBtnInteractable));
    }

    void SetBtnInteractable()
    {
        oneBtn.interactable = true;
        twoBtn.interactable = true;
    }
}
