// Stand-in for the Unity engine (UnityEngine.GameObject): components, activity, tags, hierarchy life cycle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new();
        internal readonly List<Component> components = new();
        internal int sceneHandle;
        bool _activeSelf = true;

        /// <summary>
        /// Any string is stored here; Unity's setter rejects a tag that is not defined in the
        /// project's tag list with an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// There is no range check in this stub; Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, typeof(Transform), components, true) { }
        internal GameObject(string name, Type transformType, Type[] components, bool unused)
        {
            this.name = name;
            sceneHandle = SceneManagement.SceneManager.CurrentHandle;
            All.Add(this);
            transform = (Transform)Activator.CreateInstance(transformType ?? typeof(Transform), true);
            Attach(transform);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                var rt = transform.ToRect();
                components[components.IndexOf(transform)] = rt;
                transform.destroyed = true;
                transform = rt;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            // Unlike Unity, the components named in a RequireComponent attribute on the type are
            // not added alongside the new one.
            var c = (Component)Activator.CreateInstance(type, true);
            c.name = name;
            Attach(c);
            if (activeInHierarchy && !SceneManagement.SceneManager.Building) c.Activate();
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => !c.destroyed && c is T);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            // Every object up the parent chain is searched, active or not; Unity's parameterless
            // GetComponentsInParent skips components on inactive objects.
            for (var t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            bool nowActive = activeInHierarchy;
            if (wasActive == nowActive) return;
            if (nowActive) ActivateTree(); else DeactivateTree();
        }

        internal void ActivateTree()
        {
            if (SceneManagement.SceneManager.Building) return;
            foreach (var c in components.ToList()) if (!c.destroyed && _activeSelf) c.Activate();
            foreach (var child in transform.children.ToList())
                if (child.gameObject._activeSelf && activeInHierarchy) child.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (var child in transform.children.ToList())
                if (child.gameObject._activeSelf) child.gameObject.DeactivateTree();
            foreach (var c in components.ToList()) if (!c.destroyed) c.Deactivate();
        }

        internal void RemoveComponent(Component c)
        {
            if (activeInHierarchy) c.Deactivate();
            c.OnDestroyed();
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyHierarchy()
        {
            if (destroyed) return;
            if (activeInHierarchy) DeactivateTree();
            DestroyAll();
            transform.SetParent(null, false);
        }
        void DestroyAll()
        {
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyAll();
            foreach (var c in components.ToList()) { c.OnDestroyed(); c.destroyed = true; }
            destroyed = true;
            All.Remove(this);
        }

        // Instantiate support: a structural copy of the hierarchy (objects, transforms, components), inactive until ActivateCopies.
        internal GameObject CloneStructure(Dictionary<object, object> map)
        {
            var copy = new GameObject(name, transform.GetType(), null, true) { tag = tag, layer = layer, _activeSelf = false };
            copy.pendingActive = _activeSelf;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (var c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.name = copy.name;
                copy.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledSilently(b.enabled);
                map[c] = nc;
            }
            foreach (var child in transform.children)
            {
                var cc = child.gameObject.CloneStructure(map);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }
        bool pendingActive;
        internal void ActivateCopies()
        {
            RestoreActive(this);
            if (activeInHierarchy) ActivateTree();
        }
        static void RestoreActive(GameObject go)
        {
            go._activeSelf = go.pendingActive;
            foreach (var child in go.transform.children) RestoreActive(child.gameObject);
        }
    }
}
