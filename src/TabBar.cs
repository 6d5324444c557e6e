/*
 * Lays out a horizontal row of text tabs from a string array and tracks which one is selected.
 * Each label is measured at font size 26, widened by tabPadding and separated by tabSpace, and the
 * content object is sized to the total. The textObj template itself becomes tab 0, and clones kept
 * in tabList become the others, reused on later calls. A click recolours the tabs, slides
 * checkMark to the clicked tab and passes the tab's index, parsed from its object name, to the
 * callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class TabBar : MonoBehaviour {
	/// <summary>
	/// 父级对象
	/// </summary>
	public GameObject contentGameObject;
	/// <summary>
	/// 横轴偏移量
	/// </summary>
	public int tabSpace = 30;
	/// <summary>
	/// 切换回调事件
	/// </summary>
	public OnTabValueChange onTabValueChange;

	public float tabPadding = 80f;

	/// <summary>
	/// tab文本对象
	/// </summary>
	public GameObject textObj;

	/// <summary>
	/// 选中对象
	/// </summary>
	public GameObject checkMark;
	/// <summary>
	/// tab字符串数组
	/// </summary>
	string[] tabArr;
	/// <summary>
	/// 当前选择的对象
	/// </summary>
	private Text currCheckedTab;
	/// <summary>
	/// tab对象列表
	/// </summary>
	private List<GameObject> tabList;
	/// <summary>
	/// 是否居中
	/// </summary>
	public bool isCenter;

	public int marginLeft;

	private Color redTab;
	/// <summary>
	/// redTab is set here, so InitTabbar must run after Awake or tab 0 gets an unset colour.
	/// </summary>
	public void Awake() {
		redTab = ColorConfig.GetColor (255);
	}

	//初始化选项卡
	public void InitTabbar(string[] data, TabBar.OnTabValueChange onTabValueChange) {
		if (data != null && data.Length > 0) {
			// All children are hidden first, so clones left over from a longer earlier array stay
			// hidden; only the tabs used are switched back on.
			List<GameObject> list = contentGameObject.getChildren ();
            foreach (GameObject go in list) {
				go.SetActive(false);
			}
			tabArr = data;
			this.onTabValueChange = onTabValueChange;
			InitUI ();
		}
	}

	private void InitUI() {
		checkMark.SetActive (true);
		textObj.SetActive (true);
		if (tabList == null) {
			tabList = new List<GameObject> ();
		}
		float allWidth = 0f;
		float boxWidth = gameObject.getContentRectSize ().x;
		float posX = 0f;
		float boxX = 0f;

		float itemWidth = 0f;
		Text tempText = textObj.GetComponent<Text> ();
		foreach (string str in tabArr) {
			tempText.text = str;
			allWidth +=  tempText.GetPreferredWidthFontSize (26) + tabPadding + tabSpace;
		}
		tempText.text = tabArr [0];
		itemWidth = tempText.GetPreferredWidthFontSize (26) + tabPadding;
		// Example: labels 50 and 70 wide give (130+30)+(150+30)-30 = 310, since there is no gap
		// after the last tab.
		allWidth -= tabSpace;
		contentGameObject.gameObject.setContentSizeX (allWidth);
		if (isCenter) {
			// Centre of tab 0. With boxWidth 500 and the numbers above: (500-310)/2 + 65 = 160.
			posX = (boxWidth - allWidth) / 2 + itemWidth / 2;
		} else {
			tempText.text = tabArr [0];
			itemWidth = tempText.GetPreferredWidthFontSize (26) + tabPadding;
			posX = marginLeft;
		}
		tempText.name = "0";
		tempText.color = redTab;
		currCheckedTab = tempText;
		textObj.setPositionX (posX);
		textObj.setContentSizeX (itemWidth);
		checkMark.setContentSizeX (itemWidth - tabPadding);
		checkMark.setPositionX (posX);
		ClickListener.Get (textObj, 0f).onClick = OnTabClick;
		// Right edge of tab 0 plus one gap: 65+30+160 = 255, so tab 1's centre is 255+75 = 330.
		boxX = itemWidth / 2 + tabSpace + posX;
		for (int i = 1; i < tabArr.Length; i++) {
			GameObject temp = null;
			// Tab i reuses clone i-1, because tab 0 is textObj itself.
			if (tabList.Count > i - 1) {
				temp = tabList [i - 1];
				temp.SetActive (true);
			} else {
				temp = Instantiate (textObj);
				tabList.Add (temp);
			}
			tempText = temp.GetComponent<Text> ();
			tempText.text = tabArr [i];
			tempText.color = Color.black;
			temp.name = i.ToString();
			itemWidth = tempText.GetPreferredWidthFontSize (26) + tabPadding;
			temp.setPositionX (boxX + itemWidth / 2);
			temp.setContentSizeX (itemWidth);
			temp.layer = textObj.gameObject.layer;
			temp.transform.SetParent (contentGameObject.transform, false);
			boxX += itemWidth + tabSpace;
			ClickListener.Get (temp, 0f).onClick = OnTabClick;
		}
	}

	/// <summary>
	/// tab按钮按击事件
	/// </summary>
	/// <param name="go">Go.</param>
	void OnTabClick(GameObject go) {
		currCheckedTab.color = Color.black;
		Text txt = go.GetComponent<Text> ();
		txt.color = redTab;
		currCheckedTab = txt;

		Vector2 pos = go.getPosition ();
		RectTransform rec = checkMark.transform as RectTransform;
		rec.DOAnchorPos (pos, 0.3f, false);
		checkMark.setContentSizeX (go.getContentSize ().x - tabPadding);
		// Relies on the object names set to the tab index during layout.
		onTabValueChange (int.Parse (go.name));
	}

	/// <summary>
	/// tab事件回调函数
	/// </summary>
	/// <param name="index">当前切换下标</param>
	public delegate void OnTabValueChange (int index);
}
