// Stand-in for UnityEngine.UI's Selectable controls: Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, Dropdown.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Colour transitions are not kept (nothing is drawn); pointer/selection state is.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        static readonly List<Selectable> s_List = new List<Selectable>();
        public static List<Selectable> allSelectables => s_List;

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [NonSerialized] protected bool m_PointerInside, m_PointerDown, m_HasSelection;

        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; var es = EventSystem.current; if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null); }
        }
        // The target graphic as an Image. Stand-in: a control without one (a blank placeholder) gets the Image on its object.
        public Image image { get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Image>(); return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        protected Selectable() { }
        protected override void OnEnable() { base.OnEnable(); if (!s_List.Contains(this)) s_List.Add(this); }
        protected override void OnDisable() { s_List.Remove(this); m_PointerInside = m_PointerDown = false; base.OnDisable(); }

        // Interactable, and no CanvasGroup above forbids it.
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(gameObject, g => g.interactable);

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // This stub has no navigation settings, so any interactable control is selected on
            // press. Unity skips selection when the navigation mode is None.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            m_PointerDown = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) m_PointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { m_PointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { m_PointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { m_HasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { m_HasSelection = false; }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None, Fade }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); PlayEffect(true); } }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false); PlayEffect(true); }
        protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            var old = m_Group;
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && newGroup != old && isOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // This stub checks only that the toggle is active. Unity also requires the group
            // itself to be active and enabled before it enforces the group's rules.
            if (m_Group != null && IsActive())
            {
                // within a group that may not be all off, a toggle cannot turn itself off
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            PlayEffect(toggleTransition == ToggleTransition.None);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        // The check mark shows through its canvas renderer's alpha (its GameObject stays active).
        void PlayEffect(bool instant)
        {
            if (graphic == null) return;
            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    [DisallowMultipleComponent]
    public class ToggleGroup : UIBehaviour
    {
        /// <summary>
        /// This stub never turns a toggle on by itself. Unity's ToggleGroup turns one on at start
        /// when none is on and allowSwitchOff is false.
        /// </summary>
        [SerializeField] bool m_AllowSwitchOff;
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        void ValidateToggleIsInGroup(Toggle toggle)
        {
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", new object[] { toggle, this }));
        }
        public void NotifyToggleOn(Toggle toggle)
        {
            ValidateToggleIsInGroup(toggle);
            foreach (var t in m_Toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.FindAll(t => t.isOn);
        public void SetAllTogglesOff() { bool old = m_AllowSwitchOff; m_AllowSwitchOff = true; foreach (var t in m_Toggles.ToArray()) t.isOn = false; m_AllowSwitchOff = old; }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_FillRect, m_HandleRect;
        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_MinValue = 0, m_MaxValue = 1;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }
        /// <summary>
        /// Set only stores the value and raises the event. Unlike Unity, this stub never
        /// repositions the fill and handle rects to match it.
        /// </summary>
        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = ClampValue(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); }

        bool reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;
        int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        // The pointer's position along the slider's own rect sets the value.
        void UpdateDrag(PointerEventData eventData)
        {
            var rt = GetComponent<RectTransform>();
            if (rt == null) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out local)) return;
            var r = rt.rect;
            float size = axis == 0 ? r.width : r.height;
            if (size <= 0) return;
            float t = Mathf.Clamp01(((axis == 0 ? local.x - r.xMin : local.y - r.yMin)) / size);
            normalizedValue = reverse ? 1f - t : t;
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            UpdateDrag(eventData);
        }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
    }

    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] int m_NumberOfSteps;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float value
        {
            get { float v = m_Value; if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1); return v; }
            set { Set(value); }
        }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; Set(m_Value); } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>
        /// As with the slider, this stub's scrollbar never moves its handle rect when the value
        /// changes, which Unity does.
        /// </summary>
        void Set(float input, bool sendCallback = true)
        {
            float old = m_Value;
            m_Value = Mathf.Clamp01(input);
            if (old == value) return;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }
        internal void SetWithoutNotify(float input) => Set(input, false);
        /// <summary>
        /// Empty in this stub. Unity records where the pointer grabbed the handle so that drags
        /// keep that offset.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>
        /// This stub adds the pointer delta to the value, divided by the track length left after
        /// the handle's size. Unity instead sets the value from the pointer's position in the
        /// track.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            var rt = GetComponent<RectTransform>();
            float len = rt == null ? 0 : (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? rt.rect.width : rt.rect.height) * (1 - m_Size);
            if (len <= 0) return;
            float d = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? eventData.delta.x : eventData.delta.y;
            if (m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom) d = -d;
            Set(m_Value + d / len);
        }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text; [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] Text m_CaptionText, m_ItemText;
        [SerializeField] Image m_CaptionImage, m_ItemImage;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] GameObject m_List;

        public RectTransform template { get { return m_Template; } set { m_Template = value; RefreshShownValue(); } }
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get { return m_CaptionImage; } set { m_CaptionImage = value; RefreshShownValue(); } }
        public Text itemText { get { return m_ItemText; } set { m_ItemText = value; } }
        public Image itemImage { get { return m_ItemImage; } set { m_ItemImage = value; } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1); RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        protected override void Awake() { base.Awake(); RefreshShownValue(); }
        public void RefreshShownValue()
        {
            var data = m_Options.Count > 0 && m_Value >= 0 && m_Value < m_Options.Count ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : new OptionData();
            if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
            if (m_CaptionImage != null) { m_CaptionImage.sprite = data.image; m_CaptionImage.enabled = data.image != null; }
        }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }

        // The open list: a child "Dropdown List" holding one toggle "Item i: text" per option; clicking one selects it.
        public void Show()
        {
            // This stub ignores the template and builds bare objects, with no scroll view, sizing
            // or fade. Unity clones the template with its item text and image and adds a blocker
            // behind the list.
            if (!IsActive() || !IsInteractable() || m_List != null) return;
            m_List = new GameObject("Dropdown List");
            m_List.transform.SetParent(transform, false);
            var content = new GameObject("Content"); content.transform.SetParent(m_List.transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + (m_Options[i].text ?? ""));
                item.transform.SetParent(content.transform, false);
                var label = new GameObject("Item Label"); label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = m_Options[i].text ?? "";
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                int index = i;
                toggle.onValueChanged.AddListener(on => { if (on || index == m_Value) { value = index; Hide(); } });
            }
        }
        /// <summary>
        /// Hide removes the list at once in this stub. Unity fades it out before destroying it.
        /// </summary>
        public void Hide() { if (m_List != null) { Destroy(m_List); m_List = null; } }
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }
}
