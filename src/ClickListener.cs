/*
 * Raises onClick on a pointer click. A click within safeTime seconds of the last accepted one is
 * ignored, so a double tap does not run an action twice. Get adds the listener when missing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickListener : MonoBehaviour, IPointerClickHandler
{
    public delegate void EventHandler(GameObject go);
    public EventHandler onClick;

    public float safeTime = 0f;//两次点击的最短间隔
    public float lastClickTime = 0;

    static public ClickListener Get(GameObject go, float safeTime = 0f)
    {
        ClickListener listener = go.GetComponent<ClickListener>();
        if (listener == null) listener = go.AddComponent<ClickListener>();
        listener.safeTime = safeTime;
        listener.lastClickTime = Time.time - safeTime;
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null && Time.time - lastClickTime >= safeTime)
        {
            lastClickTime = Time.time;
            onClick(gameObject);
        }
    }
}
