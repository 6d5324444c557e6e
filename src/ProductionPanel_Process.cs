/*
 * Lists video items in a recycled scroll list with an edit mode for picking items to delete. The
 * right button toggles edit mode, swaps its label, slides the bottom bar in or out and refreshes
 * the list. deleteItemList holds the chosen indices and is shared by the item click handlers,
 * select-all and the confirm dialog. onItemInit wires one click handler per pooled item object,
 * while onInitializeItem redraws an item for whatever index it now shows. So selection marks are
 * rebuilt from deleteItemList rather than kept on reused objects. The list is built with 100
 * items.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// 制品界面，管理、制作视频
/// </summary>
public class ProductionPanel_Process : MonoBehaviour {
    public Button backButton;
    public Button rightButton;
    public Text rightButtonText;
    public GameObject bottomObj;
    public Button selectAllButton;
    public Button confirmDeleteButton;
    public Text selectAllText;
    public UIWarpContent uiWarpContent;

    private bool isEditStatus;
    private bool isSelectAll;
    /// <summary>
    /// Indices chosen for deletion. It is cleared on entering edit mode but kept when leaving it,
    /// so the count only resets on the next entry.
    /// </summary>
    List<int> deleteItemList;
    void Start() {
        backButton.onClick.AddListener(() => {
            PanelManager.Instance.ClosePanelWidthAnim(UIName.ProductionPanel);
        });

        deleteItemList = new List<int>();
        rightButton.onClick.AddListener(() => {
            if (isEditStatus) {
                isEditStatus = false;
                rightButtonText.text = "删除";
                CloseBottomPanelWidthAnim();
            } else {
                isEditStatus = true;
                rightButtonText.text = "取消";
                ShowBottomPanleWithAnim();
                deleteItemList.Clear();
            }
            uiWarpContent.refresh();
        });


        selectAllButton.onClick.AddListener(() => {
            // A plain toggle, independent of single clicks in between. The first press fills
            // indices 0 to 99, matching the 100 items passed to Init, and the next press empties
            // the list.
            isSelectAll = !isSelectAll;
            if (isSelectAll) {
                deleteItemList.Clear();
                for (int i = 0; i < 100; i++) {
                    deleteItemList.Add(i);
                }
            } else {
                deleteItemList.Clear();
            }
            uiWarpContent.refresh();
        });

        confirmDeleteButton.onClick.AddListener(() => {
            // The dialog text shows the selection count at the moment of the press.
            PanelManager.Instance.ShowPanle(UIName.DialogPanel, this.gameObject, "提示", string.Format("是否删除已选{0}条视频", deleteItemList.Count), "取消", "确定", new DialogPanel.OnDialogCallback(OnDialogButoonClick));
        });


        uiWarpContent.onItemInit = (GameObject go) => {
            Button btn = go.GetComponent<Button>();
            var toggleMarkObj = go.getChildByName("Toggle/Mark");
            btn.onClick.AddListener(() => {
                // The index is parsed from the item object's name when clicked, so the handler
                // depends on that name holding the item's current index; int.Parse throws
                // otherwise.
                int index = int.Parse(go.name);

                if (isEditStatus) {
                    // The mark's visibility serves as the selection state. Visible removes the
                    // index and hidden adds it, so clicks add no duplicates. Outside edit mode
                    // clicks do nothing.
                    if (toggleMarkObj.isVisible()) {
                        toggleMarkObj.SetActive(false);
                        deleteItemList.Remove(index);
                    } else {

                        toggleMarkObj.SetActive(true);
                        deleteItemList.Add(index);
                    }
                }
            });
        };

        uiWarpContent.onInitializeItem = (GameObject go, int index) => {
            var text = go.getChildByName("NameText").GetComponent<Text>();
            var toggleObj = go.getChildByName("Toggle");
            var tItem = go.getChildByName("Toggle/Mark");
            text.text = index.ToString();
            // In edit mode the toggle is shown and the mark is lit only for indices in
            // deleteItemList. Outside it the whole toggle is hidden.
            if (isEditStatus) {
                toggleObj.SetActive(true);
                tItem.SetActive(false);
                if (deleteItemList.Contains(index)) {
                    tItem.SetActive(true);
                }
            } else {
                toggleObj.SetActive(false);
            }
        };

        uiWarpContent.Init(100);
    }

    void OnDialogButoonClick(int index) {
        // Index 1 is the second button label passed to the dialog.
        if (index == 1) {//确定
            Debug.Log("删除 "+deleteItemList.Count);
        }
    }

    /// <summary>
    /// 显示删除按钮
    /// </summary>
    void ShowBottomPanleWithAnim() {
        RectTransform rt = bottomObj.transform as RectTransform;

        // Slides the bar to anchored y 0 over 0.3 s; CloseBottomPanelWidthAnim moves it back to
        // -120.
        rt.DOAnchorPosY(0, 0.3f).SetAutoKill(true);
    }

    /// <summary>
    /// 隐藏删除按钮
    /// </summary>
    public void CloseBottomPanelWidthAnim() {
        RectTransform rt = bottomObj.transform as RectTransform;

        rt.DOAnchorPosY(-120, 0.3f).SetAutoKill(true);
    }
}
