// Stand-in for the Unity engine written for this project (not Unity's code): the UI components the game's
// scripts call (Canvas, CanvasGroup, Text, Image, Button, Toggle, Slider, Scrollbar, ScrollRect,
// InputField, Dropdown). They keep their values and invoke their events as the callers expect; they draw
// nothing. Button.onClick is invoked by the host, which reads Selectable.interactable / IsInteractable().
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        Material m_Material;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        static Material s_Default;
        public static Material defaultGraphicMaterial {
            get { return s_Default != null ? s_Default : (s_Default = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
        }
        /// <summary>The material set, else the shared default one (as Unity's getter does).</summary>
        public virtual Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        /// <summary>Sizes the rect to the sprite's size in canvas units (its pixels at 100 pixels per unit).</summary>
        public void SetNativeSize() {
            if (sprite == null || rectTransform == null) return;
            float scale = sprite.pixelsPerUnit > 0 ? 100f / sprite.pixelsPerUnit : 1f;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width * scale, sprite.rect.height * scale);
        }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock {
            get {
                return new ColorBlock {
                    normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f, fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        /// <summary>As the editor does when a Selectable is added: its own Graphic becomes targetGraphic if none was set.</summary>
        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }

        /// <summary>interactable, and no enabled CanvasGroup above (up to one ignoring its parents) forbids it.</summary>
        public virtual bool IsInteractable() {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        ToggleGroup m_Group;
        /// <summary>Setting a different value invokes onValueChanged; in an active group, turning on first turns the
        /// others off (their events run first), and the last one on stays on unless the group allows switching off.</summary>
        public bool isOn {
            get { return m_IsOn; }
            set {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }
        public ToggleGroup group {
            get { return m_Group; }
            set { m_Group?.toggles.Remove(this); m_Group = value; m_Group?.toggles.Add(this); }
        }
    }

    /// <summary>Radio behaviour for the Toggles whose group it is: one on at a time.</summary>
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        public void NotifyToggleOn(Toggle toggle) { foreach (Toggle t in toggles.ToList()) if (t != toggle) t.isOn = false; }
        public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_Min, m_Max = 1f, m_Value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value); } }
        public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value); } }
        /// <summary>Clamped to minValue..maxValue; a change invokes onValueChanged.</summary>
        public float value { get { return m_Value; } set { Set(value); } }
        void Set(float v) {
            v = Mathf.Clamp(v, m_Min, m_Max);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float m_Value, m_Size = 0.2f;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        /// <summary>Clamped to 0..1; a change invokes onValueChanged.</summary>
        public float value { get { return m_Value; } set { Set(value, true); } }
        internal void Set(float v, bool notify) {
            v = Mathf.Clamp01(v);
            if (v == m_Value) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    /// <summary>normalizedPosition comes from where content lies in the viewport (the ScrollRect's own rect if
    /// none): 0 at the left/bottom end, 1 at the right/top end; setting it moves content. The vertical scrollbar
    /// follows it and moves it.</summary>
    public class ScrollRect : UIBehaviour
    {
        Scrollbar m_VerticalScrollbar;
        Vector2 m_Stored;
        [NonSerialized] bool m_Listening;
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public Vector2 velocity { get; set; }
        public float scrollSensitivity { get; set; } = 1f;
        public float decelerationRate { get; set; } = 0.135f;
        public Scrollbar verticalScrollbar {
            get { return m_VerticalScrollbar; }
            set {
                if (m_Listening && m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(OnVerticalScrollbar);
                m_VerticalScrollbar = value;
                if (m_Listening && value != null) value.onValueChanged.AddListener(OnVerticalScrollbar);
            }
        }
        public Vector2 normalizedPosition {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
        public float horizontalNormalizedPosition { get { return Get(0); } set { Set(0, value); } }
        public float verticalNormalizedPosition {
            get { return Get(1); }
            set { Set(1, value); if (m_VerticalScrollbar != null) m_VerticalScrollbar.Set(value, false); }
        }

        protected override void OnEnable() {
            m_Listening = true;
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(OnVerticalScrollbar);
        }
        protected override void OnDisable() {
            m_Listening = false;
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(OnVerticalScrollbar);
        }
        void OnVerticalScrollbar(float v) { Set(1, v); }

        /// <summary>Inertia: the content moves by its velocity, which slows down, and stays within its bounds.</summary>
        protected internal override void EngineUpdate() {
            if (content == null || velocity == Vector2.zero) return;
            float dt = Time.unscaledDeltaTime;
            content.anchoredPosition += velocity * dt;
            velocity *= (float)Math.Pow(decelerationRate, dt);
            if (velocity.magnitude < 1f) velocity = Vector2.zero;
            for (int axis = 0; axis < 2; axis++) {
                float p = Get(axis);
                if (p < 0 || p > 1) Set(axis, Mathf.Clamp01(p));
            }
        }

        RectTransform View { get { return viewport != null ? viewport : transform as RectTransform; } }
        static float A(Vector3 v, int axis) { return axis == 0 ? v.x : v.y; }

        /// <summary>The view's min and size and the content's min and size along an axis, in the view's space.</summary>
        bool Measure(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize) {
            viewMin = viewSize = contentMin = contentSize = 0;
            RectTransform view = View;
            if (content == null || view == null) return false;
            Rect r = content.rect, vr = view.rect;
            Vector3 lo = view.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMin, r.yMin, 0)));
            Vector3 hi = view.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMax, r.yMax, 0)));
            contentMin = Math.Min(A(lo, axis), A(hi, axis));
            contentSize = Math.Abs(A(hi, axis) - A(lo, axis));
            viewMin = axis == 0 ? vr.xMin : vr.yMin;
            viewSize = axis == 0 ? vr.width : vr.height;
            return true;
        }
        float Get(int axis) {
            if (!Measure(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)) return axis == 0 ? m_Stored.x : m_Stored.y;
            float hidden = contentSize - viewSize;
            if (hidden <= 0) return viewMin > contentMin + 0.001f ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }
        void Set(int axis, float value) {
            m_Stored = axis == 0 ? new Vector2(value, m_Stored.y) : new Vector2(m_Stored.x, value);
            if (!Measure(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)) return;
            float shift = viewMin - value * (contentSize - viewSize) - contentMin;
            RectTransform view = View;
            Vector3 d = view.TransformPoint(axis == 0 ? new Vector3(shift, 0, 0) : new Vector3(0, shift, 0)) - view.TransformPoint(Vector3.zero);
            content.position = content.position + d;
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>Cut to characterLimit; a change shows in textComponent (placeholder enabled while empty) and invokes onValueChanged.</summary>
        public string text {
            get { return m_Text; }
            set {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                UpdateLabel();
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() { }
        protected override void OnEnable() { UpdateLabel(); }
        void UpdateLabel() {
            if (textComponent != null) textComponent.text = m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        /// <summary>Host: types s at the end of the text one character at a time, as a player would. Each character
        /// goes through onValidateInput(text, caret index, char); the returned char is appended unless it is '\0'
        /// or the text is at characterLimit (an exception in the validator is logged and ends the typing). Returns false (typing nothing) if the field is not active and interactable.</summary>
        public bool TypeText(string s) {
            if (!IsActive() || !IsInteractable()) return false;
            foreach (char typed in s) {
                char c = typed;
                try { if (onValidateInput != null) c = onValidateInput(m_Text, m_Text.Length, typed); }
                catch (Exception ex) { Debug.LogException(ex); return true; }
                if (c == '\0' || (characterLimit > 0 && m_Text.Length >= characterLimit)) continue;
                text = m_Text + c;
            }
            return true;
        }
    }

    /// <summary>A click opens the list (Show): a child "Dropdown List" with a Toggle named "Item i: text" per option,
    /// the chosen one on; turning an item on sets value and closes the list. The template's look is not kept.</summary>
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        public Text captionText { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get { return m_Options; } set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }
        /// <summary>Clamped to the options; a change shows the option in captionText and invokes onValueChanged.</summary>
        public int value {
            get { return m_Value; }
            set {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }
        public void AddOptions(List<string> texts) { m_Options.AddRange(texts.Select(t => new OptionData(t))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> list) { m_Options.AddRange(list); RefreshShownValue(); }
        [NonSerialized] GameObject m_List;
        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public void Show() {
            if (!IsActive() || !IsInteractable() || m_List != null) return;
            m_List = new GameObject("Dropdown List", typeof(RectTransform));
            m_List.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++) {
                int index = i;
                var item = new GameObject("Item " + i + ": " + m_Options[i].text, typeof(RectTransform));
                item.transform.SetParent(m_List.transform, false);
                item.AddComponent<Text>().text = m_Options[i].text;
                Toggle toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                toggle.onValueChanged.AddListener(on => { if (on) { value = index; Hide(); } });
            }
        }
        public void Hide() { if (m_List != null) Destroy(m_List); m_List = null; }
        public void RefreshShownValue() {
            if (captionText != null) captionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
        }
    }
}
