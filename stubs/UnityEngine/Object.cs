// Stand-in for the Unity engine (UnityEngine.Object): identity, destruction, Instantiate and the object registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        internal bool destroyed;
        string _name;

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => _id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a)) return !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => _id;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t > 0f) EngineLoop.Schedule(Time.time + t, () => Destroy(obj));
            else EngineLoop.QueueDestroy(obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (!Alive(obj)) return;
            switch (obj)
            {
                case GameObject go: go.DestroyHierarchy(); break;
                // Destroying a Transform here destroys its whole GameObject; Unity refuses this
                // and logs an error instead.
                case Transform tr: DestroyNow(tr.gameObject); break;
                case Component c: c.gameObject.RemoveComponent(c); break;
                default: obj.destroyed = true; break;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.All.ToList())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T g) list.Add(g);
                foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            }
            return list.ToArray();
        }

        // ---- Instantiate: copies the whole hierarchy and every serialized field, remapping references inside it.
        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, null, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)CloneObject(original, parent, null, null, instantiateInWorldSpace);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)CloneObject(original, null, position, rotation, true);

        static Object CloneObject(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var rootCopy = srcGo.CloneStructure(map);
            rootCopy.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc) CopyFields(sc, pair.Value, map);
            if (parent != null) rootCopy.transform.SetParent(parent, worldStays);
            if (pos.HasValue) rootCopy.transform.position = pos.Value;
            if (rot.HasValue) rootCopy.transform.rotation = rot.Value;
            rootCopy.ActivateCopies();
            return original is GameObject ? rootCopy : (Object)map[original];
        }

        static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new();
        internal static FieldInfo[] SerializedFields(Type t)
        {
            if (_fieldCache.TryGetValue(t, out var f)) return f;
            var list = new List<FieldInfo>();
            bool engineType = t.Assembly == typeof(Object).Assembly;
            for (var c = t; c != null && c != typeof(Object) && c != typeof(Component) && c != typeof(Behaviour) && c != typeof(MonoBehaviour) && c != typeof(object); c = c.BaseType)
            {
                bool engine = c.Assembly == typeof(Object).Assembly;
                foreach (var fi in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsNotSerialized || fi.IsInitOnly || typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
                    if (engine || engineType || fi.IsPublic || fi.IsDefined(typeof(SerializeField), true)) list.Add(fi);
                }
            }
            return _fieldCache[t] = list.ToArray();
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var fi in SerializedFields(src.GetType()))
                fi.SetValue(dst, CopyValue(fi.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy, while Unity's serializer gives a null field of
            // a serializable class a fresh default instance.
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            // An object reached twice is copied once, so two fields sharing one instance still
            // share its copy; Unity makes independent copies unless the field uses
            // SerializeReference.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (t.IsSerializable || t.Assembly == typeof(Object).Assembly)
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); } catch { return v; }
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            // A value of any other class is shared with the original, while Unity does not
            // serialize such values, so its clone keeps what the constructor or field initializer
            // gave.
            return v;
        }
    }
}
