/*
 * Drives the music-library home or category page: it requests "score/home" for pageType and the
 * current category, then builds an optional banner carousel, a collections grid, a scores title
 * and a recycled scores list in one scroll content. The first load and every tab switch go through
 * initData, which replaces the arrays and rebuilds the layout. Scrolling to the bottom bumps
 * curPage and, after half a second, requests again in load-more mode, which appends scores
 * instead. On the home page Update auto-advances the banner every three seconds, and a horizontal
 * swipe past moveOffset moves it by one. isLoading and isMoving stop overlapping page loads and
 * banner tweens.
 */
using UnityEngine;
using BestHTTP;
using SimpleJSON;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class MusicLibraryPanel_Process : MonoBehaviour
{
    public Button searchButton;

    public int pageType = 0;

    public bool isHome = false;

    string curCategoryValue = string.Empty;

    /// <summary>
    /// Still null means the category tabs have not been built yet; once set, later loads skip
    /// building them again.
    /// </summary>
    JSONArray _categoriesArray;

    JSONArray _collectionsArray;
    
    JSONArray _scoresArray;

    public UIWarpContent uiWarpContent;

    public GameObject scrollContent;

    public GameObject compilationsObj;
    
    public GameObject scoresTitleObj;

    public GameObject bannerObj;

    public GameObject tabbarPanelObj;

    /// <summary>
    /// Set when a load-more is scheduled and cleared in every reply, so at most one extra page is
    /// requested at a time.
    /// </summary>
    bool isLoading = false;

    /// <summary>
    /// Overwritten with the page number the server reports after each successful reply.
    /// </summary>
    int curPage = 0;

    /// <summary>
    /// Server-side total of scores; more pages are requested only while fewer than this are loaded.
    /// </summary>
    int totalCount = 0;
    
    JSONArray _bannerJsonArray;

    /// <summary>
    /// Width of the scroll content, measured when the banner is built; multiplied by the banner's
    /// normalized horizontal scroll to get a pixel position.
    /// </summary>
    float scrollContentWidth;
    
    /// <summary>
    /// Swipe distance that counts as a page turn; Start replaces it with one thirtieth of the panel
    /// width, e.g. 750 wide gives 25.
    /// </summary>
    float moveOffset = Screen.width / 30;
    
    /// <summary>
    /// True while a banner tween runs; scroll changes then only move the swipe baseline.
    /// </summary>
    bool isMoving = false;

    /// <summary>
    /// Pixel position where the last banner move ended, used as the baseline for swipe detection.
    /// </summary>
    float preScrollLocation = 0;
    UIWarpContent _bannerWarp;

    ScrollRect _bannerScrollRect;

    /// <summary>
    /// Seconds left until the banner auto-advances; reset to 3 after any move, manual or automatic.
    /// </summary>
    float totalTime = 3f;

    int bannerCurIndex = 0;

    /// <summary>
    /// Auto-advance direction: forward when true, backward when false.
    /// </summary>
    bool isAdd = true;

    Toggle[] _bannerToggles;

    /// <summary>
    /// Lets Update run the carousel only after a banner has been built.
    /// </summary>
    bool isHasBanner = false;

    public Text titleText;

    // Use this for initialization
    void Start()
    {
        // Measured from the panel's own rect, since the field initializer only has the screen
        // width.
        moveOffset = gameObject.getContentRectSize().x / 30f;

        searchButton.onClick.AddListener(delegate ()
        {
            PanelManager.Instance.ShowPanleWithAnim(UIName.MusicLibrarySearchPanel);
        });

        // The first request goes out with page 0 and an empty category unless this is the home
        // page.
        PanelProcess_reqNetwork();

        // In review mode the tab bar is hidden and the list is moved down 100; initData also skips
        // building tabs in this mode.
        if (Singleton<ApplicationData>.Instance.appleInReview)
        {
            if(tabbarPanelObj != null)
            {
                tabbarPanelObj.SetActive(false);
            }

            uiWarpContent.gameObject.setPositionOffsetTop(100);
            if (pageType == 1)
            {
                titleText.text = "考级";
            }
        }
    }



    void PanelProcess_reqNetwork(bool isLoadMore = false, string PanelProcess_req = "PanelProcess_req")
    {
        // The home page always asks for "recommend", so a category chosen elsewhere never applies
        // here.
        if (isHome)
        {
            curCategoryValue = "recommend";
        }
        Dictionary<string, string> parameter = new Dictionary<string, string>();

        parameter["type"] = pageType.ToString(); //类型 0 欣赏 1 考级

        parameter["category"] = curCategoryValue;

        parameter["page"] = curPage.ToString(); //页面：加载更多时向此属性传递当前页码+1 EX:加载更多时，当前页面为2，则向页面参数传3

        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);

        APIRequest apiRequest = APIRequest.Create();
        apiRequest.Send(HTTPMethods.Get, "score/home", parameter,
 delegate (APIRequest request, bool success, string text)
 {
     isLoading = false;
     PanelManager.Instance.ClosePanel(UIName.ToastPanel);
     if (success)
     {
         JSONNode root = JSON.Parse(text);
                int error = root["error"].AsInt;

         if (error==0)
         {
             totalCount = root["paging"]["total"].AsInt;

             curPage = root["paging"]["page"].AsInt;

             // Banners are stored before initData or loadMore runs so that initUI can build the
             // carousel from them.
             if (isHome)
             {
                 _bannerJsonArray = root["data"]["banners"].AsArray;
             }
                    // Only the delayed scroll path passes true; tab clicks and the first load
                    // rebuild everything.
                    if (isLoadMore)
                    {
                        PanelProcess_loadMore(root);
                    }
                    else
                    {
                        PanelProcess_initData(root);
                    }
         }
     }
        });
        {
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    string i_string = i.ToString();
                }
                if (PanelProcess_req == "PanelProcess_req")
                {
                    if (PanelProcess_req.Length > 0)
                    {
                        return;
                    }
                    Console.WriteLine("PanelProcess_");
                }
            }
            finally
            {
                Console.WriteLine("PanelProcess_");
            }
        }
    }

    void PanelProcess_loadMore(JSONNode jsonNode, bool PanelProcess_ReLoad = true)
    {
        // Appends to the array set by an earlier initData, then only updates the item count and
        // refreshes visible rows, so the scroll position is kept.
        JSONArray dataArray = jsonNode["data"]["scores"].AsArray;
        foreach(JSONNode node in dataArray)
        {
            _scoresArray.Add(node);
        }
        uiWarpContent.setDataCount(_scoresArray.Count);
        uiWarpContent.refreshCurrentItem();
    }



    void PanelProcess_initData(JSONNode jsonNode, string PanelProcess_string = "PanelProcess_string")
    {
        // Both arrays are replaced, so a tab switch drops any pages loaded before it.
        _collectionsArray = jsonNode["data"]["collections"].AsArray;
        _scoresArray = jsonNode["data"]["scores"].AsArray;
        // Tabs are built once, on the first non-home load outside review mode.
        if (!Singleton<ApplicationData>.Instance.appleInReview && _categoriesArray == null &&!isHome)
        {
            _categoriesArray = jsonNode["data"]["categories"].AsArray;
            string[] tabbarTexts = new string[_categoriesArray.Count];

            for (int i = 0; i < _categoriesArray.Count; ++i)
            {
                tabbarTexts[i] = _categoriesArray[i]["text"];
            }

            // The first category becomes current, so later tab-free requests such as load-more
            // send it; no new request is made here.
            curCategoryValue = _categoriesArray[0]["value"];

            TabBar tabbar = gameObject.GetComponentInChildren<TabBar>();
            tabbar.InitTabbar(tabbarTexts, delegate (int index)
            {
                Debug.Log("tab click " + index);
                // A tab click scrolls back to the top, resets to page 0 and requests without
                // load-more, so initData rebuilds the page.
                scrollContent.setPositionY(0);
                curCategoryValue = _categoriesArray[index]["value"];
                curPage = 0;
                PanelProcess_reqNetwork();
            });
        }

        PanelProcess_initUI();
        if (PanelProcess_string == "PanelProcess_string")
        {
            try
            {
                string PanelProcess_string0 = PanelProcess_Donothing(PanelProcess_string);
            }
            finally
            {
                string PanelProcess_string1 = PanelProcess_Donothing(PanelProcess_string);
            }
        }
    }

    void PanelProcess_initUI(int PanelProcess_Count = -1111111)
    {
        // Layout: 92 leaves room for the scores title, and the home page shifts everything down
        // 420 for the banner. Example: home with 5 collections gives height 640, paddingTop
        // 640+92+420 = 1152 and itemPos -640-12-420 = -1072; non-home with none gives paddingTop
        // 92 and itemPos 0.
        int compilationsCount = _collectionsArray.Count;
        int height = 0;
        int topOffset = 0;
        int titleOffset = 92;
        int itemPos = 0;

        if (isHome)
        {
            topOffset = -420;
        }

        if (compilationsCount == 0)
        {
            uiWarpContent.paddingTop = titleOffset + Math.Abs(topOffset);
            itemPos = topOffset;
        }
        else if (compilationsCount < 4)
        {
            // One to three collections use a 340-high block, four or more a 640-high block.
            height = 340;

            uiWarpContent.paddingTop = height + titleOffset + Math.Abs(topOffset);
            itemPos = -height - 12 + topOffset;
        }
        else
        {
            height = 640;

            uiWarpContent.paddingTop = height + titleOffset + Math.Abs(topOffset);
            itemPos = -height - 12 + topOffset;
        }
        

        // Callbacks are set before Init so the rows it creates are filled and clickable.
        uiWarpContent.onInitializeItem = onInitializeItem;
        uiWarpContent.onItemInit = PanelProcess_OnItemInit;
        uiWarpContent.onValueChange = PanelProcess_OnValueChange;
        uiWarpContent.Init(_scoresArray.Count);

        {
            try
            {
                int PanelProcess_int32;
                if (PanelProcess_Count == 234234)
                {
                    PanelProcess_int32 = 345345;
                }
                else
                {
                    PanelProcess_int32 = 34534534;
                }
                Console.WriteLine(PanelProcess_int32);
            }
            finally
            {
                Console.WriteLine(PanelProcess_Count);
            }
        }

        // The isHome check comes first because the banner array is only loaded on the home page.
        if (isHome && _bannerJsonArray.Count > 0)
        {
            GameObject outObj = GameObject.Instantiate(bannerObj);

            outObj.layer = scrollContent.layer;
            outObj.transform.SetParent(scrollContent.transform, false);
            outObj.setPosition(new Vector2(0, 0));

            isHasBanner = true;
            GameObject toggleInitObj = outObj.getChildByName("ToggleGroup/0");
            Toggle toggleInit = toggleInitObj.GetComponent<Toggle>();
            
            // A single banner shows no page indicator.
            if(_bannerJsonArray.Count > 1)
            {
                toggleInitObj.SetActive(true);
            }
            else
            {
                toggleInitObj.SetActive(false);
            }
            

            // Clones count-1 toggles beside the original, giving one per banner in the same group,
            // e.g. 3 banners give 2 clones plus the original.
            for (int i=0;i<_bannerJsonArray.Count-1;i++)
            {
                GameObject copyObj = GameObject.Instantiate(toggleInitObj);
                copyObj.layer = toggleInitObj.layer;
                copyObj.transform.SetParent(toggleInitObj.getParent().transform, false);

                copyObj.SetActive(true);
                Toggle copyToggle = copyObj.GetComponent<Toggle>();
                copyToggle.group = toggleInit.group;
                copyToggle.isOn = false;
            }

            // The toggles are later indexed by banner index, which relies on clones following the
            // original in the hierarchy.
            _bannerToggles = outObj.GetComponentsInChildren<Toggle>();

            for (int i = 0; i < _bannerToggles.Length; i++)
            {
                Toggle toggle = _bannerToggles[i];

                toggle.transform.Find("Bg/mark").gameObject.AddComponent<ColorConfig>();
            }

            _bannerWarp = outObj.GetComponent<UIWarpContent>();
            
            _bannerScrollRect = outObj.GetComponent<ScrollRect>();

            _bannerWarp.viewCount = _bannerJsonArray.Count;
            _bannerWarp.isNotReuse = true;
            // Compares the current pixel position with the last resting one; e.g. width 750,
            // scroll x 0.04 gives 30, more than a threshold of 25, so it moves forward. During a
            // tween only the baseline follows, so the tween's own motion does not trigger another
            // move.
            _bannerWarp.onValueChange = delegate (Vector2 vector2)
            {
                if (!isMoving)
                {
                    float moveValue = (scrollContentWidth * vector2.x) - preScrollLocation;
                    if (moveValue > moveOffset)
                    {
                        PanelProcess_moveToNextOrPrev(1);
                    }
                    else if (moveValue < -moveOffset)
                    {
                        PanelProcess_moveToNextOrPrev(-1);
                    }
                }
                else
                {
                    preScrollLocation = scrollContentWidth * vector2.x;
                }
            };


            // Each banner loads its image from img_url, and a click acts on banner_type: 0 opens
            // extra as a URL, 2 opens payment after a login check, 3 opens the collection detail
            // with extra as its id, and 1 or other values do nothing.
            _bannerWarp.onInitializeItem = delegate (GameObject go, int index)
            {
                Image bannerObj = go.GetComponent<Image>();

                Singleton<ImageLoader>.Instance.LoadImage(_bannerJsonArray[index]["img_url"], bannerObj);

                ClickListener.Get(go).onClick = delegate (GameObject o)
                {

                    int bannerType = _bannerJsonArray[index]["banner_type"].AsInt;

                    Debug.Log("banner " + index +"type ="+bannerType);

                    switch (bannerType)
                    {
                        case 0:
                            NativeBridgeHelper.OpenURL(_bannerJsonArray[index]["extra"]);
                            break;

                        case 1:
                            break;
                        case 2:
                            if (UtilTools.checkLoginForAction())
                            {
                                PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel);
                            }
                            break;
                        case 3:
                            string extra = _bannerJsonArray[index]["extra"];

                            PanelManager.Instance.ShowPanleWithAnim(UIName.CollectionsDetailPanel, null, extra);
                            break;
                        default:
                            break;
                    }
                };
            };

            _bannerWarp.onItemInit = delegate (GameObject go)
            {
                // Each banner is made as wide as the panel, matching cellWidth below, so one
                // banner fills the view.
                go.setContentSizeX(gameObject.getContentRectSize().x);
            };

            // The swipe baseline starts at the first banner.
            preScrollLocation = 0;
            scrollContentWidth = scrollContent.getContentRectSize().x;

            _bannerWarp.cellWidth = gameObject.getContentRectSize().x;
            _bannerWarp.Init(_bannerJsonArray.Count);
        }

        // The title and collections blocks of the previous load are removed, so a tab switch does not pile them up.
        foreach (GameObject old in scrollContent.getChildren()) if (old.name == scoresTitleObj.name + "(Clone)" || old.name == compilationsObj.name + "(Clone)") GameObject.Destroy(old);
        // The scores title sits at itemPos, just below the collections block and banner offset.
        GameObject outObj2 = GameObject.Instantiate(scoresTitleObj);
        outObj2.layer = scrollContent.layer;
        outObj2.transform.SetParent(scrollContent.transform, false);
        outObj2.setPosition(new Vector2(0, itemPos));

        // A nonzero height means there are collections to show.
        if (height != 0)
        {
            GameObject outObj1 = GameObject.Instantiate(compilationsObj);
            outObj1.layer = scrollContent.layer;
            outObj1.transform.SetParent(scrollContent.transform, false);
            outObj1.setPosition(new Vector2(0, topOffset));

            outObj1.setContentSizeY(height);

            GameObject gridView = outObj1.getChildByName("GridView");

            GridLayoutGroup gridController = gridView.GetComponent<GridLayoutGroup>();

            // Fewer than three collections are aligned left with 30 padding instead of centered.
            if(_collectionsArray.Count < 3)
            {
                gridController.childAlignment = TextAnchor.UpperLeft;
                gridController.padding.left = 30;
            }
            else
            {
                gridController.childAlignment = TextAnchor.UpperCenter;
            }

            List<GameObject> kidsList = gridView.getChildren();
            for (int i = 0; i < kidsList.Count; i++)
            {
                GameObject childObj = kidsList[i];

                // The grid has fixed child slots; slots past the collection count are hidden.
                if (i >= compilationsCount)
                {
                    childObj.SetActive(false);
                    continue;
                }

                childObj.SetActive(true);

                Text title = childObj.getChildByName("Text").GetComponent<Text>();

                title.text = _collectionsArray[i]["name"];

                Image imageObj = childObj.getChildByName("Image/Image").GetComponent<Image>();
                
                GameObject markHot = childObj.getChildByName("Image/HotMark");

                GameObject markNew = childObj.getChildByName("Image/NewMark");

                GameObject markVip = childObj.getChildByName("Image/VipMark");


                int is_vip = _collectionsArray[i]["is_vip"].AsInt;

                if(is_vip == 0)
                {
                    markVip.SetActive(false);
                }
                else
                {
                    markVip.SetActive(true);
                }

                string url = _collectionsArray[i]["cover"];

                Singleton<ImageLoader>.Instance.LoadImage(url, imageObj, false);

                ClickListener.Get(childObj).onClick = delegate (GameObject obj)
                {
                    // The index comes from the child's name, so grid children must be named by
                    // their position.
                    int index = Int32.Parse(obj.name);

                    string id = _collectionsArray[index]["_id"];

                    Debug.Log("id----------" + id);

                    PanelManager.Instance.ShowPanleWithAnim(UIName.CollectionsDetailPanel, null, id);
                };
            }

            GameObject titleMoreObj = outObj1.getChildByName("Title/More");

            // "More" is hidden below six collections; otherwise it opens the list panel with page
            // type 0 (collections), this panel's pageType as request type and the current
            // category, in the order that panel reads them.
            if (_collectionsArray.Count < 6)
            {
                titleMoreObj.SetActive(false);
            }
            else
            {
                ClickListener.Get(titleMoreObj).onClick =  delegate (GameObject go) {
                    PanelManager.Instance.ShowPanleWithAnim(UIName.MusicLibraryListPanel, null, 0, pageType, curCategoryValue); ;
                };
            }
        }
        else
        {
            // With no collections block, the title's divider line is hidden.
            outObj2.getChildByName("Line").SetActive(false);
        }
    }

    public void PanelProcess_OnItemInit(GameObject go)
    {
        // A row click needs a login; on Android with an unmeasured audio delay (-1) it opens the
        // delay test with the file URL and score first, otherwise it downloads the file and enters
        // notation mode.
        ClickListener.Get(go).onClick = delegate (GameObject o)
        {
            // The index is read from the row's name when clicked, not captured when the handler is
            // set.
            int index = Int32.Parse(go.name);

            string ralvebexUrl = _scoresArray[index]["ralvebex"];
            JSONNode musicNode = _scoresArray[index];

            if (!Singleton<UserHelper>.Instance.isLogin)
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel);
                
                return;
            }

            if(PlatformUtil.isAndroid() &&Singleton<ApplicationData>.Instance.android_audio_delay == -1f)
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.AudioDelayTestPanel, null, ralvebexUrl,musicNode);

                return;
            }

            PanelManager.Instance.ShowPanle(UIName.ToastPanel, null,1);
            FileUtil.downloadRalvebex(ralvebexUrl, (request, success, code, path) =>
            {
                PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                if (success)
                {
                    Debug.Log("download ok " + path);
                    AIGameEntrance.enterNotation(path, musicNode);
                }
                else
                {
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "曲谱下载失败！");
                }
            });
        };
    }

    /// <summary>
    /// Fills one score row for the given data index: cover, name, author, play count, VIP mark and
    /// favourite state.
    /// </summary>
    public void onInitializeItem(GameObject go, int index)
    {
        Text name = go.getChildByName("NameText").GetComponent<Text>();

        Text title = go.getChildByName("TitleText").GetComponent<Text>();

        Text count = go.getChildByName("PlayCountText").GetComponent<Text>();

        Image scoreImage = go.getChildByName("Image/Image").GetComponent<Image>();

        GameObject markHot = go.getChildByName("Image/HotMark");

        GameObject markNew = go.getChildByName("Image/NewMark");

        GameObject markVip = go.getChildByName("Image/VipMark");
        

        int is_vip = _scoresArray[index]["is_vip"].AsInt;

        if (is_vip == 0)
        {
            markVip.SetActive(false);
        }
        else
        {
            markVip.SetActive(true);
        }
        
        string url = _scoresArray[index]["cover"];
        Singleton<ImageLoader>.Instance.LoadImage(url, scoreImage, false);

        title.text = _scoresArray[index]["name"];
        name.text = _scoresArray[index]["author"];

        count.text = _scoresArray[index]["hot"];

        // The play-count label is sized to its text at font size 24 plus 10 of margin.
        float valueX = count.GetPreferredWidthFontSize(24) + 10;
        count.gameObject.setContentSizeX(valueX);


        //Collect
        GameObject collectObj = go.getChildByName("Collct");
        GameObject collctMarkObj = go.getChildByName("Collct/Image");

        // This local is captured by the click handler below and updated from the server's reply.
        bool isCollect = _scoresArray[index]["is_collected"].AsBool;
        
        if (isCollect)
        {
            collctMarkObj.SetActive(true);
        }
        else
        {
            collctMarkObj.SetActive(false);
        }

        // Toggles the favourite with like_type 1 and the score id; the mark follows the server's
        // is_collected value rather than being flipped locally.
        ClickListener.Get(collectObj).onClick = delegate (GameObject o)
        {
            if (!Singleton<UserHelper>.Instance.isLogin)
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel);

                return;
            }
            PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);

            Dictionary<string, string> parameter = new Dictionary<string, string>();

            parameter["like_type"] = 1.ToString();

            parameter["item_id"] = _scoresArray[index]["_id"];

            APIRequest apiRequest = APIRequest.Create();
            apiRequest.Send(HTTPMethods.Get, "like/like/", parameter,
     delegate (APIRequest request, bool success, string text)
     {
         PanelManager.Instance.ClosePanel(UIName.ToastPanel);
         if (success)
         {
             JSONNode root = JSON.Parse(text);
             int error = root["error"].AsInt;
             if (error == 0)
             {
                 PanelManager.Instance.ShowPanle(UIName.ToastPanel, gameObject, 0,root["message"]);

                 isCollect = root["data"]["is_collected"].AsBool;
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
    }

    void PanelProcess_OnValueChange(Vector2 vector2)
    {
        // Loads more only while fewer than totalCount scores are loaded and no load is pending; y
        // at or below 0 is the bottom of the vertical scroll.
        if (_scoresArray.Count < totalCount && !isLoading)
        {
            if (vector2.y <= 0)
            {
                Debug.Log("加载更多");
                isLoading = true;
                // The page is bumped now and the request runs half a second later via Invoke, in
                // load-more mode.
                curPage++;

                Invoke("PanelProcess_delayReqNetwork", 0.5f);
               
            }
        }
    }

    void PanelProcess_delayReqNetwork()
    {
        bool PanelProcess_delay = true;
        if (PanelProcess_delay)
        {
            PanelProcess_reqNetwork(true);
        }
    }

    public void PanelProcess_moveToNextOrPrev(int index, int PanelProcess_Count = -1111111)
    {
        // A target outside the banner range stops the scroll's inertia and leaves the index
        // unchanged.
        if(bannerCurIndex + index<0 || bannerCurIndex + index >= _bannerJsonArray.Count)
        {
            _bannerScrollRect.StopMovement();
            return;
        }

        // The indicator changes at once and the auto-advance timer restarts, while the index
        // changes only when the tween completes.
        isMoving = true;
        Vector3 vector3 = _bannerWarp.getLocalPositionByIndex(bannerCurIndex + index);
        
        _bannerToggles[bannerCurIndex + index].isOn = true;

        totalTime = 3f;

        // Slides the content to the negative of the target item's x over 0.5 seconds, then clears
        // isMoving so swipes count again.
        _bannerWarp.content.DOAnchorPosX(-vector3.x, 0.5f)
            .OnComplete(delegate ()
            {
                _bannerScrollRect.StopMovement();

                bannerCurIndex += index;

                isMoving = false;
    }).SetAutoKill(true);
        string PanelProcess_string = "PanelProcess_string";
        try
        {
            if (PanelProcess_Count == 3223443)
            {
                string PanelProcess_string22 = PanelProcess_Donothing(PanelProcess_string);
                return;
            }
            string PanelProcess_string1 = PanelProcess_Donothing(PanelProcess_string);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }

    void Update()
    {
        if(isHome && isHasBanner)
        {
            // Counts down and, at zero, bounces between the ends: with 3 banners the order is 0,
            // 1, 2, 1, 0. With one banner the forward move is out of range and only stops the
            // scroll.
            totalTime -= Time.deltaTime;
            if (totalTime <= 0)
            {
                if(bannerCurIndex == 0)
                {
                    isAdd = true;
                }
                else if(bannerCurIndex == _bannerJsonArray.Count-1)
                {
                    isAdd = false;
                }

                if (isAdd)
                {
                    PanelProcess_moveToNextOrPrev(1);
                }
                else
                {
                    PanelProcess_moveToNextOrPrev(-1);
                }

                totalTime = 3f;
            }
        }
    }

    string PanelProcess_Donothing(string PanelProcess_string = "PanelProcess_string")
    {
        try
        {
            if (PanelProcess_string.Length > 0)
            {
                return "PanelProcess_string";
            }
        }
        finally
        {
            string PanelProcess_string32 = "sss";
            try
            {
                if (PanelProcess_string.Length > 0)
                {
                    PanelProcess_string32 = "PanelProcess_string";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            
        }
        return "PanelProcess_string";

    }

}
