/*
 * Runs the phone sign-in screen: a phone number checked by regex unlocks the send-code button, a
 * successful code request starts a 60-second countdown driven by InvokeRepeating and watched in
 * Update, and a valid code unlocks the login button. The login response fills the shared UserData
 * held by UserHelper, closes the panel and, for VIP level 2 accounts, offers an upgrade dialog.
 * fixedTime and isOver form the countdown state shared by CountDown, Update and the request
 * callbacks. Closing the panel sends a "ReloadMine" event.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using BestHTTP;
using SimpleJSON;
using System.Text.RegularExpressions;


public class SigninPanel_Process : BasePanel
{
    /// <summary>
    /// Matches a three-digit prefix from the listed groups followed by exactly eight digits; for
    /// example "13812345678" matches because "138" fits 13[0-9] and eight digits follow.
    /// </summary>
    Regex phoneRegex = new Regex(@"^((13[0-9])|(14[5,7])|(15[0-3,5-9])|(17[0,3,5-8])|(18[0-9])|166|198|199|(147))\d{8}$");
    /// <summary>
    /// Five digits and an optional sixth, so "12345" and "123456" match while "1234" and "1234567"
    /// do not.
    /// </summary>
    Regex authCodeRegex = new Regex(@"^(\d{5}){1}(\d{1})?$");

    GameObject topError;
    GameObject bottomError;
    InputField phoneField;
    InputField authCodeField;
    Button authCodeBtn;
    Button okBtn;
    Button goBackBtn;

    /// <summary>
    /// Seconds left in the resend countdown; it starts at 60, CountDown lowers it once a second,
    /// and Update treats -1 as the end.
    /// </summary>
    private long fixedTime = 60;
    /// <summary>
    /// While false, Update checks for the end of the countdown; it is set to true once the
    /// countdown finishes, so the reset runs only once per countdown.
    /// </summary>
    bool isOver = false;

    APIRequest req;

    void Awake()
    {
        Init();
    }


    // Use this for initialization
    void Start()
    {
    }

    //使用OnDisable检测窗口关闭
    void OnDisable()
    {
        // Runs whenever the panel is disabled, including when PanelManager closes it after login
        // or on the back button.
        Singleton<EventManager>.Instance.Send("ReloadMine", new object[0]);
    }

    void Update()
    {
        if (!isOver)
        {
            // Traced from 60: the first CountDown call fires with no delay and shows "(59)", and
            // after 61 calls the value reaches -1, so the reset here happens about a minute after
            // the code request.
            if (fixedTime == -1)
            {
                CancelInvoke("CountDown");
                Debug.Log("倒计时结束");
                authCodeBtn.interactable = true;
                authCodeColor(1);
                authCodeBtn.transform.Find("Text").GetComponent<Text>().text = "发送验证码";
                isOver = true;
                fixedTime = 60;
            }
        }

    }

    /// <summary>
    /// Any response that reaches the server starts the countdown, whatever its error value, and
    /// both error branches show the server's msg as a plain toast.
    /// </summary>
    void RequestAuthCodeComplete(bool isSuccess, string responseText)
    {
       Debug.Log("AuthCodeRequest : " + isSuccess + ", response: " + responseText);    
      if (isSuccess)
      {
        var N = JSONNode.Parse(responseText);
        authCodeColor(0);
        isOver = false;
        InvokeRepeating("CountDown", 0, 1);
        string msg = (string)N["msg"];
        if (N["error"].AsInt == 0)  {
                        //展示提示语
          PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, new object[] { 0, msg});
        }else{
          PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, new object[] { 0, msg});
        }
      }
      else
      {          
        // No countdown was started on a network failure, so the button is re-enabled here at once
        // and the user can retry.
        fixedTime = 60;
        authCodeBtn.interactable = true;
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, new object[] { 0, "网络错误" });
      } 
    }

    void RequestLoginComplete(bool isSuccess, string responseText)
    {
        Debug.Log("LoginRequest : " + isSuccess);           
        // Closes the type-1 loading toast that okBtnClick opened before sending the request.
        PanelManager.Instance.ClosePanel(UIName.ToastPanel);
        JSONNode N = isSuccess ? JSON.Parse(responseText) : null;
        // The && short-circuits, so N, which is null on failure, is indexed only when the request
        // succeeded.
        if (isSuccess && (int)N["error"] == 0){            
          JSONNode e = N["data"];  
          UserData userData = Singleton<UserHelper>.Instance.myUserData;  
          userData.uid = (int)e["uid"];             
          userData.token = (string)e["token"];
          userData.telphone = phoneField.text;
          userData.nickname = (string)e["user_name"];                
          userData.avatar_url = (string)e["avatar_url"];                
          userData.isVIP = (int)e["is_vip"];
          userData.isReceive = (int)e["is_receive"];


          // vip_info is read only for VIP users, so vipLevel and endTime are not changed here for
          // other accounts.
          if(e["is_vip"].AsInt == 1 ){                      
            userData.vipLevel = (int)e["vip_info"]["vip_type"];
            userData.endTime = (string)e["vip_info"]["end_time"];
          }                
            //登陆成功后展示提示语

              Singleton<UserHelper>.Instance.SetLoginData(userData, true);
              PanelManager.Instance.ClosePanelWidthAnim(UIName.SigninPanel);   
            // Because the sign-in panel is closed first, the upgrade dialog appears over whatever
            // screen lies beneath it.
            if(userData.isVIP==1 && userData.vipLevel==2)        
            {
            string helloWord = (string)e["hello_word"];
            PanelManager.Instance.ShowPanle(UIName.DialogPanel, null, new object[] {"提示",helloWord, "继续试用", "查看升级", new DialogPanel.OnDialogCallback(dialogCallback) });
            }
        }else
        {                        
          string msg = isSuccess ? (string)N["msg"] : "网络错误";
          PanelManager.Instance.ShowPanleWithAnim(UIName.ToastPanel, null, new object[] { 0,msg});
        }
    }

    /// <summary>
    /// Index 1 is the second button, "查看升级", which opens the pay panel; any other index just closes
    /// the dialog.
    /// </summary>
    void dialogCallback(int index){
        if(index == 1){
            PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel);
        }
    }

    void CountDown()
    {
        fixedTime--;
        authCodeBtn.transform.Find("Text").GetComponent<Text>().text = "(" + fixedTime % 60 + ")";
    }

    void Init()
    {
        topError = transform.Find("TopErrorText").gameObject;
        bottomError = transform.Find("BottomErrorText").gameObject;
        phoneField = transform.Find("PhoneField").GetComponent<InputField>();
        phoneField.keyboardType = TouchScreenKeyboardType.NumberPad;
        authCodeField = transform.Find("AuthCodeField").GetComponent<InputField>();
        authCodeField.keyboardType = TouchScreenKeyboardType.NumberPad;
        authCodeBtn = transform.Find("AuthCodeButton").GetComponent<Button>();
        // The send-code button starts disabled and grey until phoneFieldOnEndEdit accepts a valid
        // number.
        authCodeBtn.interactable = false;
        authCodeColor(0);
        okBtn = transform.Find("OkButton").GetComponent<Button>();
        okBtnColor(false);
        goBackBtn = transform.Find("TitleBar/GoBackButton").GetComponent<Button>();
        SetAction();
        NativeBridgeHelper.ActiveWindow_IOS();
    }

    void SetAction()
    {
        authCodeBtn.onClick.AddListener(authCodeBtnClick);
        okBtn.onClick.AddListener(okBtnClick);
        phoneField.onEndEdit.AddListener(phoneFieldOnEndEdit);
        authCodeField.onEndEdit.AddListener(authCodeFieldOnEndEdit);
        goBackBtn.onClick.AddListener(goBackBtnClick);
    }

    void phoneFieldOnEndEdit(string value)
    {
        Debug.Log("count: " + phoneField.text.Length);
        if (isPhoneNumber())
        {
            topError.SetActive(false);
            // If the countdown is still running, a valid number leaves the button disabled, so
            // editing the phone cannot trigger an early resend.
            authCodeBtn.interactable = !IsInvoking("CountDown");
            authCodeColor(authCodeBtn.interactable ? 1 : 0);
        }
        else {
            authCodeBtn.interactable = false;
            authCodeColor(0);
            okBtnColor(false);
            // An empty field hides the error text, so a cleared field is not shown as an invalid
            // entry.
            if (phoneField.text.Length == 0)
            {
                topError.SetActive(false);
            }
            else {
                topError.SetActive(true);
            }
           
        }
    }

    void authCodeFieldOnEndEdit(string value)
    {
        // Login is enabled only from this handler; a valid code is enough, and the phone number is
        // not checked again here.
        if (isAuthCode())
        {
            bottomError.SetActive(false);
            okBtnColor(true);
        }
        else
        {
            okBtnColor(false);
            if (authCodeField.text.Length == 0)
            {
                bottomError.SetActive(false);
            }
            else {
                bottomError.SetActive(true);
            }
            
        }
    }

    bool isPhoneNumber()
    {
        if (phoneRegex.IsMatch(phoneField.text))
        {
            return true;
        }
        return false;
    }

    bool isAuthCode()
    {
        if (authCodeRegex.IsMatch(authCodeField.text))
        {
            return true;
        }
        return false;
    }

    void authCodeBtnClick()
    {
        Debug.Log("goBackBtnClick");
        // Disabled right away so the request cannot be sent twice; it becomes usable again on
        // network failure or when the countdown ends.
        authCodeBtn.interactable = false;

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("phone", phoneField.text);
        // The country zone is fixed at 86 and sent with every code request.
        param.Add("zone", "86");

        req = APIRequest.Create(string.Empty).Send(HTTPMethods.Post, "txsms", param, (APIRequest apiRequest, bool isSuccess, string responseText) =>
        {
            RequestAuthCodeComplete(isSuccess, responseText);
        });
    }
    void okBtnClick()
    {
        Debug.Log("goBackBtnClick");     
          Dictionary<string, string> param = new Dictionary<string, string>();
          param.Add("phone", phoneField.text);  
          param.Add("code", authCodeField.text);  
          // Type 1 shows the blocking loading toast, which RequestLoginComplete closes.
          PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, new object[] {1,"正在登录"});
          req = APIRequest.Create(string.Empty).Send(HTTPMethods.Post, "login", param, (APIRequest apiRequest, bool isSuccess, string responseText) =>
          {  
            RequestLoginComplete(isSuccess, responseText);
          });    
    }

    void goBackBtnClick()
    {
        Debug.Log("goBackBtnClick");
        PanelManager.Instance.ClosePanelWidthAnim(UIName.SigninPanel);
    }

    /// <summary>
    /// Type 1 gives the active look (white text, themed tint, normal sprite) and type 0 the grey
    /// disabled look; other values change nothing.
    /// </summary>
    void authCodeColor(int type)
    {
        if (type == 1)
        {
            authCodeBtn.transform.Find("Text").GetComponent<Text>().color = Color.white;
            authCodeBtn.image.color = ColorConfig.GetColor(255);
            authCodeBtn.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/signin_codeBtnNormal");
        }
        else if (type == 0)
        {
            authCodeBtn.transform.Find("Text").GetComponent<Text>().color = new Color(110 / 255f, 110 / 255f, 110 / 255f, 255);
            authCodeBtn.image.color = Color.white;
            authCodeBtn.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/signin_codeBtn");
        }
    }

    /// <summary>
    /// Keeps the login button's interactable state and its look in step, so callers set both with
    /// one call.
    /// </summary>
    void okBtnColor(bool enable)
    {
        okBtn.interactable = enable;
        okBtn.image.color =  enable ? ColorConfig.GetColor(255) : Color.white;
        okBtn.GetComponent<Image>().sprite = enable ? Resources.Load<Sprite>("Textures/sign_okbutton_normal") : Resources.Load<Sprite>("Textures/signin_okButtonDisable");
    }
}
