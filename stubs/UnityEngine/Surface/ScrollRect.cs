// Stand-in for UnityEngine.UI.ScrollRect: drags move the content, inertia, clamping, normalized positions, onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1.0f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
        [SerializeField] ScrollbarVisibility m_HorizontalScrollbarVisibility, m_VerticalScrollbarVisibility;
        [SerializeField] float m_HorizontalScrollbarSpacing, m_VerticalScrollbarSpacing;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PrevPosition;
        [NonSerialized] bool m_HasPrev;
        [NonSerialized] bool m_SettleAfterDrag;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set { if (m_HorizontalScrollbar) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition); m_HorizontalScrollbar = value; if (m_HorizontalScrollbar && isActiveAndEnabled) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition); }
        }
        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition); m_VerticalScrollbar = value; if (m_VerticalScrollbar && isActiveAndEnabled) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition); }
        }
        /// <summary>
        /// These visibility and spacing settings are only stored in this stub. Unity's ScrollRect
        /// uses them to hide scrollbars and shrink the viewport, and nothing here does that.
        /// </summary>
        public ScrollbarVisibility horizontalScrollbarVisibility { get { return m_HorizontalScrollbarVisibility; } set { m_HorizontalScrollbarVisibility = value; } }
        public ScrollbarVisibility verticalScrollbarVisibility { get { return m_VerticalScrollbarVisibility; } set { m_VerticalScrollbarVisibility = value; } }
        public float horizontalScrollbarSpacing { get { return m_HorizontalScrollbarSpacing; } set { m_HorizontalScrollbarSpacing = value; } }
        public float verticalScrollbarSpacing { get { return m_VerticalScrollbarSpacing; } set { m_VerticalScrollbarSpacing = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : GetComponent<RectTransform>();

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }
        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            m_Dragging = false; m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        // Content bounds in the viewport's space (scale ignored; content's parent is taken to be the viewport).
        Rect ContentBounds()
        {
            if (m_Content == null) return new Rect();
            var r = m_Content.rect; var p = (Vector2)m_Content.localPosition;
            return new Rect(r.x + p.x, r.y + p.y, r.width, r.height);
        }
        Rect ViewBounds() { var v = viewRect; return v != null ? v.rect : new Rect(); }

        float GetNormalized(int axis)
        {
            Rect c = ContentBounds(), v = ViewBounds();
            float cSize = axis == 0 ? c.width : c.height, vSize = axis == 0 ? v.width : v.height;
            float cMin = axis == 0 ? c.xMin : c.yMin, vMin = axis == 0 ? v.xMin : v.yMin;
            if (cSize <= vSize) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (cSize - vSize);
        }
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Rect c = ContentBounds(), v = ViewBounds();
            float hidden = (axis == 0 ? c.width - v.width : c.height - v.height);
            float targetMin = (axis == 0 ? v.xMin : v.yMin) - value * hidden;
            Vector3 lp = m_Content.localPosition;
            float newPos = lp[axis] + targetMin - (axis == 0 ? c.xMin : c.yMin);
            if (Mathf.Abs(lp[axis] - newPos) > 0.01f) { lp[axis] = newPos; m_Content.localPosition = lp; m_Velocity[axis] = 0; }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalizedPosition(value, 1); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        public virtual void StopMovement() { m_Velocity = Vector2.zero; m_SettleAfterDrag = false; }

        // How far the content must move (in the viewport's space) to lie within the view again.
        Vector2 CalculateOffset(Vector2 delta)
        {
            var off = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted || m_Content == null) return off;
            Rect c = ContentBounds(), v = ViewBounds();
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 && !m_Horizontal || axis == 1 && !m_Vertical) continue;
                float cMin = (axis == 0 ? c.xMin : c.yMin) + delta[axis], cMax = (axis == 0 ? c.xMax : c.yMax) + delta[axis];
                float vMin = axis == 0 ? v.xMin : v.yMin, vMax = axis == 0 ? v.xMax : v.yMax;
                float cSize = cMax - cMin, vSize = vMax - vMin;
                if (cSize < vSize)
                {   // a short content keeps its start (top / left) at the view's start
                    if (axis == 0) off.x = vMin - cMin; else off.y = vMax - cMax;
                }
                else if (cMin > vMin) off[axis] = vMin - cMin;
                else if (cMax < vMax) off[axis] = vMax - cMax;
            }
            return off;
        }

        void MoveContent(Vector2 delta)
        {
            if (m_Content == null) return;
            if (!m_Horizontal) delta.x = 0; if (!m_Vertical) delta.y = 0;
            if (m_MovementType == MovementType.Clamped) delta += CalculateOffset(delta);
            m_Content.anchoredPosition += delta;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left && IsActive()) m_Dragging = true; }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            // This stub moves the content by the raw pointer delta, with no resistance past the
            // edges. Unity converts the pointer into the viewport's local space and damps movement
            // beyond the bounds under Elastic.
            MoveContent(eventData.delta);
            float dt = Time.deltaTime > 0 ? Time.deltaTime : 1f / 60f;
            if (m_Inertia) m_Velocity = Vector2.Lerp(m_Velocity, eventData.delta / dt, dt * 10);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) { m_Dragging = false; m_SettleAfterDrag = true; } }
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            var d = data.scrollDelta; d.y *= -1;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(d.x) > Mathf.Abs(d.y)) d.y = d.x; d.x = 0; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(d.y) > Mathf.Abs(d.x)) d.x = d.y; d.y = 0; }
            MoveContent(d * m_ScrollSensitivity);
        }

        // Each frame: inertia and elastic return after a drag, scrollbars, and onValueChanged when the content moved.
        // Stand-in: the elastic pull-back runs only after the user's drag (layouts here give no real content sizes,
        // so positions that code sets are left alone).
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.deltaTime;
            if (!m_Dragging && dt > 0 && (m_SettleAfterDrag || m_Velocity != Vector2.zero))
            {
                var offset = m_SettleAfterDrag ? CalculateOffset(Vector2.zero) : Vector2.zero;
                if (offset == Vector2.zero && m_Velocity == Vector2.zero) m_SettleAfterDrag = false;
                var pos = m_Content.anchoredPosition;
                bool moved = false;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0)
                    {
                        // Each frame the pull-back moves a fixed share of the remaining offset,
                        // and it snaps into place once within half a unit. Unity eases it with
                        // Mathf.SmoothDamp, using elasticity as the smooth time.
                        float step = offset[axis] * Mathf.Clamp01(dt / Mathf.Max(m_Elasticity, 0.001f));
                        if (Mathf.Abs(offset[axis] - step) < 0.5f) step = offset[axis];
                        pos[axis] += step; m_Velocity[axis] = 0; moved = true;
                    }
                    else if (m_Inertia && m_Velocity[axis] != 0)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1) m_Velocity[axis] = 0;
                        pos[axis] += m_Velocity[axis] * dt; moved = true;
                    }
                    else if (!m_Inertia) m_Velocity[axis] = 0;
                }
                if (moved)
                {
                    if (m_MovementType == MovementType.Clamped) { m_Content.anchoredPosition = pos; pos += CalculateOffset(Vector2.zero); }
                    m_Content.anchoredPosition = pos;
                }
            }
            var now = m_Content.anchoredPosition;
            // onValueChanged fires here only when the content's anchored position changes. Unity
            // also fires it when the content or view bounds change size.
            if (!m_HasPrev || now != m_PrevPosition)
            {
                var np = normalizedPosition;
                if (m_HorizontalScrollbar) { m_HorizontalScrollbar.size = SizeRatio(0); m_HorizontalScrollbar.SetWithoutNotify(np.x); }
                if (m_VerticalScrollbar) { m_VerticalScrollbar.size = SizeRatio(1); m_VerticalScrollbar.SetWithoutNotify(np.y); }
                if (m_HasPrev) m_OnValueChanged.Invoke(np);
                m_PrevPosition = now; m_HasPrev = true;
            }
        }
        float SizeRatio(int axis)
        {
            Rect c = ContentBounds(), v = ViewBounds();
            float cs = axis == 0 ? c.width : c.height, vs = axis == 0 ? v.width : v.height;
            return cs > 0 ? Mathf.Clamp01(vs / cs) : 1f;
        }
        /// <summary>
        /// Rebuild is empty in this stub. Unity's ScrollRect updates its bounds and scrollbars here
        /// after layout.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing) { }
    }
}
