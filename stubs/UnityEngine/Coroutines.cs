// Stand-in for UnityEngine (engine core): Coroutine, the yield instructions and the scheduler that runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        internal object m_Wait;          // what it waits for: null (next frame), WaitForSeconds, ... or a Coroutine
        internal float m_Until;
        internal int m_YieldFrame;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        internal Action m_OnActivate;
        bool m_AllowSceneActivation = true;

        public bool isDone => IsDone();
        public float progress => IsDone() ? 1f : m_Progress;
        internal virtual bool IsDone() => m_IsDone;
        public int priority { get; set; }
        public bool allowSceneActivation { get => m_AllowSceneActivation; set => m_AllowSceneActivation = value; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (m_IsDone) return;
            m_Progress = 1f;
            m_IsDone = true;
            completed?.Invoke(this);
        }
    }

    // Runs the coroutines of all behaviours; driven by the frame loop in EngineHost.
    internal sealed class CoroutineScheduler
    {
        readonly List<Coroutine> m_Running = new List<Coroutine>();

        internal Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            m_Running.Add(co);
            Step(co);
            return co;
        }

        internal void Stop(MonoBehaviour owner, Coroutine co) { if (co.m_Owner == owner) Finish(co); }
        internal void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in m_Running.ToArray()) if (co.m_Owner == owner && co.m_Root == routine) Finish(co);
        }
        internal void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var co in m_Running.ToArray()) if (co.m_Owner == owner && co.m_MethodName == methodName) Finish(co);
        }
        internal void StopAll(MonoBehaviour owner)
        {
            foreach (var co in m_Running.ToArray()) if (co.m_Owner == owner) Finish(co);
        }
        internal void Clear() => m_Running.Clear();

        void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Stack.Clear();
            m_Running.Remove(co);
            // Coroutines that wait on this one go on at once.
            foreach (var waiter in m_Running.ToArray())
                if (!waiter.m_Done && waiter.m_Wait == co) { waiter.m_Wait = null; Step(waiter); }
        }

        void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Owner == null || co.m_Owner.m_GameObject == null || !co.m_Owner.m_GameObject.activeInHierarchy) { Finish(co); return; }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                co.m_YieldFrame = Time.frameCount;
                switch (current)
                {
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        co.m_Wait = other;
                        return;
                    case WaitForSeconds wait:
                        co.m_Wait = wait;
                        co.m_Until = Time.time + wait.m_Seconds;
                        return;
                    default:
                        co.m_Wait = current;   // null, numbers, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation, ...
                        return;
                }
            }
        }

        // Resumes what waits for the next frame, a time or an operation (after Update).
        internal void RunUpdatePhase()
        {
            foreach (var co in m_Running.ToArray())
            {
                if (co.m_Done) continue;
                bool resume;
                switch (co.m_Wait)
                {
                    case Coroutine _: case WaitForEndOfFrame _: case WaitForFixedUpdate _: resume = false; break;
                    case WaitForSeconds _: resume = co.m_YieldFrame < Time.frameCount && Time.time >= co.m_Until; break;
                    case AsyncOperation op: resume = op.isDone; break;
                    default: resume = co.m_YieldFrame < Time.frameCount; break;
                }
                if (resume) { co.m_Wait = null; Step(co); }
            }
        }

        internal void RunPhase<T>()
        {
            foreach (var co in m_Running.ToArray())
                if (!co.m_Done && co.m_Wait is T) { co.m_Wait = null; Step(co); }
        }

        internal void StopInactive()
        {
            foreach (var co in m_Running.ToArray())
                if (co.m_Owner == null || co.m_Owner.m_GameObject == null || !co.m_Owner.m_GameObject.activeInHierarchy) Finish(co);
        }
    }
}
