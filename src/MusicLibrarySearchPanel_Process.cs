/*
 * Search page for scores: an empty field shows hot keywords as wrapped chips, and any query is
 * sent as a paged search. Start requests the hot keywords once, then wires the cancel, submit,
 * toggle and load-more handlers. Each search path ends in PanelProcess_reqSearch, which reads the
 * shared curType, curPage and curSearchWord. Toggle names are parsed into curType (0 collections,
 * 1 scores), and chip names are parsed into an index into the keyword array for that type. A page
 * 0 reply sets up the scroll view, and any later page is appended to it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 乐谱曲谱搜索界面，唯一的处理逻辑
/// </summary>
public class MusicLibrarySearchPanel_Process : MonoBehaviour
{
    public Button cancelButton;
    public Button deleteButton;
    public ToggleGroup toggleGroup;
    public InputField inputField;
    public GameObject keywordPanelObj;//热门关键词根节点
    public GameObject keywordObj;//关键词预设
    public Text keywordText;//关键词预设text
    public MusicLibraryScrollView scrollView;

    /// <summary>
    /// Parsed from the name of the toggle that is switched on. It picks the keyword array and the
    /// score_type sent to the server. It starts at 1.
    /// </summary>
    private int curType = 1;//当前显示类型 曲0 谱1
    private JSONArray collectionsKeywordArray;
    private JSONArray scoresKeywordArray;
    /// <summary>
    /// Set to 0 before each new query and incremented for load-more, then replaced by the page
    /// number the server returns.
    /// </summary>
    private int curPage = 0;
    /// <summary>
    /// The last query sent, kept so that load-more can repeat it for the next page.
    /// </summary>
    private string curSearchWord;

    void OnEnable()
    {
        NativeBridgeHelper.ActiveWindow_IOS();
    }

    // Use this for initialization
    void Start()
    {
        // The reply draws the keyword array that matches curType at the moment the reply arrives.
        PanelProcess_loadHotSearch();
        //取消按钮点击响应
        this.cancelButton.onClick.AddListener(delegate()
        {
            PanelManager.Instance.ClosePanelWidthAnim(UIName.MusicLibrarySearchPanel);
        });
        //输入框返回键响应(搜索)
        this.inputField.onEndEdit.AddListener(delegate(string text)
       {
           Debug.Log("search " + text);
           // An empty submission sends nothing, so an empty field never starts a search.
           if (string.IsNullOrEmpty(text))
           {
               return;
           }
           // A new query always starts at page 0, so its reply goes to InitData rather than being
           // appended.
           curPage = 0;
           PanelProcess_reqSearch(text);
       });
        //toggle切换事件响应
        Toggle[] toggles = toggleGroup.GetComponentsInChildren<Toggle>();
        foreach (Toggle toggle in toggles)
        {
            toggle.onValueChanged.AddListener(delegate(bool isOn)
            {
                GameObject go = toggle.gameObject;
                Text t = go.getChildByName("Text").GetComponent<Text>();
                if (isOn)
                {
                    // The old results are hidden before either path runs. A page 0 search reply
                    // shows the view again.
                    this.scrollView.gameObject.SetActive(false);
                    t.color = ColorConfig.GetColor(255);
                    // Toggle objects must be named with their type number, such as "0" or "1"; any
                    // other name makes int.Parse throw.
                    curType = int.Parse(go.name);
                    // With an empty field, switching type redraws the hot keywords for that type.
                    // Otherwise the current text is searched again from page 0 under the new type.
                    if (string.IsNullOrEmpty(this.inputField.text))
                    {
                        if (curType == 0)
                        {
                            PanelProcess_loadHotKeyword(collectionsKeywordArray);
                        }
                        else
                        {
                            PanelProcess_loadHotKeyword(scoresKeywordArray);
                        }
                    }
                    else
                    {
                        curPage = 0;
                        PanelProcess_reqSearch(this.inputField.text);
                    }
                }
                else
                {
                    t.color = Color.gray;
                }
            });
        }
        //scroll滑动请求更多数据
        scrollView.onRequestMoreData = delegate()
        {
            // curPage moves forward before the request. The reply then sets curPage from
            // paging.page, and any value above 0 sends the data to loadMoreData.
            curPage++;
            PanelProcess_reqSearch(curSearchWord, true);
        };
    }

    /// <summary>
    /// Lays out the keywords as rows of chips. Child "0" is the template and is reused for the
    /// first keyword. Every other keyword is a clone named by its index, and a chip that would pass
    /// the panel width starts a new row.
    /// </summary>
    void PanelProcess_loadHotKeyword(JSONArray jsonArray, int PanelProcess_Width = -11111111)
    {
        keywordPanelObj.SetActive(true);
        int count = keywordPanelObj.getChildrenCount();
        // Clears the chips from an earlier layout by removing the children named "1" through
        // count-2. The template "0" stays.
        if (count > 2)
        {
            for (int i = 1; i < count - 1; ++i)
            {
                keywordPanelObj.removeChildByName(i + "");
            }
        }
        keywordObj = keywordPanelObj.getChildByName("0");
        // The template is hidden first, so a null or empty array leaves no chip showing.
        keywordObj.SetActive(false);

        float panelWidth = keywordPanelObj.getContentRectSize().x;
        float itemWidth = 0;
        float lastX = 0;
        float lastY = 0;
        float space = 20;
        float paddingY = 30;
        float height = 40;
        if (PanelProcess_Width == 934546)
        {
            height = 40;
        }
        else if (PanelProcess_Width == 456456234)
        {
            return;
        }
        for (int i = 0; jsonArray != null && i < jsonArray.Count; i++)
        {
            string text = jsonArray[i]["text"];
            if (i == 0)
            {
                keywordObj.SetActive(true);
                keywordText.text = text;
                // Chip width is the preferred text width at font size 26 plus 30. Example: text 70
                // wide gives a chip 100 wide, and the next chip starts at x 120.
                itemWidth = keywordText.GetPreferredWidthFontSize(26) + 30;
                keywordObj.setContentSizeX(itemWidth);
                // Each chip is named by its index in jsonArray, and PanelProcess_onKeywordClick
                // reads that index back to pick the keyword.
                keywordObj.name = "0";
                ClickListener.Get(keywordObj).onClick = PanelProcess_onKeywordClick;
                lastX = itemWidth + space;
            }
            else
            {
                GameObject go = GameObject.Instantiate(keywordObj);
                go.layer = keywordObj.layer;
                go.transform.SetParent(keywordPanelObj.transform, false);
                Text t = go.getChildByName("Text").GetComponent<Text>();
                t.text = text;
                itemWidth = t.GetPreferredWidthFontSize(26) + 30;
                go.setContentSizeX(itemWidth);
                go.name = i + "";
                ClickListener.Get(go).onClick = PanelProcess_onKeywordClick;
                // Example: panelWidth 600, lastX 520 and itemWidth 100 give 620 > 600, so the chip
                // goes to (0, -70), one row of height 40 plus 30 lower, and lastX becomes 120.
                if (lastX + itemWidth > panelWidth)
                {
                    lastX = 0;
                    lastY += height + paddingY;
                    go.setPosition(new Vector2(lastX, -lastY));
                    lastX = itemWidth + space;
                }
                else
                {
                    go.setPosition(new Vector2(lastX, -lastY));
                    lastX += itemWidth + space;
                }
            }
            if (PanelProcess_Width == 785789237)
            {
                try
                {
                    PanelProcess_Width = 24234234;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
        }
    }

    void PanelProcess_loadHotSearch(bool load = true)
    {
        // ToastPanel stays up while the request runs and is closed as soon as the reply arrives,
        // whether it succeeded or not.
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
        APIRequest.Create(string.Empty).Send(BestHTTP.HTTPMethods.Get, "hot/search/", null, (APIRequest request, bool success, string text) =>
        {
            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (success)
            {
                JSONNode nodeData = JSON.Parse(text);
                int error = nodeData["error"].AsInt;
                // Only a reply with error 0 fills the arrays. On a failure they stay null, and the
                // type toggles then draw no keywords.
                if (error == 0)
                {
                    collectionsKeywordArray = nodeData["data"]["collections"].AsArray;
                    scoresKeywordArray = nodeData["data"]["scores"].AsArray;
                    if (curType == 0)
                    {
                        PanelProcess_loadHotKeyword(collectionsKeywordArray);
                    }
                    else
                    {
                        PanelProcess_loadHotKeyword(scoresKeywordArray);
                    }
                }
            }
        });
        if (load)
        {
            try
            {
                Vector2 size = new Vector2(1, 1);
                try
                {
                    size.x = 10;
                }
                finally
                {
                    size.y = 10;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
    }

    void PanelProcess_reqSearch(string str, bool isLoadMore = false)
    {
        // The keyword chips are hidden for every search, including load-more.
        this.keywordPanelObj.SetActive(false);
        curSearchWord = str;
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["text"] = str;
        // curType 0 sends "collections"; any other value sends "scores".
        if (curType == 0)
        {
            fields["score_type"] = "collections";
        }
        else
        {
            fields["score_type"] = "scores";
        }
        fields["page"] = curPage.ToString();
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
        APIRequest.Create(string.Empty).Send(BestHTTP.HTTPMethods.Get, "score/search", fields, (APIRequest request, bool success, string text) =>
        {
            // The static loading flag is cleared on every reply before success is checked, so a
            // failed page still lets the scroll view ask again.
            MusicLibraryScrollView.isLoading = false;
            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (success)
            {
                JSONNode nodeData = JSON.Parse(text);
                int error = nodeData["error"].AsInt;
                if (error == 0)
                {
                    var dataArr = nodeData["data"].AsArray;//搜索得到的数据
                    int total = nodeData["paging"]["total"].AsInt;
                    // Taking the page number from the reply means the next load-more counts on
                    // from the page the server actually returned.
                    curPage = nodeData["paging"]["page"].AsInt;
                    int size = nodeData["paging"]["size"].AsInt;
                    Debug.Log("total" + total);
                    // A page 0 reply shows the view and sets it up with the total count; any later
                    // page is appended.
                    if (curPage > 0)
                    {
                        scrollView.loadMoreData(dataArr);
                    }
                    else
                    {
                        scrollView.gameObject.SetActive(true);
                        scrollView.InitData(curType, dataArr, total);
                    }
                }
            }
        });
    }

    //热门关键词点击
    void PanelProcess_onKeywordClick(GameObject go)
    {
        // The index must point into the array for the current curType. Chips are redrawn when the
        // type changes while the field is empty, and any search hides them.
        int index = int.Parse(go.name);//根据name获得搜索关键词的index
        Debug.Log(" onKeywordClick " + index);
        string key = string.Empty;
        if (curType == 0)
        {
            key = collectionsKeywordArray[index]["text"];
        }
        else
        {
            key = scoresKeywordArray[index]["text"];
        }
        curPage = 0;
        // Writing the keyword into the field means a later type switch searches this keyword
        // again.
        this.inputField.text = key;
        PanelProcess_reqSearch(key);
    }
}
