/*
 * Shows one collection's details and a paged, scrollable list of its scores, all fetched by the id
 * passed in as the panel's first parameter. Start wires every UI callback and makes the first
 * request. reqNetwork then fills the header and either replaces listData (page 0) or appends to it
 * through loadMoreData. The warp list reads listData by row index, and uiWarpContent.Init is only
 * called once listData has been set. Scrolling past the end raises curPage and, guarded by
 * isLoading, fetches the next page half a second later. The collection and each row toggle their
 * collected state through the same like endpoint with different like_type values.
 */
using System;
using BestHTTP;
using LitJson;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class CollectionsDetailPanel_Process : BasePanel
{
    public Button searchButton;
    public Button backButton;
    public Image collectionImage;
    public Text collectionNameText;
    public Text artNameText;
    public Text typeText;
    public Text playCountText;
    public Text collectText;
    public Text des;
    public GameObject line;
    public GameObject collctImageObj;
    public GameObject collctMarkObj;
    public Text listTitleText;
    public UIWarpContent uiWarpContent;

    /// <summary>
    /// The collection's collected state as last reported by the server, refreshed by both
    /// reqNetwork and reqCollect.
    /// </summary>
    private bool isCollect;

    /// <summary>
    /// Every row loaded so far, in server order, so warp-list index i reads listData[i]. It stays
    /// null until the first successful page-0 response.
    /// </summary>
    private JSONArray listData;
    private string _id;
    /// <summary>
    /// Comes from paging.total and is compared with listData.Count to decide whether another page
    /// exists.
    /// </summary>
    private int totalCount;
    /// <summary>
    /// Set when a next-page fetch is scheduled and cleared at the top of every reqNetwork callback,
    /// success or not, so scroll events schedule at most one fetch at a time.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Starts at 0, and each response overwrites it with the page number the server returns.
    /// </summary>
    private int curPage;

    void Start()
    {
        // With no parameter, no id is set and no request is sent, so the list and header stay
        // empty.
        if (parameter != null)
        {
            _id = parameter[0].ToString();
            reqNetwork();
        }
        // Review mode hides the collect controls and the metadata lines and shows the description
        // line instead.
        if (Singleton<ApplicationData>.Instance.appleInReview)
        {
            collectText.gameObject.SetActive(false);
            collctImageObj.SetActive(false);
        }
        //AppStore
        if (Singleton<ApplicationData>.Instance.appleInReview)
        {
            artNameText.gameObject.SetActive(false);
            typeText.gameObject.SetActive(false);
            playCountText.gameObject.SetActive(false);
            collectText.gameObject.SetActive(false);
            line.gameObject.SetActive(false);
            des.gameObject.SetActive(true);
        }

        backButton.onClick.AddListener(() =>
            {
                PanelManager.Instance.ClosePanelWidthAnim(UIName.CollectionsDetailPanel);
            });

        searchButton.onClick.AddListener(() =>
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.MusicLibrarySearchPanel);
            });

        // Called with a row object and its data index. Every visual is set from listData[index],
        // including both branches of each toggle, so nothing from an earlier binding stays on the
        // object.
        uiWarpContent.onInitializeItem = (GameObject go, int index) =>
        {
            Text _authorNameText = go.getChildByName("NameText").GetComponent<Text>();
            Text _titleText = go.getChildByName("TitleText").GetComponent<Text>();
            Text _playCountText = go.getChildByName("PlayCountText").GetComponent<Text>();
            Image _bgImage = go.getChildByName("Image/Image").GetComponent<Image>();
            GameObject _hotMarkObj = go.getChildByName("Image/HotMark");
            GameObject _newMarkObj = go.getChildByName("Image/NewMark");
            GameObject _vipMarkObj = go.getChildByName("Image/VipMark");

            if (Singleton<ApplicationData>.Instance.appleInReview)
            {
                _bgImage.gameObject.SetActive(false);
                _authorNameText.gameObject.setPositionX(0);
                _titleText.gameObject.setPositionX(0);
            }

            // An is_vip of 0 hides the mark, and any other value shows it.
            int isVip = listData[index]["is_vip"].AsInt;
            if (isVip == 0)
            {
                _vipMarkObj.SetActive(false);
            }
            else
            {
                _vipMarkObj.SetActive(true);
            }

            string cover = listData[index]["cover"];
            Singleton<ImageLoader>.Instance.LoadImage(cover, _bgImage);

            _titleText.text = listData[index]["name"];
            _authorNameText.text = listData[index]["author"];

            _playCountText.text = listData[index]["hot"];
            // Sizes the text box to the preferred width at font size 24 plus 10 units of padding;
            // for example, a preferred width of 40 gives 50.
            float _valueTextWidth = _playCountText.GetPreferredWidthFontSize(24) + 10;
            _playCountText.gameObject.setContentSizeX(_valueTextWidth);

            GameObject _collctObj = go.getChildByName("Collct");
            GameObject collctMarkObj = go.getChildByName("Collct/Image");
            bool isCollect = listData[index]["is_collected"].AsBool;
            if (isCollect)
            {
                collctMarkObj.SetActive(true);
            }
            else
            {
                collctMarkObj.SetActive(false);
            }
            // The row's collect tap needs a login. It sends like_type 1 with the row's _id, and on
            // success the mark follows the is_collected value in the response.
            ClickListener.Get(_collctObj).onClick = (GameObject o) =>
            {
                if (!Singleton<UserHelper>.Instance.isLogin)
                {
                    PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel);
                    return;
                }

                // The ToastPanel is opened with 1 before the request and closed first in the
                // callback, whatever the outcome.
                PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
                var parameters = new System.Collections.Generic.Dictionary<string, string>();
                parameters["like_type"] = 1.ToString();
                parameters["item_id"] = listData[index]["_id"];

                APIRequest.Create(string.Empty).Send(HTTPMethods.Get, "like/like/", parameters, (request, success, text) =>
                {
                    PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                    if (success)
                    {
                        JSONNode jsonNode = JSONNode.Parse(text);
                        int error = jsonNode["error"].AsInt;
                        if (error == 0)
                        {
                            PanelManager.Instance.ShowPanle(UIName.ToastPanel, this.gameObject, 0, (string)jsonNode["message"]);
                            isCollect = jsonNode["data"]["is_collected"].AsBool;
                            if (isCollect)
                            {
                                collctMarkObj.SetActive(true);
                            }
                            else
                            {
                                collctMarkObj.SetActive(false);
                            }
                        }
                    }
                });

            };
        };

        // Attaches one click handler per row object. The data position is read from go.name at
        // click time, so the object's name must be its current index as an integer string, or
        // int.Parse throws.
        uiWarpContent.onItemInit = (GameObject go) =>
        {
            ClickListener.Get(go).onClick = (GameObject obj) =>
            {
                int pos = int.Parse(go.name);
                var ralvebex = (string)listData[pos]["ralvebex"];

                var node = listData[pos];
                if (!Singleton<UserHelper>.Instance.isLogin)
                {
                    PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel);
                    return;
                }
                // On Android, while android_audio_delay is still -1, the tap opens the audio delay
                // test panel with the ralvebex and row node instead of downloading.
                if (PlatformUtil.isAndroid() && Singleton<ApplicationData>.Instance.android_audio_delay == -1)
                {
                    PanelManager.Instance.ShowPanleWithAnim(UIName.AudioDelayTestPanel, null, ralvebex, node);
                }
                else
                {
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
                    // Downloads the ralvebex, then enters notation with the local path and the row
                    // node; a failure shows an error toast.
                    FileUtil.downloadRalvebex(ralvebex, (request, success, code, path) =>
                    {
                        PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                        if (success)
                        {
                            Debug.Log("download ok " + path);
                            AIGameEntrance.enterNotation(path, node);
                        }
                        else
                        {
                            PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "曲谱下载失败！");
                        }
                    });
                }
            };
        };

        // For example, with 20 of 45 rows loaded, nothing loading, and a negative y value, curPage
        // goes up by one and a fetch is scheduled. isLoading is set first so later scroll events
        // don't schedule another.
        uiWarpContent.onValueChange = (Vector2 vt2) =>
        {
            if (listData.Count < totalCount && !isLoading && vt2.y < 0)
            {   
                isLoading = true;
                curPage++;
                // Invoke looks the method up by its string name, so renaming delayReqNetwork
                // breaks this call without a compile error.
                Invoke("delayReqNetwork",0.5f);
            }
        };

        // Collect toggle for the collection as a whole; it needs a login before reqCollect runs.
        ClickListener.Get(collctImageObj).onClick = (GameObject go) =>
        {
            if (!Singleton<UserHelper>.Instance.isLogin)
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel);
                return;
            }
            reqCollect();
        };
    }

    /// <summary>
    /// A parameterless wrapper, so Invoke can call reqNetwork by name after a delay.
    /// </summary>
    void delayReqNetwork()
    {   
        reqNetwork();
    }

    /// <summary>
    /// Sends a GET to score/collections/{_id} with page set to curPage; the callback updates both
    /// the list and the header.
    /// </summary>
    void reqNetwork()
    {
        string url = "score/collections/" + _id;
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);

        System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();

        parameters["page"] = curPage.ToString();

        APIRequest.Create(string.Empty).Send(HTTPMethods.Get, url, parameters, (request, success, text) =>
        {
            // Cleared before the success check, so a failed request does not block later paging.
            isLoading = false;
            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (success)
            {
                JSONNode jsonNode = JSONNode.Parse(text);
                int error = jsonNode["error"].AsInt;
                if (error == 0)
                {
                   
                    totalCount = jsonNode["paging"]["total"];
                    // A page above 0 is appended to the current list; page 0 replaces listData and
                    // re-initialises the warp list from scratch.
                    curPage = jsonNode["paging"]["page"];
                    if (curPage > 0)
                    {
                        loadMoreData(jsonNode["data"]["score_ids"].AsArray);
                    }
                    else
                    {
                        listData = jsonNode["data"]["score_ids"].AsArray;
                        uiWarpContent.Init(listData.Count);
                    }

                    // The header is refilled from each page's response, not just the first.
                    Singleton<ImageLoader>.Instance.LoadImage((string)jsonNode["data"]["cover"], collectionImage);
                    collectionNameText.text = jsonNode["data"]["name"];
                    artNameText.text = "艺术家：" + (string)jsonNode["data"]["author"];
                    typeText.text = "分类：" + (string)jsonNode["data"]["category"];
                    playCountText.text = "演奏：" + (string)jsonNode["data"]["hot"];
                    collectText.text = "收藏：" + (string)jsonNode["data"]["collected"];

                    //AppStore
                    des.text = "简介: " + (string)jsonNode["data"]["desc"];


                    // The title shows the server's total, not the number of rows loaded so far.
                    listTitleText.text = string.Format("包含曲目（{0}）", totalCount);

                    isCollect = jsonNode["data"]["is_collected"].AsBool;
                    if (isCollect)
                    {
                        collctMarkObj.SetActive(true);
                    }
                    else
                    {
                        collctMarkObj.SetActive(false);
                    }
                }
            }
        });

    }

    /// <summary>
    /// Appends rows, then updates the warp list's count and redraws visible items. listData must
    /// already hold a page-0 result, or Add fails on null.
    /// </summary>
    public void loadMoreData(JSONArray  jsonArray ){
        for (int i = 0; i < jsonArray.Count; i++)
        {
            listData.Add(jsonArray[i]);
        }
       uiWarpContent.setDataCount(listData.Count);
        uiWarpContent.refreshCurrentItem();
   }
        

    /// <summary>
    /// Toggles the collection itself, with like_type 0 and the collection id, and sets the mark
    /// from the is_collected value in the response.
    /// </summary>
    void reqCollect()
    {
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
        var parameters = new System.Collections.Generic.Dictionary<string, string>();
        parameters["like_type"] = 0.ToString();
        parameters["item_id"] = _id;

        APIRequest.Create(string.Empty).Send(HTTPMethods.Get, "like/like/", parameters, (request, success, text) =>
        {
            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (success)
            {
                JSONNode jsonNode = JSONNode.Parse(text);
                int error = jsonNode["error"].AsInt;
                if (error == 0)
                {
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, this.gameObject, 0, (string)jsonNode["message"]);
                    isCollect = jsonNode["data"]["is_collected"].AsBool;
                    if (isCollect)
                    {
                        collctMarkObj.SetActive(true);
                    }
                    else
                    {
                        collctMarkObj.SetActive(false);
                    }
                }
            }
        });

    }
        
}
