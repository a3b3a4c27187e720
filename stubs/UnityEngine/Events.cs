// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction). Listeners added from code stand for the calls a scene wires.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // the listeners; serialized so that Instantiate copies them (they stand for a scene's persistent calls)
        [SerializeField] private List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected void RemoveCall(Delegate call) { m_Calls.RemoveAll(d => Equals(d, call)); }
        // a copy, so listeners added or removed while invoking take effect at the next Invoke (as in Unity)
        protected Delegate[] Calls() => m_Calls.ToArray();

        /// <summary>
        /// Unity counts only calls set up in the inspector; listeners added by AddListener are not
        /// counted there.
        /// </summary>
        public int GetPersistentEventCount() => m_Calls.Count; // the code-added listeners stand for the persistent calls
        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (Delegate d in Calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }
}
