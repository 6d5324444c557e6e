/*
 * Shows a scrolling list of tracks in which each row toggles that track's playback and visibility.
 * showWithData stores the caller's array and two callbacks. It sets up the list on the first call
 * and only resizes and refreshes it on later calls. Rows are filled from the array by index, and
 * their buttons flip the flag in that same array before reporting the change through the matching
 * callback. Visibility toggles are limited so that one or two tracks stay shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class MNTrackPanel : MonoBehaviour {

    public delegate void TrackSettingCallback(int index, bool isOn);

    public UIWarpContent warpContent;

    /// <summary>
    /// Holds the caller's array itself, so toggles write into the caller's elements.
    /// </summary>
    TrackSettings[] _trackSettingsArr;

    TrackSettingCallback _playStatusCallback;
    TrackSettingCallback _showStatusCallback;

    /// <summary>
    /// Ensures the handlers are bound and Init runs only once; later calls change the count and
    /// redraw.
    /// </summary>
    bool _scrollWarpInitialized = false;

    public void showWithData(TrackSettings[] trackSettingsArr, TrackSettingCallback playStatusCallback, TrackSettingCallback showStatusCallback) {
        gameObject.SetActive(true);
        _trackSettingsArr = trackSettingsArr;
        _playStatusCallback = playStatusCallback;
        _showStatusCallback = showStatusCallback;
        if (_scrollWarpInitialized) {
            warpContent.setDataCount(trackSettingsArr.Length);
            warpContent.refresh();
        } else {
            warpContent.onItemInit = this.OnItemInit;
            warpContent.onInitializeItem = this.OnInitializeItem;
            warpContent.Init(trackSettingsArr.Length);
            _scrollWarpInitialized = true;
        }
    }

    void OnInitializeItem(GameObject go, int dataIndex) {
        // The row's name stores its data index, which the button handlers parse on each click, so
        // a reused row acts on the track it now shows.
        go.name = dataIndex.ToString();
		GameObjectPanelExtend.getChildByName(go, "Text").GetComponent<Text>().text = _trackSettingsArr[dataIndex].instrumentName + " - " + _trackSettingsArr[dataIndex].trackName;
		GameObjectPanelExtend.getChildByName(go, "PlayButton/Text").GetComponent<Text>().text = _trackSettingsArr[dataIndex].isPlay ? "播放" : "非播放";
		GameObjectPanelExtend.getChildByName(go, "ShowButton/Text").GetComponent<Text>().text = _trackSettingsArr[dataIndex].isShow ? "显示" : "非显示";
	}

    void OnItemInit(GameObject go) {
        // Handlers belong to the row object rather than to a track; the index is read from go.name
        // at click time.
        ClickListener.Get(GameObjectPanelExtend.getChildByName(go, "PlayButton"), 0).onClick = delegate (GameObject o) {
            int index = int.Parse(go.name);
			_trackSettingsArr[index].isPlay = !_trackSettingsArr[index].isPlay;
			_playStatusCallback(index, _trackSettingsArr[index].isPlay);
			GameObjectPanelExtend.getChildByName(go, "PlayButton/Text").GetComponent<Text>().text = _trackSettingsArr[index].isPlay ? "播放" : "非播放";
		};
        ClickListener.Get(GameObjectPanelExtend.getChildByName(go, "ShowButton"), 0).onClick = delegate (GameObject o) {
            int index = int.Parse(go.name);
			int trackCount = _trackSettingsArr.Length;
			int showTrackCount = 0;
			// The count can stop early: once two shown tracks are seen and the clicked track is
			// hidden, turning on a third is refused. For example, with A and B shown and C
			// clicked, the count reaches 2 at B and the handler returns.
			for (int i = 0; i < trackCount; i++) {
				if (_trackSettingsArr[i].isShow) {
					showTrackCount++;
				}
                if (showTrackCount >= 2 && !_trackSettingsArr[index].isShow) {
                    Debug.LogError("已经显示两个轨道了，不能在打开了");
                    return;
                }
			}
			// After the full count, hiding the only shown track is refused, so at least one track
			// stays visible.
			if (showTrackCount == 1 && _trackSettingsArr[index].isShow) {
                Debug.LogError("只剩一个轨道显示了，不能再关闭了");
                return;
			}
			_trackSettingsArr[index].isShow = !_trackSettingsArr[index].isShow;
			_showStatusCallback(index, _trackSettingsArr[index].isShow);
			GameObjectPanelExtend.getChildByName(go, "ShowButton/Text").GetComponent<Text>().text = _trackSettingsArr[index].isShow ? "显示" : "非显示";
		};
	}

    /// <summary>
    /// Only hides the panel; the stored data and the list setup remain for the next showWithData
    /// call.
    /// </summary>
    public void onCloseClick() {
        gameObject.SetActive(false);
    }
}
