/*
 * A pooled list row. Setting Index places the row through its UIWarpContent, renames it, sets its
 * height from InfoList when differItem is on, then hands it to onInitializeItem. WarpContent must
 * be assigned before Index.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
[DisallowMultipleComponent]
public class UIWarpContentItem : MonoBehaviour
{
	private int index;
	private UIWarpContent warpContent;
	void OnDestroy ()
	{
		warpContent = null;
	}
	void Awake ()
	{
		if (Singleton<ApplicationData>.Instance.appleInReview) {
			GameObject go = gameObject.getChildByName ("Collct");
			if (go != null) {
				go.SetActive (false);
			}
		}
	}

	public UIWarpContent WarpContent {
		set {
			this.warpContent = value;
		}
	}

	public int Index {
		get {
			return index;
		}
		set {
			index = value;
			this.transform.localPosition = warpContent.getLocalPositionByIndex(index);
			// Zero-pads single digits: 7 becomes "07", 12 stays "12".
			gameObject.name = index < 10 ? "0" + index : string.Empty + index;
			// A negative index still moves the row but skips resizing and initialisation.
			if (warpContent.onInitializeItem != null && index >= 0) {  
				if (warpContent.differItem) {
					RectTransform rect = this.gameObject.transform as RectTransform;
					rect.sizeDelta = new Vector2 (rect.sizeDelta.x, warpContent.InfoList [index].Height);
				}
				warpContent.onInitializeItem (gameObject, index);
			}
		}
	}
}
