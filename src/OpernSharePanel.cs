/*
 * Result screen for a played score. showResult activates the panel and derives hit ratios from the
 * GameScore. It animates a ring fill and four bars and writes the counts. Unless the app-review
 * flag is set, it posts the score to the ranking endpoint, and a successful reply fills in the
 * rank and stores the QR address in qrCodeUrl. Sharing hides the buttons, narrows the result node,
 * shows the QR, captures the main camera, restores the layout and hands the PNG to the native
 * share bridge. The again and close buttons both deactivate the panel and then invoke their public
 * delegates, which may be left null.
 */
using UnityEngine;
using UnityEngine.UI;
using GameScoreSpace;
using DG.Tweening;
using System;
using LitJson;
using BestHTTP;
using SimpleJSON;
using System.Collections.Generic;

public class OpernSharePanel : MonoBehaviour {
    public delegate void ResultPanelEvent();
    /// <summary>
    /// 头像
    /// </summary>
    private Image avatarImage;
    private Text title;
    private Text sorce;
    private Button againBtn;
    private Button shareBtn;
    private Button closeBtn;
    //分数界面
    private Image scoreImage;
    private Text percentText;
    private Text rankText;
    private Text scoreText;
    //得分界面
    private GameObject resultNodeObj;
    private Text resultNumText1;
    private Text resultNumText2;
    private Text resultNumText3;
    private Text resultNumText4;
    private GameObject resultLineObj1;
    private GameObject resultLineObj2;
    private GameObject resultLineObj3;
    private GameObject resultLineObj4;

    public ResultPanelEvent onPlayAgainClick;
    public ResultPanelEvent onResultCloseClick;
    private Image qr_Image;
    void Awake() {
        Init();
    }
    /// <summary>
    /// 二维码地址
    /// </summary>
    string qrCodeUrl;
    void Init() {
        avatarImage = transform.Find("Icon/Image").GetComponent<Image>();
        title = transform.Find("Text").GetComponent<Text>();
        againBtn = transform.Find("Again").GetComponent<Button>();
        shareBtn = transform.Find("Share").GetComponent<Button>();
        closeBtn = transform.Find("closeButton").GetComponent<Button>();

        scoreImage = gameObject.getChildByName("ScoreNode/crileNode").GetComponent<Image>();
        percentText = gameObject.getChildByName("ScoreNode/ScoreText").GetComponent<Text>();
        rankText = gameObject.getChildByName("ScoreNode/RankText").GetComponent<Text>();
        scoreText = gameObject.getChildByName("scoreText/Text").GetComponent<Text>();
        //显示排名
        if (ApplicationData.Instance.appleInReview) {
            rankText.gameObject.SetActive(false);
        }

        resultNodeObj = gameObject.getChildByName("resultNode");
        resultNumText1 = gameObject.getChildByName("resultNode/content_1/scoreText").GetComponent<Text>();
        resultNumText2 = gameObject.getChildByName("resultNode/content_2/scoreText").GetComponent<Text>();
        resultNumText3 = gameObject.getChildByName("resultNode/content_3/scoreText").GetComponent<Text>();
        resultNumText4 = gameObject.getChildByName("resultNode/content_4/scoreText").GetComponent<Text>();

        resultLineObj1 = gameObject.getChildByName("resultNode/content_1/Image");
        resultLineObj2 = gameObject.getChildByName("resultNode/content_2/Image");
        resultLineObj3 = gameObject.getChildByName("resultNode/content_3/Image");
        resultLineObj4 = gameObject.getChildByName("resultNode/content_4/Image");

        qr_Image = gameObject.getChildByName("qrImage").GetComponent<Image>();

        againBtn.onClick.AddListener(againBtnClick);
        shareBtn.onClick.AddListener(shareBtnClick);
        closeBtn.onClick.AddListener(onCloseClick);

    }

    /// <summary>
    /// 显示结算界面
    /// </summary>
    /// <param name="scoreName"></param>
    /// <param name="gameScore"></param>
    public void showResult(string scoreId, string scoreName, GameScore gameScore) {
        gameObject.SetActive(true);
        // Worked example: involveCount 50 with Exactly 20, Good 10 and Nice 5 gives other 15 and
        // ratios 0.4, 0.2 and 0.1, so sumPercent is 0.7 and wrongPercent is 0.3. All values are
        // floats, so the divisions are not truncated.
        float sumPercent, goodPercent, nicePercent, exactlyPercent, exactlyCount, goodCount, niceCount, otherCount;
        float total = gameScore.involveCount;
        exactlyCount = gameScore.statusExclusiveCountArr[(int)ScoreStatus.Exactly];
        goodCount = gameScore.statusExclusiveCountArr[(int)ScoreStatus.Good];
        niceCount = gameScore.statusExclusiveCountArr[(int)ScoreStatus.Nice];
        otherCount = total - exactlyCount - goodCount - niceCount;
        nicePercent = niceCount / total;
        goodPercent = goodCount / total;
        exactlyPercent = exactlyCount / total;
        sumPercent = nicePercent + goodPercent + exactlyPercent;
        float wrongPercent = 1 - sumPercent;

        // From() makes the panel grow from scale 0.5 back to its current scale with a bounce over
        // 0.5 s, which is why the later tweens start at 0.5 s or after.
        Tween t1 = transform.DOScale(0.5f, 0.5f).From().SetEase(Ease.OutBounce).SetAutoKill();
        percentText.text = "...";
        scoreImage.fillAmount = 0;
        // The ring refills from 0 after the pop-in. Each update writes the floored fill as a
        // percent, so the text reads "..." until then and ends at "70%" when sumPercent is 0.7.
        Tween t2 = scoreImage.DOFillAmount(sumPercent, 0.5f).SetDelay(0.5f);
        t2.onUpdate = () => {
            percentText.text = Math.Floor(scoreImage.fillAmount * 100) + "%";
        };
        rankText.text = "排名:" + "...";
        title.text = string.Format("我在{0}弹奏了《{1}》", ApplicationData.Instance.appName, scoreName);
        scoreText.text = Math.Floor(gameScore.curTotalScore).ToString();

        // The bars are zeroed first so each replay animates from empty. Each one then grows to its
        // ratio of 300 units at width 32, staggered by 0.2 s in the order exactly, nice, good,
        // remainder; a 0.4 ratio ends at 120. The count texts below use the same order.
        resultLineObj1.setContentSizeY(0);
        resultLineObj2.setContentSizeY(0);
        resultLineObj3.setContentSizeY(0);
        resultLineObj4.setContentSizeY(0);
        float resultLineHeight = 300;
        ((RectTransform)resultLineObj1.transform).DOSizeDelta(new Vector2(32, exactlyPercent * resultLineHeight), 0.4f).SetDelay(0.5f);
        ((RectTransform)resultLineObj2.transform).DOSizeDelta(new Vector2(32, nicePercent * resultLineHeight), 0.4f).SetDelay(0.7f);
        ((RectTransform)resultLineObj3.transform).DOSizeDelta(new Vector2(32, goodPercent * resultLineHeight), 0.4f).SetDelay(0.9f);
        ((RectTransform)resultLineObj4.transform).DOSizeDelta(new Vector2(32, wrongPercent * resultLineHeight), 0.4f).SetDelay(1.1f);

        resultNumText1.text = exactlyCount.ToString();
        resultNumText2.text = niceCount.ToString();
        resultNumText3.text = goodCount.ToString();
        resultNumText4.text = otherCount.ToString();

        if (ApplicationData.Instance.appleInReview) {
            avatarImage.gameObject.getParent().SetActive(false);
        } else {
            ImageLoader.Instance.LoadImage(UserHelper.Instance.myUserData.avatar_url, avatarImage, false);
        }

        Dictionary<string, string> pars = new Dictionary<string, string>();
        pars["score_id"] = scoreId;
        // The score is sent floored, the same value shown in scoreText.
        pars["score"] = Math.Floor(gameScore.curTotalScore).ToString();
        if (!ApplicationData.Instance.appleInReview) {
            // The reply is used only when the request succeeds and the JSON error field is 0. The
            // rank and qr_code are then read from data. FetchImage is called on the QR address
            // here, but the image is only assigned to qr_Image in shareBtnClick.
            APIRequest.Create().Send(HTTPMethods.Post, "ranking/scores/", pars, (request, success, text) => {
                if (success) {
                    var node = JSON.Parse(text);
                    int errorCode = node["error"].AsInt;
                    if (errorCode == 0) {
                        int rank = node["data"]["ranking"].AsInt;
                        rankText.text = "排名:" + rank;
                        qrCodeUrl = node["data"]["qr_code"];
                        ImageLoader.Instance.FetchImage(qrCodeUrl);
                    }
                }
            });

        }

    }

    void againBtnClick() {
        gameObject.SetActive(false);
        if (onPlayAgainClick != null) {
            onPlayAgainClick();
        }
    }

    /// <summary>
    /// 分享激发
    /// </summary>
    void shareBtnClick() {
        //设置分享图片
        againBtn.gameObject.SetActive(false);
        shareBtn.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(false);
        if (!ApplicationData.Instance.appleInReview) {
            // Under review the QR is left out, and the result node keeps its width.
            resultNodeObj.setContentSizeX(498);
            qr_Image.gameObject.SetActive(true);
            //获取图片
            ImageLoader.Instance.LoadImage(qrCodeUrl, qr_Image);
        }
        
        string savePath = Application.persistentDataPath + "/share.png";
        Texture2D mainCapture = UtilTools.CaptureCamera(Camera.main, new Rect(0, 0, Screen.width, Screen.height));
        byte[] tmpBytes = mainCapture.EncodeToPNG();
        Destroy(mainCapture);
        // Each share overwrites the same share.png.
        System.IO.File.WriteAllBytes(savePath, tmpBytes);
        if (!ApplicationData.Instance.appleInReview) {
            // Sets the node back to width 655 and hides the QR once the image is written.
            resultNodeObj.setContentSizeX(655);
            qr_Image.gameObject.SetActive(false);
        }
       
        againBtn.gameObject.SetActive(true);
        shareBtn.gameObject.SetActive(true);
        closeBtn.gameObject.SetActive(true);
        NativeBridgeHelper.share(savePath, string.Empty, string.Empty);
    }

    void onCloseClick() {
        gameObject.SetActive(false);
        if (onResultCloseClick != null) {
            onResultCloseClick();
        }
    }
}
