/*
 * VIP status page. Init reads the cached user data and sets the card image, the expiry text and
 * the bottom button label from the VIP level, and records whether the member is gold. The bottom
 * button closes the page for gold members and opens PayPanel for everyone else. The back button
 * runs the optional Goback handler and then closes the page.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using SimpleJSON;
using System;

public class PrivilegePanel_Process : MonoBehaviour
{
    public delegate void EventHandler();
    public EventHandler Goback;

    private Button gobackBtn;
    private Image image;
    private Text date;
    private Text vipDes;
    private Button bottomBtn;//升级、续费、购买
    private bool isGold;//是否为黄金vip
    private APIRequest req;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        gobackBtn = this.transform.Find("TitleBar/BackButton").GetComponent<Button>();
        image = this.transform.Find("Image").GetComponent<Image>();
        date = this.transform.Find("Image/Text").GetComponent<Text>();
        vipDes = this.transform.Find("Image/Title").GetComponent<Text>();
        bottomBtn = this.transform.Find("Button").GetComponent<Button>();
        vipDes.text = Singleton<UserHelper>.Instance.myUserData.vip_lead;
        // Only isVIP == 1 changes the card. A non-VIP user, or a level outside 1 to 3, keeps the
        // prefab's image, text and label, and isGold stays false, so the bottom button opens
        // PayPanel.
        if (Singleton<UserHelper>.Instance.myUserData.isVIP == 1)
        {
            switch (Singleton<UserHelper>.Instance.myUserData.vipLevel)
            {
                case 1:
                    image.sprite = Resources.Load<Sprite>("Textures/Pay/vip_silver");
                    date.text = "到期时间\n" + UtilTools.GetTime(UserHelper.Instance.myUserData.endTime, 3);
                    bottomBtn.GetComponentInChildren<Text>().text = "升级会员";
                    isGold = false;
                    break;
                // Level 2 shows the same silver card and expiry as level 1 and differs only in the
                // button label.
                case 2:
                    image.sprite = Resources.Load<Sprite>("Textures/Pay/vip_silver");
                    date.text = "到期时间\n" + UtilTools.GetTime(UserHelper.Instance.myUserData.endTime, 3);
                    bottomBtn.GetComponentInChildren<Text>().text = "购买会员";
                    isGold = false;
                    break;
                case 3:
                    image.sprite = Resources.Load<Sprite>("Textures/Pay/vip_gold");
                    // Level 3 has no expiry, and its button only closes the page, because isGold
                    // is true.
                    date.text = "永久有效";
                    bottomBtn.GetComponentInChildren<Text>().text = "返回";
                    isGold = true;
                    break;
            }
        }
        bottomBtn.onClick.AddListener(BottomClick);
        gobackBtn.onClick.AddListener(gobackBtnClick);
    }

    void SendRequest()
    {

    }

    private void BottomClick()
    {
        if (isGold)
        {
            PanelManager.Instance.ClosePanelWidthAnim(UIName.PrivilegePanel);
        }
        else
        {
            PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel);
        }
    }
    void gobackBtnClick()
    {
        Debug.Log("submitBtnClick");
        // Goback is optional; when set, it runs before the close starts.
        if (Goback != null)
        {
            Goback();
        }
        PanelManager.Instance.ClosePanelWidthAnim(UIName.PrivilegePanel);
    }
}
