// Stand-in for Unity UI (UnityEngine.UI and UnityEngine.EventSystems): the members that the Jalterio
// scripts call, with Unity's behaviour for them. Nothing is drawn; the host clicks through UnityHost.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Outline : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = Color.black;
        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
    }

    /// <summary>Finds the active graphics under the pointer from their screen rectangles.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (var g in GetComponentsInChildren<Graphic>())
            {
                var rt = g.rectTransform;
                var r = rt.rect;
                // Hits are appended in hierarchy order, with no depth sort and no raycastTarget or
                // canvas check, whereas Unity's GraphicRaycaster skips graphics with raycastTarget
                // off and sorts hits front to back.
                if (new Rect(r.x + rt.screenCenter.x, r.y + rt.screenCenter.y, r.width, r.height).Contains(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, screenPosition = eventData.position });
            }
        }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, selectedColor = Color.white, disabledColor = Color.gray };
        bool m_pressed, m_selected;

        public bool interactable { get => m_Interactable; set { if (m_Interactable != value) { m_Interactable = value; OnSetProperty(); } } }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public ColorBlock colors { get => m_Colors; set { m_Colors = value; OnSetProperty(); } }
        public bool IsInteractable() => m_Interactable;

        protected SelectionState currentSelectionState =>
            !IsInteractable() ? SelectionState.Disabled : m_pressed ? SelectionState.Pressed : m_selected ? SelectionState.Selected : SelectionState.Normal;

        protected override void OnEnable() => DoStateTransition(currentSelectionState, true);
        protected override void OnDisable() => m_pressed = m_selected = false;

        void OnSetProperty()
        {
            if (IsActive())
                DoStateTransition(currentSelectionState, false);
        }

        /// <summary>The colour tint goes to the renderer, which is not here.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        public virtual void Select()
        {
            // In Unity, Select goes through the EventSystem and deselects the previously selected
            // object. Here it only marks this selectable, which stays selected until it is
            // disabled.
            m_selected = true;
            OnSetProperty();
        }

        /// <summary>The pointer goes down and up on it; true where Unity would count a click.</summary>
        internal bool Press()
        {
            if (!IsActive() || !IsInteractable())
                return false;
            m_pressed = true;
            DoStateTransition(currentSelectionState, false);
            m_pressed = false;
            m_selected = true;
            DoStateTransition(currentSelectionState, false);
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        /// <summary>Not Unity's: the host's click.</summary>
        public void Click() { if (Press()) onClick.Invoke(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> m_toggles = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();
        public Graphic graphic;
        [SerializeField] bool m_IsOn;
        ToggleGroup m_group;

        public ToggleGroup group
        {
            get => m_group;
            set { m_group?.m_toggles.Remove(this); m_group = value; value?.m_toggles.Add(this); }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (value && m_group != null)
                    foreach (var other in m_group.m_toggles.Where(t => t != this))
                        other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>Not Unity's: the host's click; in a group an active toggle stays on.</summary>
        public void Click() { if (Press() && !(m_IsOn && m_group != null)) isOn = !isOn; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public Text captionText;
        public Text itemText;
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        int m_Value;

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0)
                    return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            this.options.AddRange(options.Select(o => new OptionData(o)));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text : "";
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public RectTransform fillRect;
        public float minValue = 0;
        public float maxValue = 1;
        [SerializeField] float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (value == m_Value)
                    return;
                // Unlike Unity's Slider, nothing visual follows the value: fillRect is never
                // resized, and there is no wholeNumbers rounding.
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        [SerializeField] string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (value == m_Text)
                    return;
                // Unity's InputField also applies its character limit and content type to text set
                // here, while this stores the string as given.
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
