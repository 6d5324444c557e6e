/*
 * Settings page for the signed-in user. It shows the phone number, toggles message receiving on
 * the server, deletes downloaded audio and ralvebex files and starts clearing the BestHTTP cache,
 * and signs out. Init, run from Awake, finds the child views, sets the switch sprite from the user
 * data and wires the handlers. Disabling the panel sends "ReloadMine", so the account page
 * re-reads login and membership state after any close, including sign-out.
 */
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.Caching;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingPanel : BasePanel {

    private Button goBackBtn;
    private Text phoneText;
    private GameObject editPanel;
    private Button switchBtn;
    private Text dataSizeText;
    private Button cleanBtn;
    private Button signOutBtn;

    APIRequest req;

    /// <summary>
    /// Flipped before the server replies and flipped back on any failure, so it tracks the last
    /// setting the server accepted.
    /// </summary>
    bool isOn = true;

    // Use this for initialization
    void Awake()
    {
        Init();
    }

    private void OnDisable()
    {
        EventManager.Instance.Send("ReloadMine");
    }

    void Init()
    {
        goBackBtn = transform.Find("TitleBar/GoBackButton").GetComponent<Button>();
        phoneText = transform.Find("Panel0/RightText").GetComponent<Text>();
        editPanel = transform.Find("Panel1").gameObject;
        // The switch starts from the user data's isReceive, read each time the panel is created
        // (closing the panel destroys it).
        if(UserHelper.Instance.myUserData.isReceive == 1)
        {
            isOn = true;
        }
        else
        {
            isOn = false;
        }
        switchBtn = transform.Find("Panel2/SwitchButton").GetComponent<Button>();
        switchBtn.GetComponent<Image>().sprite = isOn ? Resources.Load<Sprite>("Textures/Setting/setting_switchOn") : Resources.Load<Sprite>("Textures/Setting/setting_switchOff"); ;
        dataSizeText = transform.Find("Panel3/DtaSizeText").GetComponent<Text>();
        dataSizeText.text = string.Empty;
        cleanBtn = transform.Find("Panel3/CleanButton").GetComponent<Button>();
        signOutBtn = transform.Find("Button").GetComponent<Button>();

        // The phone number is read once at Awake and shown as stored.
        phoneText.text = UserHelper.Instance.myUserData.telphone;

        SetAction();
    }

    
    #region Action

    void SetAction()
    {
        ClickListener.Get(editPanel).onClick = editPanelClick;
        ClickListener.Get(switchBtn.gameObject,1.5f).onClick = switchBtnClick;
        cleanBtn.onClick.AddListener(cleanBtnClick);
        signOutBtn.onClick.AddListener(signOutBtnClick);
        goBackBtn.onClick.AddListener(goBackBtnClick);
    }

    void editPanelClick(GameObject go)
    {
        Debug.Log("editPanelClick");
        PanelManager.Instance.ShowPanleWithAnim(UIName.EditPanel, null);
     }

    /// <summary>
    /// The sprite changes at once, and the POST carries only the uid, not the new state. A
    /// transport failure and a nonzero error code both show the failure toast and restore the
    /// previous state and sprite.
    /// </summary>
    void switchBtnClick(GameObject go)
    {
        Debug.Log("switchBtnClick");
        isOn = !isOn;
        switchBtn.GetComponent<Image>().sprite = isOn? Resources.Load<Sprite>("Textures/Setting/setting_switchOn") : Resources.Load<Sprite>("Textures/Setting/setting_switchOff"); ;
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", UserHelper.Instance.UID);
        req = APIRequest.Create(string.Empty)
              .Send(HTTPMethods.Post, "message/is_receive", param, (APIRequest apiRequest, bool isSuccess, string responseText) =>
              {
                  if (isSuccess)
                  {
                      var rnData = JSONNode.Parse(responseText);
                      var error = (int)rnData["error"];
                      if (error == 0)
                      {
                          PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "设置成功");
                      }
                      else
                      {
                          PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "设置失败, 请检查网络状态");
                          isOn = !isOn;
                          switchBtn.GetComponent<Image>().sprite = isOn ? Resources.Load<Sprite>("Textures/Setting/setting_switchOn") : Resources.Load<Sprite>("Textures/Setting/setting_switchOff"); ;
                      }

                  }
                  else
                  {
                      PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "设置失败, 请检查网络状态");
                      isOn = !isOn;
                      switchBtn.GetComponent<Image>().sprite = isOn ? Resources.Load<Sprite>("Textures/Setting/setting_switchOn") : Resources.Load<Sprite>("Textures/Setting/setting_switchOff"); ;
                  }
              });
    }

    /// <summary>
    /// Deletes the audio and ralvebex folders recursively and starts the HTTP cache clear, then
    /// shows the size still used by the persistent data and temporary cache folders.
    /// Directory.Delete throws if it cannot remove a file, and the size is then never updated.
    /// </summary>
    void cleanBtnClick()
    {
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "清理中");
        HTTPCacheService.BeginClear();
        string audioPath = Application.persistentDataPath + "/audio";
        Debug.Log("audioPath: " + audioPath);
        string ralvebexPath = Application.persistentDataPath + "/ralvebex";
        Debug.Log("ralvebexPath: " + ralvebexPath);
        if (System.IO.Directory.Exists(audioPath))
        {
            Debug.Log("Delete audioPath");
            System.IO.Directory.Delete(audioPath, true);
        }
        if (System.IO.Directory.Exists(ralvebexPath))
        {
            System.IO.Directory.Delete(ralvebexPath, true);
            Debug.Log("Delete ralvebexPath");
        }
        // The folders are recreated empty so code that writes audio or ralvebex files still finds them.
        if (!System.IO.Directory.Exists(audioPath))
        {
            System.IO.Directory.CreateDirectory(audioPath);
            Debug.Log("CreateDirectory audioPath");
        }
        if (!System.IO.Directory.Exists(ralvebexPath))
        {
            System.IO.Directory.CreateDirectory(ralvebexPath);
            Debug.Log("CreateDirectory ralvebexPath");
        }
        // Bytes become megabytes with two decimals: 5,242,880 bytes gives 5, shown as "5.00M". The
        // text stays empty until the first clean.
        dataSizeText.text = ((FileSize(Application.persistentDataPath) + FileSize(Application.temporaryCachePath)) / 1024d / 1024d).ToString("0.00") + "M";
    }

    /// <summary>
    /// IsLoggedIn is set false both before and after LogOut. Closing the panel then raises
    /// OnDisable, whose ReloadMine makes the account page show the signed-out layout.
    /// </summary>
    void signOutBtnClick()
    {
        UserHelper.Instance.IsLoggedIn = false;
        UserHelper.Instance.LogOut();
        UserHelper.Instance.IsLoggedIn = false;

        PanelManager.Instance.ClosePanelWidthAnim(UIName.SettingPanel);

    }

    void goBackBtnClick()
    {
        PanelManager.Instance.ClosePanelWidthAnim(UIName.SettingPanel);
    }

    #endregion

    /// <summary>
    /// Sums file lengths recursively. A file returns its length; anything else is treated as a
    /// directory, and its entries are added up. A path that is neither a file nor an existing
    /// directory makes GetFileSystemEntries throw. Example: a folder with files of 100 and 200
    /// bytes and a subfolder holding one 50-byte file gives 350.
    /// </summary>
    public static long FileSize(string filePath)
    {
        long size = 0;
        if (!System.IO.File.Exists(filePath))
        {
            //否则,如果路径是目录,添加各个文件的长度,递归遍历文件夹  
            string[] fileSystemEntries = System.IO.Directory.GetFileSystemEntries(filePath);
            foreach (string p in fileSystemEntries)
                size += FileSize(p);
        }
        else
        {
            //如果路径是文件,直接返回文件长度  
            System.IO.FileInfo f = new System.IO.FileInfo(filePath);
            return f.Length;
        }

        return size;
    }

}
