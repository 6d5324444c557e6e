/*
 * Shows a toast panel in one of two modes chosen by the first element of parameter: type 0 shows a
 * text message sized to its content that fades in over 1.5 seconds and then closes itself, and
 * type 1 shows a loading overlay with a spinning image that stays until something closes it. The
 * spinner tween is created once in Awake, paused in OnDisable and restarted in OnEnable. Three
 * clicks on the overlay close the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToastPanel : BasePanel
{
    public GameObject toastBg;
    public GameObject objBg;
    public GameObject loadingImg;
    public Text contentText;
    public CanvasGroup _canvasGroup;
    private Tweener _tweener;
    private int clickCount = 0;


    //文案，父对象
    public static void ShowToast(string str, GameObject parentObj = null)
    {
        // Wraps the type-0 message toast so callers need only the text.
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, parentObj, new object[] { 0, str });
    }

    void Awake()
    {
        // Turns 10 degrees every 0.02 seconds with endless incremental loops, about 500 degrees
        // per second.
        _tweener = loadingImg.transform.DORotate(new Vector3(0, 0, 10), 0.02f).SetLoops(-1, LoopType.Incremental).SetAutoKill(true);

        ClickListener.Get(objBg).onClick = (GameObject go) =>
        {
            // Each click schedules a reset two seconds later, so the third click must come before
            // the first click's reset fires to close the panel; objBg is only active in type 1.
            clickCount++;
            if (clickCount > 2)
            {
                PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            }
            Invoke("resetClickCount", 2f);
        };
    }

    void resetClickCount()
    {
        clickCount = 0;
    }

    // Use this for initialization
    void Start()
    {
        showAnimation();
    }

    public void OnEnable()
    {
        if (_tweener != null && !_tweener.IsPlaying())
        {
            loadingImg.transform.DORestart(true);
        }
        showAnimation();
    }

    void showAnimation()
    {
        if (parameter != null && !string.IsNullOrEmpty(parameter[0].ToString()))
        {
            // The cast expects a boxed int in the first slot, as ShowToast and the sign-in panel
            // pass.
            int type = (int)parameter[0];
            string str = string.Empty;
            if (parameter.Length > 1)
            {
                str = parameter[1].ToString();
            }
            if (type == 0)
            {
                loadingImg.SetActive(false);
                objBg.SetActive(false);
                contentText.text = str;
                loadingImg.SetActive(false);

                contentText.gameObject.setPositionY(0);
                // Worked example: a preferred width of 180 gives a background 200 wide, leaving 10
                // units of padding on each side.
                float textWidth = contentText.GetPreferredWidthFontSize(25) + 20;
                float textHeight = contentText.GetPreferredHeight() + 25;
                toastBg.setContentSizeY(textHeight);
                toastBg.setContentSizeX(textWidth);
                // One loop makes the fade play once over 1.5 seconds, and its completion closes
                // the toast, so type-0 toasts never need an explicit close.
                _canvasGroup.DOFade(1, 1.5f).SetLoops(1, LoopType.Yoyo).OnComplete(() =>
                {
                    PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                }).SetAutoKill(true);
            }
            else if (type == 1)
            {
                objBg.SetActive(true);
                loadingImg.SetActive(true);
                toastBg.setContentSizeX(300);
                toastBg.setContentSizeY(200);
                contentText.gameObject.setContentSizeX(200);
                contentText.gameObject.setPositionY(-30);
                if (string.IsNullOrEmpty(str))
                {
                    contentText.text = "正在加载...";
                }
                else
                {
                    contentText.text = str;
                }
                float textWidth = contentText.GetPreferredWidthFontSize(25) + 20;
                // Worked example: a preferred width of 230 gives 250, which is over 200, so the
                // text and background both widen to 250; shorter text keeps the fixed 300 by 200
                // box.
                if (textWidth > 200)
                {
                    contentText.gameObject.setContentSizeX(textWidth);
                    toastBg.setContentSizeX(textWidth);
                }
            }
        }
    }

    void OnDisable()
    {
        // Cleared so that re-enabling the panel does nothing in showAnimation unless new
        // parameters are supplied.
        parameter = null;
        loadingImg.transform.DOPause();
    }
}
