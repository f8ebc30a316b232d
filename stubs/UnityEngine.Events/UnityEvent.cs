// Stand-in for Unity's events (UnityEngine.Events): UnityEvent and UnityEvent<T> with runtime listeners, plus the scene's persistent listeners that the host wires.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener set in the scene or prefab: a method by name on an object (Instantiate points it at the copy), with an optional fixed argument.
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        // Persistent listeners belong to the scene and are copied by Instantiate; runtime ones (AddListener) are not, as in Unity.
        [SerializeField] List<PersistentCall> m_PersistentCalls = new();
        [SerializeField] List<Delegate> m_PersistentDelegates = new();
        [NonSerialized] List<Delegate> m_Calls = new();

        internal void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }
        internal void RemoveCall(Delegate call) => m_Calls.RemoveAll(d => d.Equals(call));
        internal void AddPersistentCall(Delegate call)
        {
            if (call == null) return;
            if (call.Target is Object o && !call.Method.IsStatic && !call.Method.Name.Contains('<'))
                m_PersistentCalls.Add(new PersistentCall { target = o, methodName = call.Method.Name });
            else m_PersistentDelegates.Add(call);
        }

        /// <summary>Removes the listeners added by code; those set in the scene stay, as in Unity.</summary>
        public void RemoveAllListeners() => m_Calls.Clear();

        /// <summary>Host (the scene's wiring; not Unity's API): a listener set in the inspector that calls target's method by name
        /// (a property by its setter, e.g. "set_enabled"). It survives RemoveAllListeners, and Instantiate points it at the copied target.</summary>
        public void AddPersistentListener(Object target, string methodName)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        /// <summary>Host: as above, with a fixed argument for the method (int, float, string, bool or an engine object).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });

        // Persistent listeners first, then runtime ones, as Unity calls them; a listener's exception reaches the caller.
        internal void InvokeAll(object[] args, Action<Delegate> call)
        {
            foreach (var pc in m_PersistentCalls.ToList()) CallPersistent(pc, args);
            foreach (var d in m_PersistentDelegates.ToList()) call(d);
            foreach (var d in m_Calls.ToList()) call(d);
        }

        static void CallPersistent(PersistentCall pc, object[] args)
        {
            if (pc.target == null || string.IsNullOrEmpty(pc.methodName)) return; // a missing target is skipped, as in Unity
            var methods = new List<MethodInfo>();
            for (var t = pc.target.GetType(); t != null; t = t.BaseType)
                methods.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == pc.methodName));
            object[] callArgs = pc.hasArgument ? new[] { pc.argument } : args;
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == callArgs.Length)
                         ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0)
                         ?? throw new MissingMethodException(pc.target.GetType().Name, pc.methodName);
            try { method.Invoke(pc.target, method.GetParameters().Length == 0 ? null : callArgs); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(Array.Empty<object>(), d => ((UnityAction)d)());
        /// <summary>Host: a persistent (scene) listener given as a delegate; see AddPersistentListener(Object, string).</summary>
        public void AddPersistentListener(UnityAction call) => AddPersistentCall(call);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
        /// <summary>Host: a persistent (scene) listener given as a delegate; see AddPersistentListener(Object, string).</summary>
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistentCall(call);
    }
}
