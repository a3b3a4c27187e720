// Stand-in for the Unity UI: CanvasGroup and UnityEngine.UI (Graphic, Text, Image, Selectable with
// navigation, Button, Toggle, Slider, Dropdown). Nothing is drawn; values, selection, navigation and the UI events work.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }


    [Serializable]
    public struct Navigation
    {
        // Explicit navigation (the selectOn... targets) is not set by anything here: they are kept only.
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3 }

        [SerializeField] Mode m_Mode;
        [SerializeField] Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };
    }

    // Every selectable is interactable (nothing here turns interaction off).
    public class Selectable : UIBehaviour, IMoveHandler, IDeselectHandler
    {
        static readonly List<Selectable> s_List = new List<Selectable>();
        static Selectable() { EngineLoop.Resetting += () => s_List.Clear(); }
        public static List<Selectable> allSelectables { get { s_List.RemoveAll(s => s == null); return new List<Selectable>(s_List); } }

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }

        protected virtual void OnEnable() { if (!s_List.Contains(this)) s_List.Add(this); }
        protected virtual void OnDisable() { s_List.Remove(this); }

        public virtual void OnDeselect(BaseEventData eventData) { }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }

        void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
        }

        public virtual Selectable FindSelectableOnLeft() => (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
        public virtual Selectable FindSelectableOnRight() => (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
        public Selectable FindSelectableOnUp() => (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
        public Selectable FindSelectableOnDown() => (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;

        // Automatic navigation: the enabled selectable that lies most nearly in dir (Unity's scoring).
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            // Distances run between transform positions in this stub. Unity measures from the edge
            // of this selectable's rect to the centre of each candidate's rect and skips
            // candidates that are not interactable, so near cases can choose differently.
            Vector3 pos = transform.position;
            float maxScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (Selectable sel in allSelectables)
            {
                if (sel == this || sel.navigation.mode == Navigation.Mode.None) continue;
                Vector3 v = sel.transform.position - pos;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > maxScore) { maxScore = score; best = sel; }
            }
            return best;
        }
    }

    public class Button : Selectable, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive()) isOn = !isOn;
        }
    }

    // A left-to-right slider from 0 to 1 (Unity's defaults); left and right step it by a tenth (or by 1 with whole numbers).
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_WholeNumbers) v = Mathf.Round(v);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        float StepSize => m_WholeNumbers ? 1f : 0.1f;

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive()) { base.OnMove(eventData); return; }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    if (FindSelectableOnLeft() == null) value -= StepSize; else base.OnMove(eventData);
                    break;
                case MoveDirection.Right:
                    if (FindSelectableOnRight() == null) value += StepSize; else base.OnMove(eventData);
                    break;
                default:
                    base.OnMove(eventData);
                    break;
            }
        }
        public override Selectable FindSelectableOnLeft() => navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft();
        public override Selectable FindSelectableOnRight() => navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight();
    }

    // Submit opens the list; while open, up/down move the highlight, submit picks it, cancel closes (as the item toggles do in Unity).
    public class Dropdown : Selectable, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }
        [Serializable] public class OptionDataList { [SerializeField] private List<OptionData> m_Options = new List<OptionData>(); public List<OptionData> options { get => m_Options; set => m_Options = value; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        int m_Highlight = -1;

        public List<OptionData> options { get => m_Options.options; set => m_Options.options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value
        {
            get => m_Value;
            set
            {
                // With an empty option list this clamps to 0 and fires the event whenever the
                // stored value was not already 0. During play, Unity's Dropdown ignores any value
                // set while the list is empty and also returns early when the unclamped value
                // equals the current one.
                int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(m_Value);
            }
        }
        public bool IsExpanded => m_Highlight >= 0;

        public void AddOptions(List<string> options) { foreach (string s in options) this.options.Add(new OptionData(s)); }

        public void Show() { if (IsActive() && options.Count > 0) m_Highlight = m_Value; }
        public void Hide() => m_Highlight = -1;

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsExpanded) { Show(); return; }
            int pick = m_Highlight;
            Hide();
            value = pick;
        }
        public virtual void OnCancel(BaseEventData eventData) => Hide();
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsExpanded) { base.OnMove(eventData); return; }
            if (eventData.moveDir == MoveDirection.Up) m_Highlight = Math.Max(0, m_Highlight - 1);
            else if (eventData.moveDir == MoveDirection.Down) m_Highlight = Math.Min(options.Count - 1, m_Highlight + 1);
        }
        public override void OnDeselect(BaseEventData eventData) { base.OnDeselect(eventData); Hide(); }
    }
}
