/*
 * Edits the user's nickname and avatar. Init finds the child controls by path, fills them from the
 * current user data, and registers OnImagePicked with the native bridge, which stores the picked
 * path and marks the icon as changed. Saving sends up to two separate POST requests, one per
 * changed field, and each completion shows a toast and may close the panel. Leaving with unsaved
 * changes asks for confirmation, and disabling the panel sends ReloadMine.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Text.RegularExpressions;
using BestHTTP;

public class EditPanel_Process : BasePanel
{
    private Image icon;
    private InputField textField;
    private Button editBtn;
    private Button goBack;
    private Button saveBtn;

    /// <summary>
    /// Only a non-empty picked path sets this, and nothing here resets it.
    /// </summary>
    private bool isIconChanged;

    private APIRequest renameReq;
    private APIRequest reiconReq;
    private string avatarPath;

    /// <summary>
    /// Accepts one or more characters from the 一-龥 range, ASCII letters, digits or underscore;
    /// "abc_1" passes, while "a b" and an empty string fail.
    /// </summary>
    private Regex nickNameRegex = new Regex("^[一-龥A-Za-z0-9_]+$");

    void Awake()
    {
        Init();
    }

    void OnDisable()
    {
        Singleton<EventManager>.Instance.Send("ReloadMine");
    }

    void Init()
    {
        icon = transform.Find("IconPanel/Icon/Image").GetComponent<Image>();
        textField = transform.Find("NamePanel/InputField").GetComponent<InputField>();
        textField.text = Singleton<UserHelper>.Instance.myUserData.nickname;

        // The picked image arrives later through this callback, not as a return value of
        // OpenPhotoLibrary.
        NativeBridgeHelper.Instance.onImagePickedCallback = OnImagePicked;

        editBtn = transform.Find("NamePanel/Button").GetComponent<Button>();
        textField.onValueChange.AddListener(InputFieldValueChange);

        goBack = transform.Find("TitleBar/GoBackButton").GetComponent<Button>();
        saveBtn = transform.Find("TitleBar/RightButton").GetComponent<Button>();

        if (Singleton<UserHelper>.Instance.myUserData.avatar_url != null)
        {
            icon.gameObject.SetActive(true);
            Singleton<ImageLoader>.Instance.LoadImage(Singleton<UserHelper>.Instance.myUserData.avatar_url, icon);
        }
        else
        {
            icon.gameObject.SetActive(false);
        }

        setAction();
    }
    void setAction()
    {
        editBtn.onClick.AddListener(EditBtnClick);
        ClickListener.Get(icon.gameObject).onClick = IconClick;
        goBack.onClick.AddListener(GoBackClick);
        saveBtn.onClick.AddListener(SaveBtnClick);
    }

    /// <summary>
    /// An empty path leaves the previous avatar and the changed flag as they were.
    /// </summary>
    void OnImagePicked(string avatarPath)
    {
        if (avatarPath.Length > 0)
        {
            this.avatarPath = avatarPath;
            icon.gameObject.SetActive(true);
            Singleton<ImageLoader>.Instance.LoadImage(avatarPath, icon);
            isIconChanged = true;
        }

    }
    void IconClick(GameObject go)
    {
        NativeBridgeHelper.OpenPhotoLibrary(Singleton<UserHelper>.Instance.UID);
    }

    void EditBtnClick()
    {
        textField.ActivateInputField();
    }

    void GoBackClick()
    {
        Debug.Log("返回");
        // The panel is dirty when the field differs from the stored nickname or a new image was
        // picked.
        if (Singleton<UserHelper>.Instance.myUserData.nickname != textField.text || isIconChanged)
        {
            // Five arguments give a two-button dialog, with the third string on the
            // Cancel-position button, which reports index 0.
            PanelManager.Instance.ShowPanle(UIName.DialogPanel, null, "退出", "如果您现在退出, 修改将不会保存", "退出", "取消", new DialogPanel.OnDialogCallback(dialog));
        }
        else
        {
            PanelManager.Instance.ClosePanelWidthAnim(UIName.EditPanel);
        }
    }
    /// <summary>
    /// Index 0 closes the edit panel; index 1 only dismisses the dialog.
    /// </summary>
    void dialog(int index)
    {
        if (index == 0)
        {
            PanelManager.Instance.ClosePanelWidthAnim(UIName.EditPanel);
        }
    }

    void SaveBtnClick()
    {

        // A nickname that changed but fails the pattern is not sent, and the user is told nothing
        // about it.
        if (Singleton<UserHelper>.Instance.myUserData.nickname != textField.text && nickNameRegex.IsMatch(textField.text))
        {
            System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
            // The key is "god", used as it stands, and its value is the UID.
            parameters.Add("god", Singleton<UserHelper>.Instance.UID);
            parameters.Add("username", textField.text);
            renameReq = APIRequest.Create(string.Empty)
                      .Send(HTTPMethods.Post, "user/username", parameters, (apiRequest, isSuccess, responseText) =>
                          {
                              ReNameRequstComplete(isSuccess, responseText);
                          });
        }

        // The picked file path is passed as the request's last argument, alongside the uid field.
        if (isIconChanged && avatarPath.Length > 0)
        {
            System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("uid", Singleton<UserHelper>.Instance.UID);
            reiconReq = APIRequest.Create(string.Empty)
                      .Send(HTTPMethods.Post, "user/avatar", parameters, (apiRequest, isSuccess, responseText) =>
                          {
                              ReIconRequstComplete(isSuccess, responseText);
                          }, avatarPath);

        }

        // Shows the "no changes" toast only when neither request was sent; an invalid new nickname
        // with no new avatar also lands here.
        if (Singleton<UserHelper>.Instance.myUserData.nickname == textField.text || !nickNameRegex.IsMatch(textField.text))
        {
            if (!(isIconChanged && avatarPath.Length > 0))
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.ToastPanel, null, 0, "您未做任何更改");
            }
        }
    }

    /// <summary>
    /// A failure shows the server's msg, or a network error when the request failed. On success the
    /// panel closes only if no avatar upload is pending, leaving the close to ReIconRequstComplete.
    /// </summary>
    void ReNameRequstComplete(bool isSuccess, string responseText)
    {
        JSONNode N = isSuccess ? JSONNode.Parse(responseText) : null;
        if (N == null || (int)N["error"] != 0)
        {
            PanelManager.Instance.ShowPanleWithAnim(UIName.ToastPanel, null, 0, N == null ? "网络错误" : (string)N["msg"]);
            return;
        }
        PanelManager.Instance.ShowPanleWithAnim(UIName.ToastPanel, null, 0, "昵称修改成功");
        if (!isIconChanged)
        {
            PanelManager.Instance.ClosePanelWidthAnim(UIName.EditPanel);
        }
    }

    /// <summary>
    /// Same error handling as the rename; a success always closes the panel.
    /// </summary>
    void ReIconRequstComplete(bool isSuccess, string responseText)
    {
        JSONNode N = isSuccess ? JSONNode.Parse(responseText) : null;
        if (N == null || (int)N["error"] != 0)
        {
            PanelManager.Instance.ShowPanleWithAnim(UIName.ToastPanel, null, 0, N == null ? "网络错误" : (string)N["msg"]);
            return;
        }
        PanelManager.Instance.ShowPanleWithAnim(UIName.ToastPanel, null, 0, "头像修改成功");
        PanelManager.Instance.ClosePanelWidthAnim(UIName.EditPanel);
    }

    void InputFieldValueChange(string value)
    {
        Debug.Log("111111 " + value);
    }
}
