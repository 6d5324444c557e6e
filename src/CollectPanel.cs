/*
 * Shows the user's liked items in two tabs that share one MusicLibraryScrollView. reqData fetches
 * the "like" endpoint and caches both the collection and score arrays. Switching tabs only
 * re-renders from these cached arrays. The scroll view's onCollectCancel calls reqData again, so
 * un-liking a score reloads both lists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BestHTTP;
using SimpleJSON;
public class CollectPanel : MonoBehaviour
{

	public ToggleGroup toggleGroup;
	public Button backButton;
	public MusicLibraryScrollView scrollView;

	/// <summary>
	/// 0 selects the collection array and any other value selects the score array; the starting
	/// value of 1 means the first response draws the scores.
	/// </summary>
	private int curType = 1;

	private JSONArray _collectionArray;
	private JSONArray _scoreArray;
    private static UnityAction gp;
    void Start()
	{
		backButton.onClick.AddListener(()=>{
            PanelManager.Instance.ClosePanelWidthAnim(UIName.CollectPanel);
		});

		reqData();
        


        var toggles = toggleGroup.GetComponentsInChildren<Toggle>();

		// Each toggle's GameObject name must parse as an integer, and it becomes curType; for
		// example, a toggle named "0" shows the collection tab.
		foreach (var t in toggles) {
			t.onValueChanged.AddListener(delegate (bool isOn) {
				GameObject go = t.gameObject;

				Text name = go.getChildByName("Text").GetComponent<Text>();

				if (isOn)
				{
					name.color = ColorConfig.GetColor(255);

                    curType = int.Parse(go.name);
                    // Before the first response the arrays are null and nothing is drawn; reqData
                    // draws the current tab when it returns.
                    if (curType == 0) {
                        if (_collectionArray != null) {
                            scrollView.InitData(curType, _collectionArray, _collectionArray.Count);
                        }
                       
                    } else {

                        if (_scoreArray != null)
                        {
                            scrollView.InitData(curType, _scoreArray, _scoreArray.Count);
                        }
                    }
				}
				else
				{
					name.color = Color.gray;
				}
                
                    
			});
		}

        scrollView.onCollectCancel = delegate ()
        {
           reqData(); 
        };

        

    }

    

    /// <summary>
    /// Shows a blocking toast, requests the like list, and closes the toast on any outcome. Only
    /// error 0 replaces the arrays and redraws the current tab.
    /// </summary>
    void reqData() {
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
        APIRequest.Create(string.Empty)
                .Send(HTTPMethods.Get, "like", null, delegate (APIRequest request,
                        bool success, string text) {
                            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                            if (success) {
                                JSONNode node = JSON.Parse(text);
                                int error = node["error"].AsInt;
                                if (error == 0) { // 获取成功
                                                  // 获取数据

                                    _collectionArray = node["data"]["collection"].AsArray;
                                    _scoreArray = node["data"]["score"].AsArray;


                                    Debug.Log(" collection length =" + _collectionArray.Count);
                                    Debug.Log(" _scoreArray length =" + _scoreArray.Count);
                                    Debug.Log(" curType=" + curType);
                                    if (curType == 0)
                                    {
                                        if (_collectionArray != null)
                                        {
                                            // totalCount is passed as the array length, so
                                            // listData.Count < totalCount is false and no further
                                            // page is requested.
                                            scrollView.InitData(curType, _collectionArray, _collectionArray.Count);
                                        }
                                    }
                                    else
                                    {

                                        if (_scoreArray != null)
                                        {
                                            scrollView.InitData(curType, _scoreArray, _scoreArray.Count);
                                        }
                                    }
                                }
                            }
                }
                    );
    }

    /// <summary>
    /// Signature used for MusicLibraryScrollView.onCollectCancel.
    /// </summary>
    public delegate void OnCollectCancel();
}
