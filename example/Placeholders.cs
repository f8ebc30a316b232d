// The missing art and layout: every unset engine-typed field of a scene object gets a blank placeholder.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static class Placeholders
    {
        static readonly Assembly Engine = typeof(GameObject).Assembly;

        /// <summary>Fills the unset engine-typed serialized fields of every component under root.</summary>
        public static void Fill(GameObject root)
        {
            foreach (var c in root.GetComponentsInChildren<Component>(true)) FillFields(c, c.gameObject);
        }

        static void FillFields(object target, GameObject owner)
        {
            for (var t = target.GetType(); t != null && t.Assembly != Engine; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized) continue;
                    if (f.GetValue(target) is UnityEngine.Object o && o) continue;
                    var blank = Blank(f.FieldType, f.Name, owner);
                    if (blank != null) f.SetValue(target, blank);
                }
        }

        /// <summary>A blank engine object of the given type, a child of owner when it lives on a GameObject.</summary>
        public static UnityEngine.Object Blank(Type type, string name, GameObject owner)
        {
            if (type.Assembly != Engine || !typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject)) return go;
                if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(type)) go.AddComponent<UnityEngine.UI.Image>();
                return typeof(Transform).IsAssignableFrom(type) ? go.AddComponent(type) ?? go.transform : go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            var blank = (UnityEngine.Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }
    }
}
