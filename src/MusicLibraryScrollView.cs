/*
 * Renders a JSON list in a recycled UIWarpContent grid and opens a detail panel, sign-in or the
 * game when an item is tapped. InitData removes any previous grid and adds a fresh one laid out
 * for the page type: 0 gives three-column cards, any other value gives single-row score entries.
 * It then wires the callbacks: onItemInit attaches the tap handler, onInitializeItem fills a cell
 * from listData, and onValueChange asks for more data at the end. loadMoreData appends a page to
 * listData and updates the grid count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;
using SimpleJSON;

using BestHTTP;


public class MusicLibraryScrollView : MonoBehaviour
{

	/// <summary>
	/// Called from delayReqNetwork after scrolling reaches the end while items remain.
	/// </summary>
	public delegate void OnRequestMoreData();
	public OnRequestMoreData onRequestMoreData;
    public GameObject collectionsItemPrefab;
    public GameObject singleItemPrefab;
    public GameObject contentObj;
    /// <summary>
    /// Fired when a like request reports the item is no longer collected; CollectPanel reloads its
    /// lists on it.
    /// </summary>
    public CollectPanel.OnCollectCancel onCollectCancel;

    private UIWarpContent _uiWarpContent;
    /// <summary>
    /// The array given to InitData, held by reference, so loadMoreData also adds to the caller's
    /// array.
    /// </summary>
    private JSONArray listData;
    private int curType;

	public void InitData(int pageType, JSONArray _jsonArray,int totalCount)
    {
		// Re-initialising discards the old grid, its children, content size and position, so the
		// new list starts empty at the origin.
		if (_uiWarpContent != null) {
			GameObjectPanelExtend.destroy (_uiWarpContent);
			_uiWarpContent = null;
			GameObjectPanelExtend.removeAllChildren(contentObj);
			GameObjectPanelExtend.setContentSize (contentObj, new Vector2 (0, 0));
			GameObjectPanelExtend.setPosition (contentObj, new Vector2 (0, 0));
		}
		// Clears the shared flag so a pending load-more from the previous list does not block this
		// one.
		isLoading = false;
        curType = pageType;

        listData = _jsonArray;

        _uiWarpContent = gameObject.AddComponent<UIWarpContent>();
        if (curType == 0)
        { //收藏曲谱
            _uiWarpContent.arrangement = UIWarpContent.Arrangement.Vertical;
            // Three cards per row, each 200 wide with 45 between them; rows repeat every 240 + 20
            // = 260 px.
            _uiWarpContent.maxPerLine = 3;
            _uiWarpContent.cellWidth = 200;
            _uiWarpContent.cellHeight = 240;
            _uiWarpContent.isCenter = true;
            _uiWarpContent.cellWidthSpace = 45;
            _uiWarpContent.cellHeightSpace = 20;
            _uiWarpContent.paddingTop = 30;
            _uiWarpContent.paddingBottom = 30;
            _uiWarpContent.viewCount = 7;
            _uiWarpContent.goItemPrefab = collectionsItemPrefab;
            _uiWarpContent.scrollRect = gameObject.GetComponent<ScrollRect>();
            _uiWarpContent.content = contentObj.transform as RectTransform;
        }
        else  //收藏谱子
        {
            _uiWarpContent.arrangement = UIWarpContent.Arrangement.Vertical;
            // One 690 x 120 entry per row; rows repeat every 120 + 25 = 145 px.
            _uiWarpContent.maxPerLine = 1;
            _uiWarpContent.cellWidth = 690;
            _uiWarpContent.cellHeight = 120;
            _uiWarpContent.isCenter = true;
            _uiWarpContent.cellHeightSpace = 25;
            _uiWarpContent.paddingLeft = 30;
            _uiWarpContent.paddingTop = 30;
            _uiWarpContent.paddingBottom = 30;
            _uiWarpContent.viewCount = 11;
            _uiWarpContent.goItemPrefab = singleItemPrefab;
            _uiWarpContent.scrollRect = gameObject.GetComponent<ScrollRect>();
            _uiWarpContent.content = contentObj.transform as RectTransform;
        }

        // The tap handler parses the cell's name at tap time as an index into listData, so the
        // current name decides which item opens.
        _uiWarpContent.onItemInit = delegate (GameObject go )
        {
            
            ClickListener.Get(go, 0).onClick = delegate (GameObject obj)
            {

                string name = go.name;
                int index = int.Parse(name);
                string _id = listData[index]["_id"];

                if (curType == 0)
                //收藏曲谱详情
                {
                    PanelManager.Instance.ShowPanleWithAnim(UIName.CollectionsDetailPanel, null, _id);
                }
                else
                //收藏谱子详情
                {
                    // Scores need login. Logged-in Android users whose android_audio_delay is
                    // still -1 go through AudioDelayTestPanel first, which receives the URL and
                    // item JSON as parameter[0] and parameter[1].
                    if (!Singleton<UserHelper>.Instance.isLogin)
                    {
                        PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel);
                    }
                    else {
                        string ralvebexUrl = listData[index]["ralvebex"];
                        JSONNode jsonNode = listData[index];

                        if (PlatformUtil.isAndroid() && Singleton<ApplicationData>.Instance.android_audio_delay == -1)
                        {
                            PanelManager.Instance.ShowPanleWithAnim(UIName.AudioDelayTestPanel, null, ralvebexUrl, jsonNode);
                        }
                        else
                        {
                            // With a delay already stored, or off Android, the score downloads
                            // directly, as in AudioDelayTestPanel.showGame.
                            PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
                            FileUtil.downloadRalvebex(ralvebexUrl, delegate (APIRequest request, bool success, int code, string path)
                            {
                                PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                                if (success)
                                {
                                    Debug.Log("download ok " + path);
                                    AIGameEntrance.enterNotation(path, jsonNode);
                                }
                                else
                                {
                                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "曲谱下载失败！");
                                }
                            });
                        }

                    }


                }

            };

        };

        // Fills cell go from listData[index]. The VIP mark and the collect mark are each set on or
        // off explicitly, not only enabled.
        _uiWarpContent.onInitializeItem = delegate (GameObject go, int index)
        {
			
            var imageView = GameObjectPanelExtend.getChildByName(go, "Image/Image").GetComponent<Image>();
			GameObject hotMark = GameObjectPanelExtend.getChildByName(go, "Image/HotMark"); 
			GameObject newMark = GameObjectPanelExtend.getChildByName(go, "Image/NewMark"); 
			GameObject vipMark = GameObjectPanelExtend.getChildByName(go, "Image/VipMark");
			int is_vip = listData[index]["is_vip"].AsInt;
			if (is_vip == 0) { // 不是vip曲谱
				vipMark.SetActive (false);
			} else { // 是vip曲谱
				vipMark.SetActive (true);
			}
            
			string coverUrl = listData[index]["cover"];
			Singleton<ImageLoader>.Instance.LoadImage(coverUrl, imageView, false);

            if (curType == 0)
            {//收藏曲谱
                Text title = GameObjectPanelExtend.getChildByName(go, "Text").GetComponent<Text>();
                title.text = listData[index]["name"];
                

            }
            else {//收藏谱子
                Text author = GameObjectPanelExtend.getChildByName(go, "NameText").GetComponent<Text>();
                Text header = GameObjectPanelExtend.getChildByName(go, "TitleText").GetComponent<Text>();
                Text playcount = GameObjectPanelExtend.getChildByName(go, "PlayCountText").GetComponent<Text>();

                // In review mode the cover is hidden and both texts move to x = 0 to take its
                // space.
                if (Singleton<ApplicationData>.Instance.appleInReview)
                {
                    imageView.gameObject.SetActive(false);
                    author.gameObject.setPositionX(0);
                    header.gameObject.setPositionX(0);
                }
              

                header.text = listData[index]["name"];
                author.text = listData[index]["author"];

                playcount.text = listData[index]["hot"];
                // Label width is the preferred text width at size 24 plus 10; for example, 50 px
                // of text gives a 60 px label.
                float w = playcount.GetPreferredWidthFontSize(24) + 10;
                playcount.gameObject.setContentSizeX(w);


                GameObject collctObj = GameObjectPanelExtend.getChildByName(go, "Collct");
                GameObject collctMarkObj = GameObjectPanelExtend.getChildByName(go, "Collct/Image");
                bool isCollect = listData[index]["is_collected"].AsBool;

                if (isCollect)
                {
                    collctMarkObj.SetActive(true);
                }
                else {
                    collctMarkObj.SetActive(false);
                }

                // The handler captures this cell's index and is reassigned each time the cell is
                // filled. It sends like_type 1 with the item's _id, and the server's is_collected
                // reply sets the mark.
                ClickListener.Get(collctObj, 0).onClick = delegate (GameObject o)
                {
                    if (!Singleton<UserHelper>.Instance.isLogin)
                    {
                        PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel);
                    }
                    else {
                        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);

                        var parameters = new Dictionary<string, string>();
                        parameters ["like_type"] = (1).ToString();
                        parameters ["item_id"] = listData [index]["_id"];
                        APIRequest.Create(string.Empty)
                            .Send(HTTPMethods.Get, "like/like/", parameters, delegate (APIRequest request,
                                    bool success, string text) {
                                        PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                                        if (success) {
                                            
                                            JSONNode node = JSON.Parse (text);
                                                int error = node["error"].AsInt;
                                                if (error == 0) { // 获取成功
                                                    // 获取数据
                                                    PanelManager.Instance.ShowPanle(UIName.ToastPanel, gameObject, 0, (string)node["message"]);
                                                    // This replaces only the local copy; listData keeps
                                                    // its original is_collected value.
                                                    isCollect = node["data"]["is_collected"].AsBool;

                                                    if (isCollect)
                                                    {
                                                        collctMarkObj.SetActive(true);
                                                    }
                                                    else {
                                                        collctMarkObj.SetActive(false);

                                                       // Only an un-like raises onCollectCancel; a new like
                                                       // just shows the mark.
                                                       if(onCollectCancel!=null){
                                                            onCollectCancel();
                                                        } 

                                                    } 
                                                } 
                                            
                                    }
 
                                    });
                    }
                    
                };
            }

			


        };
		// Requests more only while fewer than totalCount items are loaded and none is pending,
		// once vt2.y reaches 0 or below. Example: with 20 of 50 items loaded, reaching the end
		// sets isLoading and calls delayReqNetwork 0.5 s later.
		_uiWarpContent.onValueChange = delegate(Vector2 vt2){
			if (listData.Count < totalCount && isLoading == false) {
				if (vt2.y <= 0) {
					Debug.Log("加载更多");
					isLoading = true;
                    Invoke("delayReqNetwork", 0.5f);
				}
			}
		};

        _uiWarpContent.Init(listData.Count);
    }

    private void delayReqNetwork() {
        onRequestMoreData();
    }

	/// <summary>
	/// Appends every element of the page, then gives the grid the new count and refreshes the
	/// visible cells.
	/// </summary>
	public void loadMoreData(JSONArray jsonArray){
        for (int i = 0; i < jsonArray.Count; i++) {
            listData.Add(jsonArray[i]);
        }

        _uiWarpContent.setDataCount(listData.Count);
        _uiWarpContent.refreshCurrentItem();
	}

	/// <summary>
	/// Static, so it is shared by every instance; it is set when a page is requested and reset by
	/// InitData.
	/// </summary>
	public static bool isLoading = false;

}
