// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour): the life cycle, messages by name, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;
        internal bool awoken;

        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        // Called when the component becomes active in the hierarchy: Awake once, then OnEnable if enabled.
        internal virtual void Activate()
        {
            if (!awoken) { awoken = true; Messages.Call(this, "Awake"); }
        }
        internal virtual void Deactivate() { }
        internal virtual void OnDestroyed() { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool isActive;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject == null || !awoken || !gameObject.activeInHierarchy) return;
                if (value) Enable(); else Disable();
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy && !destroyed;
        internal void SetEnabledSilently(bool value) => _enabled = value;

        internal override void Activate()
        {
            base.Activate();
            if (destroyed || gameObject == null || !gameObject.activeInHierarchy) return;
            if (_enabled && !isActive) Enable();
        }
        internal override void Deactivate()
        {
            if (isActive) Disable();
        }
        void Enable()
        {
            isActive = true;
            EngineLoop.Register(this);
            Messages.Call(this, "OnEnable");
        }
        void Disable()
        {
            isActive = false;
            Messages.Call(this, "OnDisable");
            OnBecameInactive();
        }
        internal virtual void OnBecameInactive() { }
        internal override void OnDestroyed()
        {
            if (awoken) Messages.Call(this, "OnDestroy");
            EngineLoop.Unregister(this);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new();


        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (gameObject == null || !gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step(null);
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToList()) co.Stop();
        }

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);

        internal override void OnBecameInactive()
        {
            if (!gameObject.activeInHierarchy) StopAllCoroutines();
        }
        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            StopAllCoroutines();
            EngineLoop.CancelInvoke(this, null);
        }
    }

    // Finds and calls the engine's messages (Awake, Start, Update, OnTriggerEnter...) by name, private ones included.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> Cache = new();

        public static MethodInfo Find(Type type, string name)
        {
            if (Cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return Cache[(type, name)] = m;
        }

        public static object Call(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            object result;
            try
            {
                result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                EngineLoop.Exceptions.Add(e.InnerException);
                Debug.LogException(e.InnerException);
                return null;
            }
            // Unity does not run Awake as a coroutine, but this stub does when Awake returns an
            // IEnumerator, just as it does for Start.
            if (result is IEnumerator routine && (name == "Start" || name == "Awake" || name.StartsWith("On")) && target is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
                return null;
            }
            return result;
        }
    }
}
