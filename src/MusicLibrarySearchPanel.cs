/*
 * Search panel for collections or scores. Start loads the hot keywords and wires the cancel
 * button, the input field, the type toggles and the scroll view's load-more. Hot keywords are laid
 * out as wrapping chips. Tapping a chip or submitting text calls reqSearch, which hides the chips
 * and queries "score/search" for the current type and page. A page-0 reply initializes the scroll
 * view and later pages append to it.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class MusicLibrarySearchPanel : MonoBehaviour
{

	public Button cancelButton;

	public Button deleteButton;
	//Toggle group
	public ToggleGroup toggleGroup;

	public InputField inputField;

	public GameObject keywordPanelObj;

	public GameObject keywordObj;

	public Text keywordText;

	public MusicLibraryScrollView scrollView;

	private int curType = 1; //0 collections 1 scores

	private JSONArray collectionsKeywordArray;

	private JSONArray scoresKeywordArray;

	/// <summary>
	/// Set to 0 for each new search, incremented by the scroll view's load-more and replaced by the
	/// page the server returns.
	/// </summary>
	private int curPage = 0;

	/// <summary>
	/// Last searched text, reused when the scroll view asks for more.
	/// </summary>
	private string curSearchWord;

	void OnEnable(){
        NativeBridgeHelper.ActiveWindow_IOS();
	}

	void Start()
	{
		loadHotSearch();
		cancelButton.onClick.AddListener(delegate
		{
			PanelManager.Instance.ClosePanelWidthAnim(UIName.MusicLibrarySearchPanel);
		});

		inputField.onEndEdit.AddListener(delegate (string text)
			{
				Debug.Log("search " + text);
				// Empty input is ignored, so the hot keywords stay visible.
				if(string.IsNullOrEmpty(text))
				{
					return;
				}
				else
				{
					curPage = 0;
					reqSearch(text);
				}
			});
		
		Toggle[] toggles = toggleGroup.GetComponentsInChildren<Toggle>();
		foreach (Toggle toggle in toggles)
		{
			toggle.onValueChanged.AddListener(delegate (bool isOn)
			{
				GameObject parent = toggle.gameObject;
				Text toggleName = parent.getChildByName("Text").GetComponent<Text>();

				if (isOn)
				{
					scrollView.gameObject.SetActive(false);
					toggleName.color = ColorConfig.GetColor();
					// The type comes from the toggle's object name, so the toggles must be named
					// "0" and "1". With no input, the new type's hot keywords are shown. Otherwise
					// the current text is searched again from page 0.
					curType = int.Parse(parent.name);

					string inputText = inputField.text;
					if(string.IsNullOrEmpty(inputText))
					{
						if(curType == 0)
						{
							loadHotKeyword(collectionsKeywordArray);
						}
						else
						{
							loadHotKeyword(scoresKeywordArray);
						}
					}
					else
					{
						curPage = 0;
						reqSearch(inputField.text);
					}

					//切换事件了

				}
				else
				{
					toggleName.color = Color.gray;
				}
			});
		}

		// Asks for the next page of the last search.
		scrollView.onRequestMoreData = delegate ()
		{
			curPage++;
			reqSearch(curSearchWord, true);
		};
	}

	/// <summary>
	/// Rebuilds the keyword chips for one type. Chips named "1" to childCount-2 are removed first,
	/// e.g. 5 children removes "1", "2" and "3". A null array leaves only the hidden template.
	/// </summary>
	private void loadHotKeyword(JSONArray jsonArray)
	{
		//重设界面大小
		keywordPanelObj.SetActive(true);

		int childCount = keywordPanelObj.getChildrenCount();

		//最小是两个 一个默认 和一个预备 最少我摧毁一个
		if(childCount > 2)
		{
			//摧毁到剩余一个
			for(int i = 1; i < (childCount - 1); i++) 
			{
				keywordPanelObj.removeChildByName(i.ToString());
			}
		}

		GameObject keywordChild = keywordPanelObj.getChildByName("0");
		keywordObj = keywordChild;

		keywordChild.SetActive(false);

		// Flow layout: a chip is its text's preferred width at size 26 plus 30. x advances by
		// width + 20, and a chip that would pass the panel width starts a new row 70 units lower.
		// Example: panel 600, 200-unit chips go at x 0, 220, then at x 0 on the second row,
		// because 440 + 200 > 600.
		float panelWidth = keywordPanelObj.getContentRectSize().x;

		float cellWidth = 0;
		float totalCellWidth = 0;
		float curRow = 0;

		float spacingX = 20;
		float spacingY = 30;

		float cellHeight = 40;

		for (int i = 0;jsonArray != null && i<jsonArray.Count;i++)
		{
			string keyWord = jsonArray[i]["text"];

			//设置名称并赋值到scrollview
			if (i==0)
			{
				keywordObj.SetActive(true);

				keywordText.text = keyWord;

				cellWidth = TextPanelExtend.GetPreferredWidthFontSize(keywordText,26) + 30;
                keywordObj.setContentSizeX(cellWidth);
                keywordObj.name = "0";

				//绑定点击！
				ClickListener.Get(keywordObj).onClick = onKeywordClick;

				totalCellWidth = cellWidth + spacingX;
			}
			else
			{
				GameObject keywordChildClone = GameObject.Instantiate(keywordObj);
				keywordChildClone.layer = keywordObj.layer;
				keywordChildClone.transform.SetParent(keywordPanelObj.transform, false);

				Text cloneText = keywordChildClone.getChildByName("Text").GetComponent<Text>();

				cloneText.text = keyWord;

				cellWidth = TextPanelExtend.GetPreferredWidthFontSize(cloneText,26) + 30;

				keywordChildClone.setContentSizeX(cellWidth);
				// onKeywordClick uses the name as the index into the keyword array.
				keywordChildClone.name = i.ToString();

                //绑定点击！
                ClickListener.Get(keywordChildClone).onClick = onKeywordClick;

                if (totalCellWidth + cellWidth > panelWidth)
				{
					totalCellWidth = 0;
					curRow = curRow + cellHeight + spacingY;
					keywordChildClone.setPosition(new Vector2(totalCellWidth, -curRow));
					totalCellWidth = cellWidth + spacingX;
				}
				else
				{
					keywordChildClone.setPosition(new Vector2(totalCellWidth, -curRow));
					totalCellWidth += cellWidth + spacingX;
				}
			}
		}
	}

	private void loadHotSearch()
	{
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "hot/search/" , null, (request, success, text) => {
            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (success)
            {
                JSONNode jsonNode = JSON.Parse(text);
                int error = jsonNode["error"].AsInt;
                if (error == 0)
                {
                    collectionsKeywordArray = jsonNode["data"]["collections"].AsArray;
                    scoresKeywordArray = jsonNode["data"]["scores"].AsArray;

                    if (curType == 0)
                    {
                        loadHotKeyword(collectionsKeywordArray);
                    }
                    else
                    {
                        loadHotKeyword(scoresKeywordArray);
                    }
                }

            }
        }, null);
	}

	/// <summary>
	/// Runs a search, or loads the next page when called from the scroll view.
	/// </summary>
	private void reqSearch(string str, bool isLoadMore = false)
	{
		keywordPanelObj.SetActive(false);

        curSearchWord = str;

		Dictionary<string,string> data = new Dictionary<string, string>();
		data["text"] = str;

        if (curType == 0)
        {
            data["score_type"] = "collections";
        }
        else
        {
            data["score_type"] = "scores";
        }
        data["page"] = curPage.ToString();

        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "score/search", data, (request, success, text) => {
            // The scroll view's static loading flag is cleared on any reply, so a failed page can
            // be asked for again.
            MusicLibraryScrollView.isLoading = false;
            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (success)
            {
                JSONNode jsonNode = JSON.Parse(text);
                int error = jsonNode["error"].AsInt;
                if (error == 0)
                {
                    JSONArray searchArray = jsonNode["data"].AsArray;

                    int total = jsonNode["paging"]["total"].AsInt;
                    curPage = jsonNode["paging"]["page"].AsInt;
                    int size = jsonNode["paging"]["size"].AsInt;
                    // The page echoed by the server decides the path: above 0 appends, 0 shows the
                    // scroll view and resets it with the total.
                    if (curPage > 0)
                    {
                        scrollView.loadMoreData(searchArray);
                    }
                    else
                    {
                        scrollView.gameObject.SetActive(true);
                        scrollView.InitData(curType, searchArray, total);

                    }
                }

            }
        }, null);




	}

	/// <summary>
	/// Takes the chip's index from its name, picks the keyword from the current type's array, shows
	/// it in the input and searches from page 0.
	/// </summary>
	private void onKeywordClick(GameObject go)
	{
		int i = int.Parse(go.name);

		Debug.Log(" onKeywordClick " + i);

		string str = string.Empty;
		if(curType == 0)
		{
			str = collectionsKeywordArray[i]["text"];
		}
		else
		{
			str = scoresKeywordArray[i]["text"];
		}

        curPage = 0;
		inputField.text = str;
		reqSearch(str);
	}
}
