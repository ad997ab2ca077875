// Stand-in for the engine: the UI controls (Button, Toggle, Slider, Scrollbar, InputField, Dropdown, ScrollRect), which keep their values and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock { public Color normalColor; }

    /// <summary>The host should change a control only when IsActive() and IsInteractable() hold, as a user can.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white };
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        /// <summary>Interactable itself and under no enabled CanvasGroup that is not.</summary>
        public virtual bool IsInteractable() => interactable && CanvasGroup.Allow(gameObject, g => g.interactable);
        protected bool Usable => IsActive() && IsInteractable();
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>Host: what a tap on the button does: onClick runs if it is active, enabled and interactable. Returns whether it ran.</summary>
        public bool Press() { if (!Usable) return false; onClick.Invoke(); return true; }
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        /// <summary>onValueChanged runs when it changes.</summary>
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        /// <summary>Host: what a tap does: isOn flips if the toggle is active, enabled and interactable. Returns whether it did.</summary>
        public bool Press() { if (!Usable) return false; isOn = !isOn; return true; }
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        /// <summary>Clamped to minValue..maxValue; onValueChanged runs when it changes (also when a new bound moves it).</summary>
        public virtual float value { get => m_Value; set => Set(value); }
        void Set(float v)
        {
            v = Math.Max(m_MinValue, Math.Min(m_MaxValue, v));
            if (v == m_Value) return;
            m_Value = v; onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        float v;
        /// <summary>0..1.</summary>
        public float value { get => v; set => v = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        public Graphic placeholder;
        [SerializeField] string m_Text = "";
        bool focused;
        /// <summary>Shown in textComponent, the placeholder enabled only while it is empty; onValueChanged runs when it changes.</summary>
        public string text
        {
            get => m_Text;
            set { var v = value ?? ""; if (v == m_Text) return; m_Text = v; Show(); onValueChanged.Invoke(v); }
        }
        protected override void OnEnable() => Show();
        void Show()
        {
            if (textComponent != null) textComponent.text = m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }
        public void ActivateInputField() { if (Usable) focused = true; }
        /// <summary>Ends the edit: onEndEdit runs with the text if the field had the focus.</summary>
        public void DeactivateInputField() { if (!focused) return; focused = false; onEndEdit.Invoke(m_Text); }
        /// <summary>Host: a user taps the field, types the text in place of what was there and closes the keyboard (onValueChanged,
        /// then onEndEdit). Returns false if the field takes no input.</summary>
        public bool Type(string s)
        {
            if (!Usable) return false;
            focused = true; text = s; DeactivateInputField();
            return true;
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] int m_Value;
        /// <summary>An index into options (clamped); captionText shows that option; onValueChanged runs when it changes.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                var v = Math.Max(0, Math.Min(options.Count - 1, value));
                if (v == m_Value) return;
                m_Value = v;
                if (captionText != null) captionText.text = options[v].text;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>The horizontal position is how far the view has moved across the part of the content that does not fit in it
    /// (0 at the left end, 1 at the right, 0 when all of it fits); setting it (clamped to 0..1) moves the content.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content, viewport;
        public float horizontalNormalizedPosition
        {
            get { var r = Range(out var o); return r <= 0 ? 0 : o / r; }
            set
            {
                var r = Range(out var o);
                if (r > 0) content.position += View.TransformVector(new Vector3(o - Mathf.Clamp01(value) * r, 0));
            }
        }
        RectTransform View => viewport != null ? viewport : (RectTransform)transform;
        float Range(out float offset)
        {
            offset = 0;
            if (content == null) return 0;
            var k = new Vector3[4]; content.GetWorldCorners(k);
            float lo = float.MaxValue, hi = float.MinValue;
            foreach (var c in k) { var x = View.InverseTransformPoint(c).x; lo = Math.Min(lo, x); hi = Math.Max(hi, x); }
            var v = View.rect;
            offset = v.xMin - lo;
            return hi - lo - v.width;
        }
    }
}
