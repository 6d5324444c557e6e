/*
 * The main tabbed screen. Each bottom-bar toggle's object name is parsed as an index into
 * contentArr to pick which page it shows. Awake wires the toggles, shows the first page, adjusts
 * the layout on iPhone X, and on Android copies a default SoundFont into persistent storage if it
 * is not there yet. Start applies instrument and review-mode tab changes. Update handles the back
 * key by closing the topmost active panel, or quits on a second press within two seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainPanel : BasePanel
{
    int loadCount = 0;

    public GameObject[] contentArr = new GameObject[4];
    private Toggle[] toggles;

    private GameObject tabBar;
    private int backBtnTimes = 0;

    void Awake()
    {
        if (PlatformUtil.isiPhoneX())
        {
            // Moves the panel's top edge down 44 units on iPhone X.
            gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -44);
        }

        tabBar = gameObject.transform.Find("BottomTabbar").gameObject;
        toggles = gameObject.transform.Find("BottomTabbar").GetComponentsInChildren<Toggle>();

        if (PlatformUtil.isiPhoneX())
        {
            tabBar.setPositionY(0);
        }

        for (int i = 0; i < toggles.Length; i++)
        {
            // Copied into a local so each listener passes its own toggle.
            Toggle tg = toggles[i];
            tg.onValueChanged.AddListener((bool isOn) =>
            {
                OnToggleValueChanged(isOn, tg.gameObject);
            });

            var tgText = tg.gameObject.getChildByName("Text").GetComponent<Text>();
            if (i == 0)
            {
                tgText.color = ColorConfig.GetColor(0xff);

                // Shows the first page directly at startup, without changing isOn.
                OnToggleValueChanged(true, tg.gameObject);
            }
        }

        if (PlatformUtil.isAndroid())
        {
            var ext = Application.persistentDataPath + "/default.sf2";
            Debug.Log("new path " + ext);
            // Copies only when the file is missing, so the copy happens once per install unless
            // the file is deleted.
            if (!System.IO.File.Exists(ext))
            {
                Debug.Log("new path 1111 " + ext);
                var src = Application.streamingAssetsPath + "/MIDI/default.sf2";
                // Read through WWW because, on Android, streaming assets sit inside the package
                // and can't be opened with System.IO.
                StartCoroutine(copyFile(src, ext));
            }
        }

    }

    void Start()
    {
        setInReviewStatus(Singleton<ApplicationData>.Instance.appleInReview);
    }

    void setInReviewStatus(bool in_review)
    {
        string tabbarTitle = "节奏律动";
        if (Singleton<ApplicationData>.Instance.instrumentType == ApplicationData.InstrumentType.Guzheng)
        {
            tabbarTitle = "工具";
            toggles[3].gameObject.getChildByName("Background").GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Tabbar/icon_tabbar_tool_nm");
            toggles[3].gameObject.getChildByName("Background").gameObject.getChildByName("CheckMark").GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Tabbar/icon_tabbar_tool_act");
        }
        toggles[3].gameObject.getChildByName("Text").GetComponent<Text>().text = tabbarTitle;
        // The fourth tab is relabelled for the instrument and then always hidden.
        toggles[3].gameObject.SetActive(false);

        // Review mode hides the fifth tab, selects the first, and renames the third.
        if (in_review)
        {
            toggles[4].gameObject.SetActive(false);

            toggles[0].isOn = true;
            toggles[2].gameObject.getChildByName("Text").GetComponent<Text>().text = "考级";
            OnToggleValueChanged(true, toggles[0].gameObject);
        }
    }

    /// <summary>
    /// On success, writes the downloaded bytes to the destination; on failure, logs the error. The
    /// WWW object is disposed either way.
    /// </summary>
    IEnumerator copyFile(string src, string des)
    {
        WWW www = new WWW(src);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            var fi = System.IO.File.Create(des);
            fi.Write(www.bytes, 0, www.bytes.Length);
            fi.Flush();
            fi.Close();
            Debug.Log("move ralvebex to " + des);
        }
        else
        {
            Debug.Log("www.error:" + www.error);
        }
        www.Dispose();
    }

    void OnToggleValueChanged(bool isOn, GameObject obj)
    {
        var text = obj.getChildByName("Text").GetComponent<Text>();
        // For example, a toggle named "2" shows contentArr[2] and moves it to last sibling, so it
        // draws above the other pages.
        var index = int.Parse(obj.name);
        if (isOn)
        {
            contentArr[index].SetActive(true);
            contentArr[index].transform.SetAsLastSibling();
            text.color = ColorConfig.GetColor(0xff);
        }
        else
        {
            contentArr[index].SetActive(false);
            text.color = ColorUtils.HexToColor("404040");
        }
    }
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            bool is_tabbarTips = true;
            var dict = PanelManager.Instance.GetPanelDic();
            if (dict.Count > 0)
            {
                var keys = new System.Collections.Generic.List<UIName>();
                foreach (var item in dict.Keys)
                {
                    keys.Add(item);
                }

                // Walks the panel keys from last enumerated to first and acts on the first active
                // panel it finds.
                for (int i = keys.Count - 1; i >= 0; i--)
                {
                    var go = dict[keys[i]];
                    if (go.activeSelf)
                    {
                        // An active ToastPanel stops the search with is_tabbarTips still true, so
                        // this press goes to the quit logic.
                        if (go.name.Equals("ToastPanel"))
                        {
                            Debug.Log("ToastPanel");
                            break;
                        }
                        is_tabbarTips = false;
                        PanelManager.Instance.ClosePanelWidthAnim(keys[i]);
                        break;
                    }
                }
            }

            if (is_tabbarTips)
            {
                // The first press shows a toast and sets the counter, and resetBackTimes clears it
                // two seconds later; a second press within that window quits.
                if (backBtnTimes > 0)
                {
                    Debug.Log("退出程序");
                    Application.Quit();
                }
                else
                {
                    backBtnTimes++;
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "再按一次退出程序");

                    Invoke("resetBackTimes", 2);
                }

            }
        }
    }

    void resetBackTimes()
    {
        backBtnTimes = 0;
    }
}
