/*
 * Holds the logged-in user's data as a Singleton and mirrors part of it in PlayerPrefs. The
 * constructor restores a session from saved keys, SetLoginData replaces the data and by default
 * saves it, reSaveUserData rewrites only avatar and nickname, and LogOut clears the logged-in
 * flag. UID, TOKEN and TELPHONE return fallbacks when not logged in. isLogin also reports true
 * while ApplicationData says the app is in review.
 */
using BestHTTP;
using SimpleJSON;
using System;
using UnityEngine;

public class UserHelper : Singleton<UserHelper>
{
    /// <summary>
    /// Shared with PayHelper, which reads telphone and writes profile and VIP fields after a
    /// payment.
    /// </summary>
    public UserData myUserData;
    public bool IsLoggedIn;

    private const string KEY_IS_LOGGEDIN = "KEY_IS_LOGGEDIN";
    private const string KEY_UID = "KEY_UID";
    private const string KEY_TOKEN = "KEY_TOKEN";
    private const string KEY_TELPHONE = "KEY_TELPHONE";
    private const string KEY_NICKNAME = "KEY_NICKNAME";
    private const string KEY_AVATAR = "KEY_AVATAR";
    private const string KEY_LAST_VERSION = "KEY_LAST_VERSION";
    private const string KEY_IS_VIP = "KEY_IS_VIP";
    private const string KEY_VIP_LEVEL = "Key_VIP_LEVEL";
    private const string KEY_VIP_END_TIME = "KEY_VIP_END_TIME";
    private const string KEY_IS_IN_REVIEW = "KEY_IS_IN_REVIEW";
    private const string KEY_VIP_LEAD = "KEY_VIP_LEAD";
    private const string KEY_IS_NOTICE = "KEY_IS_NOTICE";
    private const string KEY_IS_RECEIVE = "KEY_IS_RECEIVE";
    private const string KEY_IS_SUPPORT_WX_PAY = "KEY_IS_SUPPORT_WX_PAY";

    public UserHelper()
    {
        IsLoggedIn = false;
        myUserData = new UserData();

        // A session is restored only when the flag key exists and both uid and token are
        // non-empty; otherwise IsLoggedIn stays false with an empty UserData.
        if (PlayerPrefs.HasKey(KEY_IS_LOGGEDIN))
        {
            string uid = PlayerPrefs.GetString(KEY_UID);
            string token = PlayerPrefs.GetString(KEY_TOKEN);
            string telphone = PlayerPrefs.GetString(KEY_TELPHONE);
            string avatarUrl = PlayerPrefs.GetString(KEY_AVATAR);
            string nickname = PlayerPrefs.GetString(KEY_NICKNAME);

            int isVIP = PlayerPrefs.GetInt(KEY_IS_VIP);
            int vipLevel = PlayerPrefs.GetInt(KEY_VIP_LEVEL);
            String lastVersion = PlayerPrefs.GetString(KEY_LAST_VERSION);
            string endTime = PlayerPrefs.GetString(KEY_VIP_END_TIME);

            int isInReview = PlayerPrefs.GetInt(KEY_IS_IN_REVIEW);
            string vipLead = PlayerPrefs.GetString(KEY_VIP_LEAD);

            int isNotice = PlayerPrefs.GetInt(KEY_IS_NOTICE);

            int isReceive = PlayerPrefs.GetInt(KEY_IS_RECEIVE);
            int isSupportWxPay = PlayerPrefs.GetInt(KEY_IS_SUPPORT_WX_PAY);
            if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(token))
            {
                IsLoggedIn = true;
                // int.Parse throws if the saved uid text is not an integer.
                myUserData.uid = int.Parse(uid);
                myUserData.token = token;
                myUserData.telphone = telphone;
                myUserData.avatar_url = avatarUrl;
                myUserData.nickname = nickname;
                myUserData.endTime= endTime;
                myUserData.isVIP = isVIP;
                myUserData.vipLevel = vipLevel;
                myUserData.isReview = isInReview;
                myUserData.vip_lead = vipLead;
                myUserData.isReceive = isReceive;
                Umeng.GA.ProfileSignIn(uid);
            }
        }
    }

    /// <summary>
    /// Differs from IsLoggedIn only during review, when it reports true without a session.
    /// </summary>
    public bool isLogin
    {
        get
        {
            if (Singleton<ApplicationData>.Instance.appleInReview)
            {
                return true;
            }
            return IsLoggedIn;
        }
    }


    public string UID
    {
        get
        {

            // Falls back to "0" when not logged in.
            return IsLoggedIn ? myUserData.uid.ToString() : "0";
             
        }
    }

    public string TOKEN
    {
        get
        {
            return IsLoggedIn ? myUserData.token : "<GUEST_TOKEN>";
        }
    }

    public string TELPHONE
    {
        get
        {
            return IsLoggedIn ? myUserData.telphone : string.Empty;
        }
    }

    public bool isAppleAccount
    {
        get
        {
            if (myUserData.uid == 69231806)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Login state changes in memory even with saveLocal false, so such a login lasts only until
    /// the next start.
    /// </summary>
    public void SetLoginData(UserData userData, bool saveLocal = true)
    {
        this.IsLoggedIn = true;
        this.myUserData = userData;

        if (saveLocal)
        {
            // This is the flag the constructor checks; without it the other saved keys are
            // ignored.
            PlayerPrefs.SetInt(KEY_IS_LOGGEDIN, 1);
            PlayerPrefs.SetString(KEY_UID, userData.uid.ToString());
            PlayerPrefs.SetString(KEY_TOKEN, userData.token);

            PlayerPrefs.SetString(KEY_TELPHONE, userData.telphone);
            PlayerPrefs.SetString(KEY_AVATAR, userData.avatar_url);
            PlayerPrefs.SetString(KEY_NICKNAME, userData.nickname);
            PlayerPrefs.SetString(KEY_VIP_END_TIME, userData.endTime);
            PlayerPrefs.SetInt(KEY_IS_VIP, userData.isVIP);
            PlayerPrefs.SetInt(KEY_VIP_LEVEL, userData.vipLevel);

            PlayerPrefs.SetInt(KEY_IS_IN_REVIEW, userData.isReview);
            PlayerPrefs.SetString(KEY_VIP_LEAD, userData.vip_lead);
            PlayerPrefs.SetInt(KEY_IS_RECEIVE, userData.isReceive);
            PlayerPrefs.Save();
        }


        Umeng.GA.ProfileSignIn(userData.uid.ToString());
    }

    /// <summary>
    /// Writes only avatar and nickname from the current in-memory data.
    /// </summary>
    public void reSaveUserData()
    {
        PlayerPrefs.SetString(KEY_AVATAR, myUserData.avatar_url);
        PlayerPrefs.SetString(KEY_NICKNAME, myUserData.nickname);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only the flag key is deleted. The uid, token and profile keys stay in PlayerPrefs and
    /// myUserData keeps its values, but the constructor will not restore them because it checks the
    /// flag first.
    /// </summary>
    public void LogOut()
    {
        IsLoggedIn = false;
        PlayerPrefs.DeleteKey(KEY_IS_LOGGEDIN);
        PlayerPrefs.Save();

        NativeBridgeHelper.Instance.init();
        Umeng.GA.ProfileSignOff();
    }

    /// <summary>
    /// Reads straight from PlayerPrefs, so it still returns the phone saved by SetLoginData after
    /// LogOut.
    /// </summary>
    public string getSavedPhone()
    {
        return PlayerPrefs.GetString(KEY_TELPHONE);
    }
}
