/*
 * Shows a share card after a round. The player's nickname and avatar are filled once when the
 * panel wakes. The round title, score, rank, personal best, global best, QR image and replay
 * callback come from the inherited parameter array each time the panel starts or is enabled. The
 * replay button runs the stored callback once. The share button hides both buttons, grabs the
 * screen at end of frame, saves it as a PNG under the persistent data path and passes the file to
 * the native share bridge.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;
using LitJson;
using SimpleJSON;
using BestHTTP;

public class GameSharePanel : BasePanel {
    private Text roadblockTitle;
    private Image icon;
    private Text name;
    private Text rankScore;
    private Text rankRank;
    private Text mineTop;
    private Text allTop;
    private Image qrImage;

    private Button againBtn;
    private Button shareBtn;

    /// <summary>
    /// Static, so every instance shares one callback. SetData overwrites it and againBtnClick
    /// clears it after one call, so a second click before the next SetData does nothing.
    /// </summary>
    public static Action onAgainBtnClickCall;

    APIRequest req;
    void Awake() {
        PanelProcess_Init();
    }

    void Start() {
        SetData();
    }
    void OnEnable() {
        SetData();
    }

    /// <summary>
    /// Expects parameter to hold, in order: title string, score int, rank int, own best int, global
    /// best int, QR URL string, replay Action. The unboxing casts throw if a slot holds another
    /// type. Nothing happens when parameter is null.
    /// </summary>
    void SetData() {
        if (parameter != null) {
            roadblockTitle.text = (string)parameter[0];
            rankScore.text = (int)parameter[1] + string.Empty;
            rankRank.text = (int)parameter[2] + string.Empty;
            mineTop.text = "我的最高分: " + (int)parameter[3];
            allTop.text = "全网最高分: " + (int)parameter[4];
            string url = (string)parameter[5];
            // Double quotes are stripped, so a value like "\"abc\"" becomes the bare abc before it
            // is loaded.
            url = url.Replace("\"", string.Empty);
            onAgainBtnClickCall = (Action)parameter[6];
            ImageLoader.Instance.LoadImage(url, qrImage, false);
        }
    }

    void PanelProcess_Init() {
        roadblockTitle = transform.Find("Panel/RoadblockTitle").GetComponent<Text>();
        icon = transform.Find("Panel/Icon/Image").GetComponent<Image>();
        name = transform.Find("Panel/Name").GetComponent<Text>();
        rankScore = transform.Find("Panel/Rank/Score/Text").GetComponent<Text>();
        rankRank = transform.Find("Panel/Rank/Rank/Text").GetComponent<Text>();
        mineTop = transform.Find("Panel/MineTop").GetComponent<Text>();
        allTop = transform.Find("Panel/AllTop").GetComponent<Text>();
        qrImage = transform.Find("Panel/QR/Image/Image").GetComponent<Image>();

        againBtn = transform.Find("Panel/Bottom/Again").GetComponent<Button>();
        shareBtn = transform.Find("Panel/Bottom/Share").GetComponent<Button>();

        againBtn.onClick.AddListener(againBtnClick);
        shareBtn.onClick.AddListener(shareBtnClick);

        // Nickname and avatar are read only here in Awake, so later enables keep whatever user
        // data existed on first wake.
        name.text = UserHelper.Instance.myUserData.nickname;
        ImageLoader.Instance.LoadImage(UserHelper.Instance.myUserData.avatar_url, icon, false);
        icon.gameObject.SetActive(true);
    }

    void againBtnClick() {
        if (onAgainBtnClickCall != null) {
            onAgainBtnClickCall();
            onAgainBtnClickCall = null;
        }

    }
    void shareBtnClick() {
        StartCoroutine(shareCurou());
    }

    IEnumerator shareCurou() {
        var savePath = Application.persistentDataPath + "/share.png";
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        //隐藏不管UI
        againBtn.gameObject.SetActive(false);
        shareBtn.gameObject.SetActive(false);
        // ReadPixels reads the current render target, so it waits until the frame, with the
        // buttons now hidden, has finished rendering.
        yield return new WaitForEndOfFrame();
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        //显示
        againBtn.gameObject.SetActive(true);
        shareBtn.gameObject.SetActive(true);
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);
        // Each share overwrites the same share.png.
        File.WriteAllBytes(savePath, bytes);
        NativeBridgeHelper.share(savePath, string.Empty, string.Empty);
    }
}
