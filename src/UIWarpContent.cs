/*
 * A recycled list or grid in a ScrollRect. Init(count) creates rows from goItemPrefab under
 * content, enough for viewCount lines of maxPerLine cells (one per item when isNotReuse), gives
 * each a UIWarpContentItem (WarpContent first, then Index, which places, names and initialises the
 * row), and on scroll moves rows that left the view to the data indexes that came into it.
 * Positions are rows' top-left corners from the content's top-left corner: content and rows are
 * laid out with pivot (0,1). Vertical lists grow down (paddingTop before the first line), and
 * horizontal ones grow right (paddingLeft before the first column).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIWarpContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int dataIndex);
    public OnInitializeItem onInitializeItem;   //行显示某条数据时
    public delegate void OnItemInit(GameObject go);
    public OnItemInit onItemInit;               //行创建时，一次
    public delegate void OnValueChange(Vector2 position);
    public OnValueChange onValueChange;         //转发ScrollRect的滚动

    public enum Arrangement
    {
        Horizontal,
        Vertical
    }
    public Arrangement arrangement = Arrangement.Vertical;
    public int maxPerLine = 1;      //每行(竖排)或每列(横排)的个数
    public float cellWidth = 100;
    public float cellHeight = 100;
    public float cellWidthSpace;
    public float cellHeightSpace;
    public float paddingTop;
    public float paddingBottom;
    public float paddingLeft;
    public bool isCenter;           //在content中居中排列
    public int viewCount = 5;       //同时存在的行数
    public bool isNotReuse;         //每条数据一行，不复用
    public bool differItem;         //行高取自InfoList
    public List<ItemInfo> InfoList = new List<ItemInfo>();
    public ScrollRect scrollRect;
    public RectTransform content;
    public GameObject goItemPrefab;

    private int dataCount;
    private int firstLine = -1;
    private bool listening;
    private List<UIWarpContentItem> listItem = new List<UIWarpContentItem>();

    public List<UIWarpContentItem> GetListItem
    {
        get { return listItem; }
    }

    public void Init(int count)
    {
        if (scrollRect == null) scrollRect = GetComponent<ScrollRect>();
        if (content == null && scrollRect != null) content = scrollRect.content;
        if (scrollRect != null && !listening)
        {
            scrollRect.onValueChanged.AddListener(OnScroll);
            listening = true;
        }
        content.anchoredPosition = Vector2.zero;
        setDataCount(count);
        refreshCurrentItem();
    }

    public void setDataCount(int count)
    {
        dataCount = count;
        int lines = lineCount();
        if (arrangement == Arrangement.Vertical)
        {
            float height = paddingTop + lineOffset(lines) - (lines > 0 ? cellHeightSpace : 0) + paddingBottom;
            content.sizeDelta = new Vector2(content.sizeDelta.x, height);
        }
        else
        {
            float width = paddingLeft + lineOffset(lines) - (lines > 0 ? cellWidthSpace : 0);
            content.sizeDelta = new Vector2(width, content.sizeDelta.y);
        }
    }

    /// <summary>
    /// Re-initialises the rows in view, after the data or the count changed.
    /// </summary>
    public void refreshCurrentItem()
    {
        layout(true);
    }

    public void refresh()
    {
        layout(true);
    }

    public Vector3 getLocalPositionByIndex(int index)
    {
        int line = index / maxPerLine;
        int cell = index % maxPerLine;
        if (arrangement == Arrangement.Vertical)
        {
            float lineWidth = maxPerLine * cellWidth + (maxPerLine - 1) * cellWidthSpace;
            float x = isCenter && content.rect.width > 0 ? (content.rect.width - lineWidth) / 2 : paddingLeft;
            return new Vector3(x + cell * (cellWidth + cellWidthSpace), -(paddingTop + lineOffset(line)), 0);
        }
        float lineHeight = maxPerLine * cellHeight + (maxPerLine - 1) * cellHeightSpace;
        float y = isCenter && content.rect.height > 0 ? (content.rect.height - lineHeight) / 2 : paddingTop;
        return new Vector3(paddingLeft + lineOffset(line), -(y + cell * (cellHeight + cellHeightSpace)), 0);
    }

    void OnScroll(Vector2 position)
    {
        if (!isNotReuse && currentFirstLine() != firstLine) layout(false);
        if (onValueChange != null) onValueChange(position);
    }

    void OnDestroy()
    {
        if (scrollRect != null && listening) scrollRect.onValueChanged.RemoveListener(OnScroll);
    }

    int lineCount()
    {
        return (dataCount + maxPerLine - 1) / maxPerLine;
    }

    // Distance from the first line to the start of the given line along the scroll direction.
    float lineOffset(int line)
    {
        if (arrangement == Arrangement.Horizontal) return line * (cellWidth + cellWidthSpace);
        if (!differItem) return line * (cellHeight + cellHeightSpace);
        float offset = 0;
        for (int i = 0; i < line && i < InfoList.Count; i++) offset += InfoList[i].Height + cellHeightSpace;
        return offset;
    }

    int currentFirstLine()
    {
        float scrolled = arrangement == Arrangement.Vertical ? content.anchoredPosition.y - paddingTop : -content.anchoredPosition.x - paddingLeft;
        int line = 0;
        while (line < lineCount() && lineOffset(line + 1) <= scrolled) line++;
        return Mathf.Max(0, Mathf.Min(line, lineCount() - viewCount));
    }

    // Shows the data indexes of the lines in view. Rows already showing one of them keep it unless
    // force is set; the other rows take the remaining indexes, and rows left over are hidden.
    void layout(bool force)
    {
        firstLine = isNotReuse ? 0 : currentFirstLine();
        int start = firstLine * maxPerLine;
        int end = isNotReuse ? dataCount : Mathf.Min(dataCount, start + viewCount * maxPerLine);
        List<int> indexes = new List<int>();
        for (int i = start; i < end; i++) indexes.Add(i);
        List<UIWarpContentItem> free = new List<UIWarpContentItem>();
        foreach (UIWarpContentItem item in listItem)
        {
            if (!force && item.gameObject.activeSelf && indexes.Remove(item.Index)) continue;
            free.Add(item);
        }
        while (free.Count < indexes.Count) free.Add(createItem());
        for (int i = 0; i < free.Count; i++)
        {
            if (i < indexes.Count)
            {
                free[i].gameObject.SetActive(true);
                free[i].Index = indexes[i];
            }
            else
            {
                free[i].gameObject.SetActive(false);
            }
        }
    }

    UIWarpContentItem createItem()
    {
        GameObject go = Instantiate(goItemPrefab);
        go.transform.SetParent(content, false);
        UIWarpContentItem item = go.GetComponent<UIWarpContentItem>();
        if (item == null) item = go.AddComponent<UIWarpContentItem>();
        item.WarpContent = this;
        listItem.Add(item);
        if (onItemInit != null) onItemInit(go);
        return item;
    }
}
