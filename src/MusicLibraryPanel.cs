/*
 * Shows a paged list of scores, with an optional grid of collections above it and, on the home
 * page, a banner carousel that rotates by itself. Start sends the first "score/home" request. Each
 * reply either replaces the data and rebuilds the layout (initData, then initUI) or appends scores
 * (loadMore). The list's UIWarpContent calls back onInitializeItem and OnItemInit to fill and wire
 * cells, and OnValueChange to fetch the next page at the bottom. curPage, totalCount, isLoading
 * and curCategoryValue coordinate paging and tab switches. The banner state is shared by the drag
 * handler, moveToNextOrPrev and Update.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;
using DG.Tweening;

public class MusicLibraryPanel : MonoBehaviour {

	public Button searchButton;

    /// <summary>
    /// Sent as "type" with every request and passed on to the list panel from "More"; in review
    /// mode a value of 1 also changes the title text.
    /// </summary>
    public int pageType;

    /// <summary>
    /// Home mode forces the "recommend" category, reads banners, skips the category tabs and shifts
    /// the layout down by 420 units.
    /// </summary>
    public bool isHome;

    /// <summary>
    /// Category sent with each request; set from the first server category, then from tab clicks,
    /// and overwritten with "recommend" on home.
    /// </summary>
    private string curCategoryValue = string.Empty;

    public UIWarpContent uiWarpContent;
    public GameObject scrollContent;

    public GameObject compilationsObj;
    public GameObject scoresTitleObj;

    public GameObject bannerObj;

    public GameObject tabbarPanelObj;

    public Text titleText;

    /// <summary>
    /// Filled once by the first initData; while it is non-null the tab bar is not rebuilt.
    /// </summary>
    private JSONArray _categoriesArray;

    private JSONArray _collectionsArray;

    private JSONArray _scoresArray;

    /// <summary>
    /// Set by OnValueChange before the delayed request and cleared by the reply, so only one
    /// load-more is in flight.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// Incremented before a load-more, replaced by the page the server echoes back, and decremented
    /// again if a load-more request fails.
    /// </summary>
    private int curPage = 0;

    /// <summary>
    /// Server's total item count; OnValueChange stops asking for pages once _scoresArray reaches
    /// it.
    /// </summary>
    private int totalCount = 0;


    //banner 
    private JSONArray _bannerJsonArray;

    /// <summary>
    /// Banner swipe threshold in units. Start replaces this initial value with the panel width /
    /// 30, e.g. a 750-unit panel gives 25.
    /// </summary>
    private float moveOffset = Screen.width / 30;

    /// <summary>
    /// Width of the main scroll content, measured in initUI and used to turn the banner's
    /// normalized scroll x into a distance.
    /// </summary>
    private float scrollContentWidth;

    /// <summary>
    /// True while a banner tween runs; drag events then only record the position instead of
    /// starting another move.
    /// </summary>
    private bool isMoving = false;

    /// <summary>
    /// Banner scroll distance at the last tween or reset; swipes are measured from here.
    /// </summary>
    private float preScrollLocation = 0;

    private UIWarpContent _bannerWarp;

    private ScrollRect _bannerScrollRect;

    /// <summary>
    /// Banner currently shown; updated only when a tween completes, not when it starts.
    /// </summary>
    private int bannerCurIndex = 0;

    private Toggle[] _bannerToggles;

    /// <summary>
    /// Seconds left before the next automatic banner move; reset to 3 on every move.
    /// </summary>
    private float totalTime = 3f;

    /// <summary>
    /// Direction of automatic rotation, flipped at the first and last banner so the carousel goes
    /// back and forth.
    /// </summary>
    private bool isAdd = true;

    private bool isHasBanner = false;

	// Use this for initialization
	void Start () {
        // Overrides the field initializer so the threshold follows this panel's width rather than
        // the screen's.
        moveOffset = gameObject.getContentRectSize().x / 30;

		searchButton.onClick.AddListener(delegate {
			PanelManager.Instance.ShowPanleWithAnim(UIName.MusicLibrarySearchPanel,null);
		});

		reqNetwork();

        // In review mode the tab bar is hidden and the list moves up 100 units to take its place.
        if (Singleton<ApplicationData>.Instance.appleInReview)
        {
            if (tabbarPanelObj != null)
                tabbarPanelObj.SetActive(false);

            uiWarpContent.gameObject.setPositionOffsetTop(100f);

            if(pageType == 1)
            {
                titleText.text = "考级";
            } 
        }
	}

	/// <summary>
	/// Builds the type/category/page query. isLoadMore decides whether the reply is appended to the
	/// scores (true) or replaces all data and rebuilds the UI (false).
	/// </summary>
	private void reqNetwork(bool isLoadMore = false){
        if (isHome)
        {
            curCategoryValue = "recommend";
        }

		Dictionary<string, string> data = new Dictionary<string, string> ();
		data ["type"] = pageType.ToString();
		data ["category"] = curCategoryValue;
        data["page"] = curPage.ToString();

        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null,1);
        // isLoading is cleared on any reply, including failures, so a failed page can be requested
        // again. The toast is closed on any reply too.
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "score/home", data, (request, success, text) => {
            isLoading = false;

            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (success)
            {
                JSONNode jsonNode = JSON.Parse(text);
                int error = jsonNode["error"].AsInt;
                if (error == 0)
                {
                    // The server's paging values replace the local ones, so curPage follows the
                    // page actually returned.
                    totalCount = jsonNode["paging"]["total"].AsInt;
                    curPage = jsonNode["paging"]["page"].AsInt;
                    //初始化

                    if (isHome)
                    {
                        // Banners are read only on home; other pages leave _bannerJsonArray null.
                        _bannerJsonArray = jsonNode["data"]["banners"].AsArray;
                    } 

                    
                    if(isLoadMore)
                    {
                        loadMore(jsonNode);
                    }
                    else
                    {
                        initData(jsonNode);
                    }
                    
                }
            }
            else if (isLoadMore)
            {
                // Undoes the increment made in OnValueChange, so the next scroll to the bottom
                // asks for the same page again.
                curPage--;
            }
        }, null);
	}

    /// <summary>
    /// 加载更多数据
    /// </summary>
    /// <param name="jsonNode">Json node.</param>
    private void loadMore(JSONNode jsonNode)
    {
        // Appends to the array from the last initData, so a load-more must not run before a first
        // full load.
        JSONArray scoreArray = jsonNode["data"]["scores"].AsArray;
        foreach(JSONNode node in scoreArray)
        {
            _scoresArray.Add(node);
        }

        // The new count lets the list grow; refreshCurrentItem redraws the visible cells.
        uiWarpContent.setDataCount(_scoresArray.Count);
        uiWarpContent.refreshCurrentItem();
    }

	/// <summary>
	/// 初始化屏幕数据
	/// </summary>
	/// <param name="jsonNode"></param>
	private void initData(JSONNode jsonNode)
	{
		//初始化完成数据
		_collectionsArray = jsonNode["data"]["collections"].AsArray;

		// Replaces both arrays, so a tab switch starts the list over from the new reply.
		_scoresArray = jsonNode["data"]["scores"].AsArray;

        // Categories are built only on the first non-home load outside review mode; later loads
        // keep the existing tabs.
        if (!Singleton<ApplicationData>.Instance.appleInReview && _categoriesArray == null && !isHome)
        {
            _categoriesArray = jsonNode["data"]["categories"].AsArray;

            string[] categories = new string[_categoriesArray.Count];
            for (int i = 0; i < _categoriesArray.Count; i++)
            {
                categories[i] = _categoriesArray[i]["text"];
            }

            // The first category becomes current, so the next request is for the first tab.
            curCategoryValue = _categoriesArray[0]["value"];

            TabBar tabBar = gameObject.GetComponentInChildren<TabBar>();
            // A tab click scrolls the list back to the top, switches category, resets to page 0
            // and sends a full (not load-more) request, which rebuilds the list through initData
            // and initUI.
            tabBar.InitTabbar(categories, delegate (int index) {
                Debug.Log("tab click " + index);
                scrollContent.gameObject.setPositionY(0);
                curCategoryValue = _categoriesArray[index]["value"];
                curPage = 0;
                reqNetwork();
            });
        }
		//分类 没刷新就固定


		//初始化UI
		initUI ();

	}

	/// <summary>
	/// Sizes the header area from the number of collections. Example: home with 5 collections gives
	/// marginY -420, height 640, paddingTop 640+92+420 = 1152 and the scores title at y -640-12-420
	/// = -1072. Non-home with 2 collections gives height 340, paddingTop 432 and the title at -352.
	/// With no collections the title sits at marginY.
	/// </summary>
	private void initUI(){
        int compilationsheight = 0;

        int compilationsCount = _collectionsArray.Count;
        int marginY = 0;
        int titleMarginTop = 92;
        int titleMarginTop2 = 0;

        if(isHome)
        {
            marginY = -420;
        }
        if(compilationsCount == 0)
        {
            uiWarpContent.paddingTop = titleMarginTop + System.Math.Abs(marginY);
            titleMarginTop2 = marginY;
        }
        else if(compilationsCount < 4)
        {
            compilationsheight = 340;
            uiWarpContent.paddingTop = compilationsheight + titleMarginTop + System.Math.Abs(marginY);
            titleMarginTop2 = -compilationsheight - 12 + marginY;
        }
        else
        {
            compilationsheight = 640;
            uiWarpContent.paddingTop = compilationsheight + titleMarginTop + System.Math.Abs(marginY);
            titleMarginTop2 = -compilationsheight - 12 + marginY;
        }

		// The callbacks are set before Init so the first cells it creates are already filled and
		// wired.
		uiWarpContent.onInitializeItem = onInitializeItem;
		uiWarpContent.onItemInit = OnItemInit;
		uiWarpContent.onValueChange = OnValueChange;
		uiWarpContent.Init (_scoresArray.Count);

        // Home only, and only when the reply had at least one banner.
        if(isHome && _bannerJsonArray.Count > 0)
        {
            GameObject bannerClone = GameObject.Instantiate(bannerObj);
            bannerClone.layer = scrollContent.layer;
            bannerClone.transform.SetParent(scrollContent.transform, false);
            bannerClone.setPosition(new Vector2(0, 0));
            isHasBanner = true;
            // toggle

            GameObject toggleObj = bannerClone.getChildByName("ToggleGroup/0");

            Toggle frontToggole = toggleObj.GetComponent<Toggle>();

            // The first indicator toggle is shown only when there is more than one banner.
            if(_bannerJsonArray.Count > 1)
            {
                toggleObj.SetActive(true);
            }
            else
            {
                toggleObj.SetActive(false);
            }

            // Count - 1 clones are added next to the first toggle, e.g. 3 banners give 3 toggles.
            // They share its group so only one is on.
            for(int i = 0;i<_bannerJsonArray.Count - 1;i++)
            {
                GameObject clone = GameObject.Instantiate(toggleObj);
                clone.layer = toggleObj.layer;
                clone.transform.SetParent(toggleObj.getParent().transform, false);
                clone.SetActive(true);

                Toggle toggle = clone.GetComponent<Toggle>();
                toggle.group = frontToggole.group;
                toggle.isOn = false;

            }

            // moveToNextOrPrev indexes this array by banner position.
            _bannerToggles = bannerClone.GetComponentsInChildren<Toggle>();
            foreach(Toggle toggle in _bannerToggles)
            {
                toggle.transform.Find("Bg/mark").gameObject.AddComponent<ColorConfig>();
            }




            _bannerWarp = bannerClone.GetComponent<UIWarpContent>();
            _bannerScrollRect = bannerClone.GetComponent<ScrollRect>();

            _bannerWarp.viewCount = _bannerJsonArray.Count;
            _bannerWarp.isNotReuse = true;
            // Converts the normalized scroll x into a distance. A move past moveOffset from the
            // recorded position snaps to the next or previous banner. Example: width 750 and
            // threshold 25, scrolling from x 0 to 0.04 moves 30, so it goes to the next banner.
            // During a tween only the position is recorded, so the new baseline is where the
            // animation left it.
            _bannerWarp.onValueChange = delegate (Vector2 vector2)
            {
                if(!isMoving)
                {
                    float curScrollLocation = scrollContentWidth * vector2.x;

                    if(curScrollLocation - preScrollLocation > moveOffset)
                    {
                        moveToNextOrPrev(1);
                    } 
                    else if(curScrollLocation - preScrollLocation < -moveOffset)
                    {
                        moveToNextOrPrev(-1);
                    }
                }
                else
                {
                    preScrollLocation = scrollContentWidth * vector2.x;
                }
            };

            // Loads the banner image and wires the tap by banner_type. 0 opens "extra" as a URL, 1
            // does nothing, 2 opens the pay panel after the login check, and 3 opens the
            // collection whose id is "extra". Other values are ignored.
            _bannerWarp.onInitializeItem = delegate (GameObject go, int index)
            {
                Image image = go.GetComponent<Image>();
                Singleton<ImageLoader>.Instance.LoadImage(_bannerJsonArray[index]["img_url"], image);
                ClickListener.Get(go).onClick = delegate (GameObject obj)
                {
                    int type = _bannerJsonArray[index]["banner_type"].AsInt;

                    Debug.Log("banner " + index + "type =" + type);
                    switch(type)
                    {
                        case 0:
                        //webview
                        NativeBridgeHelper.OpenURL(_bannerJsonArray[index]["extra"], 0);

                        break;

                        case 1:
                        //html
                        break;

                        case 2:
                        if(UtilTools.checkLoginForAction())
                        {
                            PanelManager.Instance.ShowPanleWithAnim(UIName.PayPanel, null);
                        }
                        break;

                        case 3:
                        string _id = _bannerJsonArray[index]["extra"];
                        PanelManager.Instance.ShowPanleWithAnim(UIName.CollectionsDetailPanel, null, _id);
                        break;
                    }
                };


            };

            _bannerWarp.onItemInit = delegate (GameObject go)
            {
                // Each banner is as wide as this panel, matching cellWidth below, so one banner
                // fills the view.
                go.setContentSizeX(gameObject.getContentRectSize().x);
            };

            // Resets the swipe baseline before the banner scroll is initialized.
            preScrollLocation = 0;
            scrollContentWidth = scrollContent.getContentRectSize().x;
            _bannerWarp.cellWidth = gameObject.getContentRectSize().x;
            _bannerWarp.Init(_bannerJsonArray.Count);
        }




        // The title and collections blocks of the previous load are removed, so a tab switch does not pile them up.
        foreach (GameObject old in scrollContent.getChildren()) if (old.name == scoresTitleObj.name + "(Clone)" || old.name == compilationsObj.name + "(Clone)") GameObject.Destroy(old);
        // Placed at titleMarginTop2, just below the collections block or the banner space computed
        // above.
        GameObject scoresTitleClone = GameObject.Instantiate(scoresTitleObj);
        scoresTitleClone.layer = scrollContent.layer;
        scoresTitleClone.transform.SetParent(scrollContent.transform, false);
        scoresTitleClone.setPosition(new Vector2(0, titleMarginTop2));
        //判断是否有compilations
        if (compilationsheight != 0)
        {
            GameObject compilationsClone = GameObject.Instantiate(compilationsObj);
            compilationsClone.layer = scrollContent.layer;
            compilationsClone.transform.SetParent(scrollContent.transform, false);
            compilationsClone.setPosition(new Vector2(0, marginY));
            compilationsClone.setContentSizeY(compilationsheight);

            GameObject gridView = compilationsClone.getChildByName("GridView");

            GridLayoutGroup gridLayoutGroup  = gridView.GetComponent<GridLayoutGroup>();
            // With fewer than 3 collections the cells line up from the left with 30 units of
            // padding instead of being centered.
            if(_collectionsArray.Count < 3)
            {
                gridLayoutGroup.childAlignment = TextAnchor.UpperLeft;
                gridLayoutGroup.padding.left = 30;
            }
            else
            {
                gridLayoutGroup.childAlignment = TextAnchor.UpperCenter;
            }


            List<GameObject> gridViewChilds = gridView.getChildren();

            // The grid's cells come from the template; cells past the collection count are hidden.
            // Taps parse the cell's name as the index, so cells must be named "0", "1" and so on.
            for(int index = 0; index<gridViewChilds.Count; index++)
            {
                GameObject gridCell = gridViewChilds[index];

                if (index >= compilationsCount)
                {
                    //隐藏
                    gridCell.SetActive(false);
                }
                else
                {

                    gridCell.SetActive(true);


                    Text titleText = gridCell.getChildByName("Text").GetComponent<Text>();
                    titleText.text = _collectionsArray[index]["name"];

                    Image cellImage = gridCell.getChildByName("Image/Image").GetComponent<Image>();

                    GameObject hotMarkCell = gridCell.getChildByName("Image/HotMark");
                    GameObject newMarkCell = gridCell.getChildByName("Image/NewMark");

                    GameObject vipMarkCell = gridCell.getChildByName("Image/VipMark");

                    int cell_isVip = _collectionsArray[index]["is_vip"].AsInt;

                    if(cell_isVip == 0)
                    {
                        vipMarkCell.SetActive(false);
                    } 
                    else
                    {
                        vipMarkCell.SetActive(true);
                    }

                    string url = _collectionsArray[index]["cover"];

                    Singleton<ImageLoader>.Instance.LoadImage(url, cellImage);

                    ClickListener.Get(gridCell).onClick = delegate (GameObject obj)
                    {
                        int i = int.Parse(obj.name);

                        string id = _collectionsArray[i]["_id"];

                        Debug.Log("id----------" + id);

						PanelManager.Instance.ShowPanleWithAnim(UIName.CollectionsDetailPanel, null, id);
                    };
                }

            }


            //查看更多
            GameObject moreObj = compilationsClone.getChildByName("Title/More");

            // The "More" link is shown only with 6 or more collections. It opens the list panel
            // for this pageType and the current category.
            if(_collectionsArray.Count < 6)
            {
                moreObj.SetActive(false);
            }
            else
            {
                ClickListener.Get(moreObj).onClick = delegate (GameObject go) {
                PanelManager.Instance.ShowPanleWithAnim(UIName.MusicLibraryListPanel, null, 0, pageType, curCategoryValue);
                };
            }
            
        }
        else
        {
            // With no collections the divider line in the scores title is hidden.
            scoresTitleClone.getChildByName("Line").SetActive(false);
        }

	}

	/// <summary>
	/// Wires a list cell's tap. The data index is parsed from the cell's name when tapped, not
	/// captured here. Signed-out users get the sign-in panel. On Android, an unmeasured audio delay
	/// (-1) opens the delay test first. Otherwise the ralvebex file is downloaded and the notation
	/// screen opens, or a failure toast is shown.
	/// </summary>
	public void OnItemInit (GameObject go)
	{
		ClickListener.Get (go).onClick = delegate (GameObject o) {
            int i = int.Parse(go.name);
            string ralvebexUrl = _scoresArray[i]["ralvebex"];

            JSONNode node = _scoresArray[i];

            if (!Singleton<UserHelper>.Instance.isLogin)
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel, null);
                return;
            }

            if (PlatformUtil.isAndroid() && Singleton<ApplicationData>.Instance.android_audio_delay == -1)
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.AudioDelayTestPanel, null, ralvebexUrl, node);
                return;
            }

            PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
            FileUtil.downloadRalvebex(ralvebexUrl, (request, success, code, path) => {
                PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                if (success)
                {
                    Debug.Log("download ok " + path);
                    //toast & jump
                    AIGameEntrance.enterNotation(path, node);
                }
                else
                { 
                    PanelManager.Instance.ShowPanle(UIName.ToastPanel,null,0,"曲谱下载失败！");
                }
            });
        };

	}

    /// <summary>
    /// Fills a cell from _scoresArray[index]. It runs again whenever the cell is given a new index,
    /// so every field and the collect handler are reset each time.
    /// </summary>
    public void onInitializeItem(GameObject go, int index)
    {

        Text nameText = go.getChildByName("NameText").GetComponent<Text>();
        Text titleText = go.getChildByName("TitleText").GetComponent<Text>();
        Text playCountText = go.getChildByName("PlayCountText").GetComponent<Text>();

        Image cellImage = go.getChildByName("Image/Image").GetComponent<Image>();

        GameObject hotMarkCell = go.getChildByName("Image/HotMark");
        GameObject newMarkCell = go.getChildByName("Image/NewMark");

        GameObject vipMarkCell = go.getChildByName("Image/VipMark");

        int cell_isVip = _scoresArray[index]["is_vip"].AsInt;

        if (cell_isVip == 0)
        {
            vipMarkCell.SetActive(false);
        }
        else
        {
            vipMarkCell.SetActive(true);
        }

        string url = _scoresArray[index]["cover"];

        Singleton<ImageLoader>.Instance.LoadImage(url, cellImage);

        titleText.text = _scoresArray[index]["name"];
        nameText.text = _scoresArray[index]["author"];

        playCountText.text = _scoresArray[index]["hot"];

       // Fits the play count label to its text: preferred width at font size 24 plus 10 units.
       float width = TextPanelExtend.GetPreferredWidthFontSize(playCountText, 24) + 10;
       playCountText.gameObject.setContentSizeX(width);

        //判断是否收藏
        GameObject collectionObj = go.getChildByName("Collct");
        GameObject collectMarkObj = go.getChildByName("Collct/Image");

        bool isCollect = _scoresArray[index]["is_collected"].AsBool;

        if(isCollect)
        {
            collectMarkObj.SetActive(true);
        }
		else
        {
            collectMarkObj.SetActive(false);
        }

        // Toggles the like on the server (like_type 1 and the score's _id). On error 0 it shows
        // the server message and sets the mark from the returned is_collected, not by flipping the
        // local value. _scoresArray itself is not updated.
        ClickListener.Get(collectionObj).onClick = delegate (GameObject o)
        {
            if (!Singleton<UserHelper>.Instance.isLogin)
            {
                PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel, null);
                return;
            }

            PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);

            Dictionary<string, string> data = new Dictionary<string, string>();
            data["like_type"] = 1.ToString();
            data["item_id"] = _scoresArray[index]["_id"];

            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "like/like/", data, (request, success, text) => {
                PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                if (success)
                {
                    JSONNode jsonNode = JSON.Parse(text);
                    int error = jsonNode["error"].AsInt;
                    if (error == 0)
                    {
                        PanelManager.Instance.ShowPanle(UIName.ToastPanel, gameObject, 0, (string)jsonNode["message"]);

                        isCollect = jsonNode["data"]["is_collected"].AsBool;

                        if (isCollect)
                        {
                            collectMarkObj.SetActive(true);
                        }
                        else
                        {
                            collectMarkObj.SetActive(false);
                        }
                    }

                }
            }, null);
        };
    }

    //fresh
    private void OnValueChange(Vector2 vector2)
    {
        // Requests the next page only while fewer scores are loaded than the total, none is
        // loading and the list is at or past the bottom (y <= 0). Example: 20 of 45 loaded asks
        // for page 1.
        if (_scoresArray.Count < totalCount)
        {
            if (!isLoading)
            {
                if(vector2.y <= 0)
                {
                    Debug.Log("加载更多");
                    isLoading = true;
                    // The page and the flag change at once; the request itself goes out 0.5 s
                    // later through delayReqNetwork.
                    curPage++;

                    this.Invoke("delayReqNetwork", 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks load-more.
    /// </summary>
    private void delayReqNetwork()
    {
        reqNetwork(true);
    }



    #region banner

    /// <summary>
    /// index is a step (+1 or -1), not a position. A step outside the banner range only stops
    /// scroll momentum. Otherwise the indicator switches at once, the content tweens in 0.5 s to
    /// the target cell, and bannerCurIndex advances when the tween completes. Resetting totalTime
    /// delays the next automatic move by 3 s after a manual swipe.
    /// </summary>
    public void moveToNextOrPrev(int index)
    {
        if (bannerCurIndex + index < 0 || bannerCurIndex + index >= _bannerJsonArray.Count)
        {
            _bannerScrollRect.StopMovement();
        }
        else
        {
            isMoving = true;

            Vector3 vec = _bannerWarp.getLocalPositionByIndex(bannerCurIndex + index);

            _bannerToggles[bannerCurIndex + index].isOn = true;

            totalTime = 3f;
            _bannerWarp.content.DOAnchorPosX(-vec.x, 0.5f).OnComplete(delegate ()
            {
                _bannerScrollRect.StopMovement();
                this.bannerCurIndex += index;
                isMoving = false;
            }).SetAutoKill(true);
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Every 3 seconds the home banner moves one step, reversing at the ends. With 3 banners it
        // goes 0, 1, 2, 1, 0. With one banner the step is out of range and nothing moves.
        if (isHome)
        {
            if (isHasBanner)
            {
                totalTime -= Time.deltaTime;
                if (totalTime <= 0)
                {
					if(bannerCurIndex == 0){
						isAdd = true;
					} else if(bannerCurIndex == (_bannerJsonArray.Count - 1)){
						isAdd = false;
					}

					if(isAdd){
						moveToNextOrPrev(1);
					} else {
                        moveToNextOrPrev(-1);
                    }

                    totalTime = 3f;

                }
            }
        }
    }
    #endregion
}
