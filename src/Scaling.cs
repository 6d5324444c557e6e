/*
 * Zooms and pans the "Harpsichord" keyboard strip within the screen width. The "Magnification"
 * slider sets how many keys fit on screen, which fixes the strip's width, the size of
 * "SizeScrollbar" and the width of the "Centre" marker. Dragging on this object slides the strip
 * left or right. Both paths clamp the strip so no gap opens at either screen edge. They then store
 * the scroll fraction in sizeScrollbar.value, which OnDrag reads back as the current position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 控制一个刻度条的滚动
/// </summary>
public class Scaling : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    private GameObject virtualKeyboard;
    private Slider magnification;
    private RectTransform harpsichord;
    private Image noticeBoard;
    private Scrollbar sizeScrollbar;
    private Image centre;

    private float offset;
    /// <summary>
    /// Pointer x at the previous down or drag event. OnDrag overwrites it each time, so each offset
    /// covers only one event.
    /// </summary>
    private float  mouseDown;

    private float mouseUp;

    private Vector2 canvasSize;

    private bool sizeSC = true;
    /// <summary>
    /// Width of the marker range, 60% of the screen. The Centre marker's width and position are
    /// scaled by it.
    /// </summary>
    private float notsize;

    // Use this for initialization
    void Start()
    {
        harpsichord = GameObject.Find("Harpsichord").GetComponent<RectTransform>();
        virtualKeyboard = GameObject.Find("VirtualKeyboard");
        noticeBoard = virtualKeyboard.transform.Find("NoticeBoard").GetComponent<Image>();
        magnification = virtualKeyboard.transform.Find("NoticeBoard").Find("Magnification").GetComponent<Slider>();
        magnification.onValueChanged.AddListener(onSliderValueChange);
        sizeScrollbar = virtualKeyboard.transform.Find("NoticeBoard").Find("Harpsichords").Find("SizeScrollbar").GetComponent<Scrollbar>();
        centre = transform.Find("Centre").GetComponent<Image>();
        canvasSize = new Vector2(ScreenResolution.width, ScreenResolution.height);
        noticeBoard.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasSize.x, noticeBoard.transform.GetComponent<RectTransform>().sizeDelta.y);
        harpsichord.sizeDelta = new Vector2(canvasSize.x, harpsichord.sizeDelta.y);

        // The slider value is the number of keys visible across the screen, from 12 up to all 52.
        magnification.minValue = 12;
        magnification.maxValue = 52;

        notsize = canvasSize.x * 0.6f;
    }

    private void onSliderValueChange(float value)
    {
        // For example, a 1040-wide screen at value 13 gives 80 per key, a 4160-wide strip and a
        // scrollbar size of 1040/4160 = 0.25, which is always value/52.
        float width = canvasSize.x/magnification.value;//计算出琴键组件的单个按键大小

        harpsichord.sizeDelta = new Vector2(width*52,harpsichord.sizeDelta.y); //根据琴键值确定琴键键盘的宽度为52个键长

        magnification.transform.Find("Text").GetComponent<Text>().text = magnification.value + "键";


        float sizeScale = canvasSize.x/(width*52);


        sizeScrollbar.size = sizeScale;//设置滚轴条的大小

        // This equals sizeScale times notsize, so the marker shrinks in step with the scrollbar.
        centre.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasSize.x / harpsichord.sizeDelta.x * notsize, centre.transform.GetComponent<RectTransform>().sizeDelta.y);

        // Zooming out can leave empty space on the right. When it does, the strip is moved so its
        // right edge sits on the screen's right edge.
        if(harpsichord.sizeDelta.x+harpsichord.anchoredPosition.x <= canvasSize.x)
        {
            harpsichord.anchoredPosition = new Vector2(canvasSize.x-harpsichord.sizeDelta.x,harpsichord.anchoredPosition.y);
        }

        // Fraction of the strip scrolled past the left edge. It ranges from 0 up to 1 minus
        // sizeScale.
        float posXScale = (0 - harpsichord.anchoredPosition.x) / (width*52);

        sizeScrollbar.value = posXScale;
        centre.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(posXScale * notsize, centre.transform.GetComponent<RectTransform>().anchoredPosition.y);

        // At 52 keys the strip equals the screen width, and the marker is aligned with the
        // scrollbar itself.
        if (magnification.value == magnification.maxValue)
        {
            centre.transform.GetComponent<RectTransform>().anchoredPosition = sizeScrollbar.transform.GetComponent<RectTransform>().anchoredPosition;
        }
    }

    //当鼠标点下时，获取所点的坐标
    public void OnPointerDown(PointerEventData eventData)
    {
        mouseDown = eventData.position.x;
    }

    /// <summary>
    /// 当鼠标拖动时所产生的效果
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        mouseUp = eventData.position.x;
        offset = mouseUp - mouseDown;   //计算鼠标拖的值
        mouseDown = mouseUp;
        float width = canvasSize.x / magnification.value;
        Vector2 pos = harpsichord.sizeDelta;
        // -pos.x*sizeScrollbar.value recovers the current left offset from the stored fraction.
        // Subtracting the drag delta moves the strip opposite to the pointer, e.g. dragging 30 to
        // the right moves it 30 to the left.
        harpsichord.anchoredPosition = new Vector2(- pos.x*sizeScrollbar.value - offset, harpsichord.anchoredPosition.y);
        if (harpsichord.anchoredPosition.x >= 0)
        {
            harpsichord.anchoredPosition = new Vector2(0, harpsichord.anchoredPosition.y);
        }
        // Checked after the left clamp. When the strip is exactly the screen width, both clamps
        // give 0.
        if (pos.x + harpsichord.anchoredPosition.x <= canvasSize.x)
        {
            harpsichord.anchoredPosition = new Vector2(canvasSize.x - pos.x,harpsichord.anchoredPosition.y);
        }
        float posXScale = (0-harpsichord.anchoredPosition.x)/(width*52);
        sizeScrollbar.value = posXScale;
        centre.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(posXScale * notsize, centre.transform.GetComponent<RectTransform>().anchoredPosition.y);
    }
}
