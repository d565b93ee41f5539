// Stand-in for UnityEngine.UI (Unity UI controls): Selectable, Button, Toggle, ToggleGroup, Slider, Dropdown,
// InputField and ScrollRect hold their state and fire their events to the listeners; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255), highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255), selectedColor = new Color32(245, 245, 245, 255),
                    disabledColor = new Color32(200, 200, 200, 128), fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        public virtual bool IsInteractable() { return interactable; }

        // Selects this object through the scene's event system (which tells the old and new selection).
        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
            else OnSelect(null);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>A click as the user makes it: reaches the listeners when the button is active and interactable.</summary>
        public void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private ToggleGroup m_Group;
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        [SerializeField] private bool m_IsOn;
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        protected virtual void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }

        protected virtual void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this, sendCallback);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>A click as the user makes it: flips isOn (a toggle of a group without switch-off stays on).</summary>
        public void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        // Turns the group's other toggles off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false; else other.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }
        public virtual float value { get { return m_Value; } set { Set(value, true); } }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        protected virtual void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) newValue = Mathf.Round(newValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) onValueChanged.Invoke(newValue);
        }
    }

    // A tap opens the list: a "Dropdown List" child with an "Item N: text" toggle for each option; tapping one
    // picks it and closes the list.
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text;
            public Sprite image;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();

        [SerializeField] private int m_Value;
        public int value
        {
            get { return m_Value; }
            set
            {
                int newValue = Math.Max(0, Math.Min(value, options.Count - 1));
                if (m_Value == newValue) return;
                m_Value = newValue;
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); }
        public void AddOptions(List<string> options) { foreach (string s in options) this.options.Add(new OptionData(s, null)); }
        public void ClearOptions() { options.Clear(); m_Value = 0; }

        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }

        public void Show()
        {
            if (transform.Find("Dropdown List") != null) return;
            var list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + options[i].text).AddComponent<Toggle>();
                item.transform.SetParent(list.transform, false);
                item.SetIsOnWithoutNotify(i == m_Value);
                item.onValueChanged.AddListener(on => { value = index; Hide(); });
            }
        }

        public void Hide()
        {
            Transform list = transform.Find("Dropdown List");
            if (list != null) Destroy(list.gameObject);
        }
    }

    public class InputField : Selectable, ISubmitHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        [SerializeField] protected string m_Text = string.Empty;
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_Text == v) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(m_Text);
            }
        }

        public bool isFocused { get; private set; }

        public void ActivateInputField() { isFocused = true; }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        /// <summary>Types the characters one by one at the end of the text, as a user would.</summary>
        public void SimulateTyping(string input)
        {
            if (!IsInteractable()) return;
            ActivateInputField();
            foreach (char c in input) text = m_Text + c;
        }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { DeactivateInputField(); }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity;

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition == value) return;
                m_NormalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }

        private Vector2 m_DragStart;
        private Vector2 m_ContentStart;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            m_DragStart = eventData.position;
            m_ContentStart = content != null ? content.anchoredPosition : Vector2.zero;
        }

        // Moves the content with the pointer along the enabled axes.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector2 delta = eventData.position - m_DragStart;
            if (!horizontal) delta.x = 0f;
            if (!vertical) delta.y = 0f;
            content.anchoredPosition = m_ContentStart + delta;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
