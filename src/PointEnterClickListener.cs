/*
 * Fires callbacks on pointer down rather than on release. Get attaches or reuses the component on
 * a GameObject and sets a minimum interval. That interval throttles only onClick; onClickAction
 * and onClickCarryEventData fire on every press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointEnterClickListener : MonoBehaviour, IPointerDownHandler
{
    public System.Action onClickAction;

    public delegate void EventHandler(GameObject go);
    public EventHandler onClick;

    public delegate void EventHandler2(GameObject go, PointerEventData eventData);
    public EventHandler2 onClickCarryEventData;

    public float safeTime = 0f;//按多久才有效
    public float lastClickTime = 0;

    static public PointEnterClickListener Get(GameObject go, float safeTime = 0f)
    {
        PointEnterClickListener listener = go.GetComponent<PointEnterClickListener>();
        if (listener == null) listener = go.AddComponent<PointEnterClickListener>();
        listener.safeTime = safeTime;
        // Backdating lastClickTime by safeTime lets the first press after Get pass at once; for
        // example, safeTime 0.5 at time 10 stores 9.5, so a press at 10 gives 0.5 >= 0.5.
        listener.lastClickTime = Time.time - safeTime;
        return listener;
    }

    public void OnPointerDown(PointerEventData eventData)
    {

        if (onClick != null)
        {
            if (Time.time - lastClickTime >= safeTime)
            {
                onClick(gameObject);
                lastClickTime = Time.time;
            }
        }

        if (onClickAction != null) onClickAction();
        if (onClickCarryEventData != null) onClickCarryEventData(gameObject, eventData);

    }

}
