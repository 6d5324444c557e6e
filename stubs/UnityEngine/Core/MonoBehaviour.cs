// Stand-in for UnityEngine.MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // lifecycle state, driven by Engine
        internal bool m_Awoken, m_Live, m_Started, m_StartQueued;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            co.Step(); // runs to the first yield now, as Unity does
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            var co = StartCoroutine(e);
            if (co != null) co.m_MethodName = methodName;
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in m_Coroutines.ToArray()) if (c.m_Root == routine) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;          // what the routine waits for
        internal float m_ResumeAt;       // WaitForSeconds: Time.time / realtime to resume at
        internal int m_YieldFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Root = routine; m_Stack.Push(routine); }

        internal void Stop() { m_Done = true; m_Stack.Clear(); m_Owner.m_Coroutines.Remove(this); }

        // Is the thing waited for there? endOfFrame: called in the end-of-frame pass.
        internal bool Ready(bool endOfFrame)
        {
            if (m_Done) return false;
            switch (m_Wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= m_ResumeAt && Time.frameCount > m_YieldFrame;
                case WaitForSecondsRealtime _: return !endOfFrame && Time.realtimeSinceStartup >= m_ResumeAt;
                case Coroutine c: return !endOfFrame && c.m_Done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                // Anything else, including null and WaitForFixedUpdate, resumes in the normal pass
                // of a later frame; Unity resumes a WaitForFixedUpdate after the next physics step
                // instead.
                default: return !endOfFrame && Time.frameCount > m_YieldFrame;
            }
        }

        internal void Step()
        {
            while (m_Stack.Count > 0 && !m_Done)
            {
                var e = m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (m_Done) return;
                if (!moved) { m_Stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { m_Stack.Push(nested); continue; }
                m_Wait = y;
                m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) m_ResumeAt = Time.time + w.m_Seconds;
                else if (y is WaitForSecondsRealtime r) m_ResumeAt = Time.realtimeSinceStartup + r.waitTime;
                return;
            }
            if (!m_Done) Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // A custom yield instruction is an enumerator that keeps the coroutine waiting while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction { public float waitTime { get; set; } public WaitForSecondsRealtime(float time) { waitTime = time; } }
}
