/*
 * Runs the settings panel: it shows the phone number, toggles message reception on the server,
 * clears cached audio and HTTP data, signs out and closes. Init reads the current reception flag
 * into isOn and wires the handlers. switchBtnClick flips isOn and its sprite before the server
 * answers, then flips them back on any failure. OnDisable sends "ReloadMine" so the profile panel
 * refetches and redraws.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.Caching;

public class SettingPanel_Process : BasePanel
{
    private UnityEngine.UI.Button goBackBtn;
    private UnityEngine.UI.Text phoneText;
    private GameObject editPanel;
    private UnityEngine.UI.Button switchBtn;
    private UnityEngine.UI.Text dataSizeText;
    private UnityEngine.UI.Button cleanBtn;
    private UnityEngine.UI.Button signOutBtn;

    private APIRequest req;
    /// <summary>
    /// Local state of the reception switch, seeded from isReceive in Init. The request in
    /// switchBtnClick sends only the uid, not this value.
    /// </summary>
    private bool isOn = true;

    // Use this for initialization
    void Awake()
    {
        Init();
    }

    private void OnDisable()
    {
        // Sent on every disable. After signOutBtnClick has cleared IsLoggedIn, the profile panel's
        // inActive then draws the logged-out view and skips the fetch.
        Singleton<EventManager>.Instance.Send("ReloadMine");
    }


    void Init()
    {
        goBackBtn = this.transform.Find("TitleBar/GoBackButton").GetComponent<UnityEngine.UI.Button>();
        phoneText = this.transform.Find("Panel0/RightText").GetComponent<UnityEngine.UI.Text>();
        editPanel = this.transform.Find("Panel1").gameObject;
        if (Singleton<UserHelper>.Instance.myUserData.isReceive == 1)
            isOn = true;
        else
            isOn = false;
        switchBtn = this.transform.Find("Panel2/SwitchButton").GetComponent<UnityEngine.UI.Button>();
        switchBtn.GetComponent<Image>().sprite = isOn ? Resources.Load<Sprite>("Textures/Setting/setting_switchOn") : Resources.Load<Sprite>("Textures/Setting/setting_switchOff");


        dataSizeText = this.transform.Find("Panel3/DtaSizeText").GetComponent<UnityEngine.UI.Text>();
        // The size label stays empty until cleanBtnClick fills it in.
        dataSizeText.text = string.Empty;
        cleanBtn = this.transform.Find("Panel3/CleanButton").GetComponent<UnityEngine.UI.Button>();

        signOutBtn = this.transform.Find("Button").GetComponent<UnityEngine.UI.Button>();

        phoneText.text = Singleton<UserHelper>.Instance.myUserData.telphone;

        this.SetAction();
    }

    void SetAction()
    {
        ClickListener.Get(editPanel).onClick = editPanelClick;
        ClickListener.Get(switchBtn.gameObject, 1.5f).onClick = switchBtnClick;
        cleanBtn.onClick.AddListener(cleanBtnClick);
        signOutBtn.onClick.AddListener(signOutBtnClick);
        goBackBtn.onClick.AddListener(goBackBtnClick);
    }

    void editPanelClick(GameObject go)
    {
        Debug.Log("editPanelClick");

        PanelManager.Instance.ShowPanleWithAnim(UIName.EditPanel);
    }

    void switchBtnClick(GameObject go)
    {
        Debug.Log("switchBtnClick");
        // The switch shows the new state before the request returns.
        isOn = !isOn;
        switchBtn.GetComponent<Image>().sprite = isOn ? Resources.Load<Sprite>("Textures/Setting/setting_switchOn") : Resources.Load<Sprite>("Textures/Setting/setting_switchOff");

        Dictionary<string, string> params_send = new Dictionary<string, string>();
        params_send.Add("uid", Singleton<UserHelper>.Instance.UID);
        this.req = APIRequest.Create(string.Empty).Send(HTTPMethods.Post, "message/is_receive", params_send, (request, success, text) =>
        {
            if (success)
            {
                JSONNode resultJson = JSONNode.Parse(text);
                int error = resultJson["error"];

                // A non-zero error and a failed request both show the failure toast and undo the
                // flip, restoring isOn and the sprite.
                if (error == 0)
                {
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "设置成功");
                }
                else
                {
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "设置失败, 请检查网络状态");
                    isOn = !isOn;
                    switchBtn.GetComponent<Image>().sprite = isOn ? Resources.Load<Sprite>("Textures/Setting/setting_switchOn") : Resources.Load<Sprite>("Textures/Setting/setting_switchOff");
                }
            }
            else
            {
                PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "设置失败, 请检查网络状态");
                isOn = !isOn;
                switchBtn.GetComponent<Image>().sprite = isOn ? Resources.Load<Sprite>("Textures/Setting/setting_switchOn") : Resources.Load<Sprite>("Textures/Setting/setting_switchOff");
            }
        });
    }

    void cleanBtnClick()
    {
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "清理中");

        // Starts the BestHTTP cache clear, then deletes the audio and ralvebex folders with their
        // contents and recreates them empty, so both paths exist afterwards.
        HTTPCacheService.BeginClear();
        var audioPath = Application.persistentDataPath + "/audio";
        Debug.Log("audioPath: " + audioPath);

        var ralvebexPath = Application.persistentDataPath + "/ralvebex";
        Debug.Log("ralvebexPath: " + ralvebexPath);
        if (Directory.Exists(audioPath))
        {
            Debug.Log("Delete audioPath");
            Directory.Delete(audioPath, true);
        }

        if (Directory.Exists(ralvebexPath))
        {
            Directory.Delete(ralvebexPath, true);
            Debug.Log("Delete ralvebexPath");
        }

        if (!Directory.Exists(audioPath))
        {
            Directory.CreateDirectory(audioPath);
            Debug.Log("CreateDirectory audioPath");
        }

        if (!Directory.Exists(ralvebexPath))
        {
            Directory.CreateDirectory(ralvebexPath);
            Debug.Log("CreateDirectory ralvebexPath");
        }


        // Reports the remaining size of the persistent-data and temporary-cache folders in
        // megabytes. For example, 3,145,728 bytes gives 3145728 / 1024 / 1024 = 3.00, shown as
        // "3.00M".
        dataSizeText.text = ((SettingPanel_Process.FileSize(Application.persistentDataPath) + SettingPanel_Process.FileSize(Application.temporaryCachePath)) / 1024d / 1024d).ToString("0.00") + "M";
    }

    void signOutBtnClick()
    {
        // Logs the user out and closes the panel, which leads to the ReloadMine notice in
        // OnDisable if closing disables this object.
        Singleton<UserHelper>.Instance.IsLoggedIn = false;
        Singleton<UserHelper>.Instance.LogOut();

        Singleton<UserHelper>.Instance.IsLoggedIn = false;
        PanelManager.Instance.ClosePanelWidthAnim(UIName.SettingPanel);
    }

    void goBackBtnClick()
    {
        PanelManager.Instance.ClosePanelWidthAnim(UIName.SettingPanel);
    }

    /// <summary>
    /// Sums file sizes recursively: a path that is not an existing file is read as a directory, and
    /// its entries are summed. A folder holding files of 1000 and 24 bytes plus a subfolder with
    /// one 1024-byte file returns 2048. A path that is neither a file nor a directory makes
    /// GetFileSystemEntries throw.
    /// </summary>
    public static long FileSize(string filePath)
    {
        long size = 0;
        if (!File.Exists(filePath))
        {
            string[] fileSystemEntries = Directory.GetFileSystemEntries(filePath);
            foreach (string p in fileSystemEntries)
            {
                size += FileSize(p);
            }
        }
        else
        {
            FileInfo f = new FileInfo(filePath);
            return f.Length;
        }
        return size;
    }
}
