// Stand-in for the Unity UI: UnityEngine.EventSystems (EventSystem, handler interfaces, event data, ExecuteEvents).
// Host entries, as Unity's input module: EventSystem.current.MoveStandIn(MoveDirection), SubmitStandIn(), CancelStandIn().
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3 }

    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove((AxisEventData)d);

        // Components of target that implement T and are active and enabled (as Unity sends them).
        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T t)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                list.Add(t);
            }
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();
        static EventSystem() { EngineLoop.Resetting += () => s_EventSystems.Clear(); }

        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
        }

        [SerializeField] private GameObject m_FirstSelected;
        private GameObject m_CurrentSelected;
        private bool m_AlreadySelecting;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        protected virtual void OnEnable() { if (!s_EventSystems.Contains(this)) s_EventSystems.Add(this); }
        protected virtual void OnDisable() { s_EventSystems.Remove(this); }

        // Unity's input module selects the first selected object when it activates.
        protected virtual void Start()
        {
            if (m_CurrentSelected == null && m_FirstSelected != null) SetSelectedGameObject(m_FirstSelected);
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_AlreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_AlreadySelecting = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_AlreadySelecting = false; }
        }

        // ---- stand-in entries for the host (what Unity's standalone input module does with move/submit/cancel) ----
        GameObject SelectedOrFirst()
        {
            if (m_CurrentSelected == null && m_FirstSelected != null && m_FirstSelected.activeInHierarchy) SetSelectedGameObject(m_FirstSelected);
            return m_CurrentSelected;
        }

        public bool MoveStandIn(MoveDirection direction)
        {
            GameObject selected = SelectedOrFirst();
            return selected != null && ExecuteEvents.Execute(selected, new AxisEventData(this) { moveDir = direction }, ExecuteEvents.moveHandler);
        }

        public bool SubmitStandIn()
        {
            GameObject selected = SelectedOrFirst();
            return selected != null && ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.submitHandler);
        }

        public bool CancelStandIn()
        {
            GameObject selected = SelectedOrFirst();
            return selected != null && ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.cancelHandler);
        }

        /// <summary>
        /// Only the selection line is given here, unlike Unity, which also appends the current
        /// input module's state.
        /// </summary>
        public override string ToString() => "<b>Selected:</b>" + (m_CurrentSelected != null ? m_CurrentSelected.name : "");
    }
}
