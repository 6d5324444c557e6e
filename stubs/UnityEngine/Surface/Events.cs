// Stand-in for UnityEngine.Events (UnityAction delegates; UnityEvent with inspector-wired and runtime listeners).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Stand-in: an inspector-wired ("persistent") call, as the layout loader sets it. The target is a
        // GameObject (the first component having the method is called) or a Component. argument == null and
        // a method with parameters = a dynamic call that receives the event's own arguments.
        [Serializable]
        public sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
            public bool hasArgument;
        }

        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> calls = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) calls.Add(d); }
        /// <summary>
        /// Only the last listener equal to d is removed in this stub, while Unity's RemoveListener
        /// removes every runtime listener with the same target and method.
        /// </summary>
        protected void Remove(Delegate d) { int i = calls.LastIndexOf(d); if (i >= 0) calls.RemoveAt(i); }
        public void RemoveAllListeners() => calls.Clear();
        public int GetPersistentEventCount() => persistentCalls.Count;

        public void AddPersistentCall(Object target, string methodName) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        public void AddPersistentCall(Object target, string methodName, object argument) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });

        // Stand-in for Instantiate: a copy with the persistent calls (targets passed through remap), no runtime listeners.
        public UnityEventBase CloneForInstantiate(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = new List<Delegate>();
            copy.persistentCalls = new List<PersistentCall>();
            foreach (var p in persistentCalls)
                copy.persistentCalls.Add(new PersistentCall { target = remap != null ? remap(p.target) : p.target, methodName = p.methodName, argument = p.argument, hasArgument = p.hasArgument });
            return copy;
        }

        // Invoke: persistent calls first, then runtime listeners (snapshots, so listeners may change the lists).
        protected void InvokePersistentCalls(object[] args) { foreach (var p in persistentCalls.ToArray()) InvokePersistent(p, args); }
        protected Delegate[] RuntimeCalls() => calls.ToArray();

        static void InvokePersistent(PersistentCall p, object[] args)
        {
            if ((object)p.target == null || !p.target || string.IsNullOrEmpty(p.methodName)) return;
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            object receiver = null; MethodInfo method = null;
            var candidates = new List<object>();
            if (p.target is GameObject go) candidates.AddRange(go.GetComponents<Component>()); else candidates.Add(p.target);
            foreach (var c in candidates)
            {
                if (c == null) continue;
                for (var t = c.GetType(); t != null && method == null; t = t.BaseType)
                    foreach (var m in t.GetMethods(F | BindingFlags.DeclaredOnly))
                        if (m.Name == p.methodName && m.GetParameters().Length <= 1) { method = m; break; }
                if (method != null) { receiver = c; break; }
            }
            if (method == null) { Debug.LogError("UnityEvent: no method " + p.methodName + " on " + p.target.name); return; }
            var ps = method.GetParameters();
            object[] callArgs;
            if (ps.Length == 0) callArgs = null;
            else if (p.hasArgument) callArgs = new[] { ConvertArg(p.argument, ps[0].ParameterType) };
            else if (args.Length == 1) callArgs = args;
            else callArgs = new[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
            try { method.Invoke(receiver, callArgs); }
            catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static object ConvertArg(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return v is string s ? Enum.Parse(t, s) : Enum.ToObject(t, Convert.ToInt64(v));
            return Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistentCalls(Array.Empty<object>()); foreach (UnityAction d in RuntimeCalls()) d(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { InvokePersistentCalls(new object[] { arg0 }); foreach (UnityAction<T0> d in RuntimeCalls()) d(arg0); }
    }

}
