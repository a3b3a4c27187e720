// Stand-in for the Unity engine: coroutines and yield instructions (WaitForSeconds, WaitForFixedUpdate, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_WaitTime;
        float m_WaitUntil = -1f;
        public WaitForSecondsRealtime(float time) { m_WaitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + m_WaitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1f; }
    }

    // A running coroutine: a stack of IEnumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Immediate, Fixed, Update, EndOfFrame }
        enum Wait { NextFrame, Seconds, Fixed, EndOfFrame, Coroutine, Async }

        internal readonly MonoBehaviour m_Owner;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Wait m_Wait;
        float m_Until;
        int m_Frame;
        Coroutine m_WaitFor;
        AsyncOperation m_Async;
        bool m_Running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }

        // Whether the coroutine may resume in this phase.
        bool Ready(Phase phase)
        {
            switch (m_Wait)
            {
                case Wait.NextFrame: return phase == Phase.Update && Time.frameCount > m_Frame;
                case Wait.Seconds: return phase == Phase.Update && Time.frameCount > m_Frame && Time.time >= m_Until;
                case Wait.Fixed: return phase == Phase.Fixed;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
                case Wait.Coroutine: return m_WaitFor.m_Done && phase != Phase.Immediate;
                case Wait.Async: return m_Async.isDone && phase == Phase.Update;
            }
            return false;
        }

        internal void Tick(Phase phase)
        {
            if (m_Done || m_Running || !Ready(phase)) return;
            Step(phase);
        }

        internal void Step(Phase phase)
        {
            m_Running = true;
            try
            {
                while (!m_Done)
                {
                    if (m_Owner.m_Destroyed || !m_Owner.gameObject.activeInHierarchy) { Stop(); return; }
                    IEnumerator top = m_Stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception e)
                    {
                        Debug.LogException(e, m_Owner);
                        Stop();
                        return;
                    }
                    if (m_Done) return;
                    if (!more)
                    {
                        m_Stack.Pop();
                        if (m_Stack.Count == 0) { Stop(); return; }
                        continue;
                    }
                    object y = top.Current;
                    m_Frame = Time.frameCount;
                    switch (y)
                    {
                        case null: m_Wait = Wait.NextFrame; return;
                        case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.time + w.m_Seconds; return;
                        case WaitForFixedUpdate _: m_Wait = Wait.Fixed; return;
                        case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; return;
                        case Coroutine c:
                            if (c.m_Done) continue;
                            m_Wait = Wait.Coroutine; m_WaitFor = c; return;
                        case AsyncOperation a:
                            if (a.isDone) { m_Wait = Wait.NextFrame; return; }
                            m_Wait = Wait.Async; m_Async = a; return;
                        case CustomYieldInstruction cy:
                            if (!cy.keepWaiting) { m_Wait = Wait.NextFrame; return; }
                            m_Stack.Push(cy); m_Wait = Wait.NextFrame; return;
                        case IEnumerator nested:
                            m_Stack.Push(nested); continue;
                        default: m_Wait = Wait.NextFrame; return;
                    }
                }
            }
            finally { m_Running = false; }
        }
    }
}
