// Stand-in for the Unity engine's JSON serializer (UnityEngine.JsonUtility), following Unity's field rules on top of Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (ReferenceEquals(obj, null)) return "";
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            var previous = UnityJsonResolver.Writer;
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                UnityJsonResolver.Writer = w;
                try { JsonSerializer.Create(Settings).Serialize(w, obj, obj.GetType()); }
                finally { UnityJsonResolver.Writer = previous; }
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            try { return JsonConvert.DeserializeObject(json, type, Settings) ?? UnityJsonResolver.Create(type); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // Fields present in the JSON are written into the object; the others keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (ReferenceEquals(objectToOverwrite, null)) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite.GetType().IsValueType) throw new ArgumentException("Cannot overwrite a value type in place.");
            try { JsonConvert.PopulateObject(json, objectToOverwrite, Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityJsonResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize, // bounded by the depth limit below
            DateParseHandling = DateParseHandling.None,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            Culture = CultureInfo.InvariantCulture,
        };
    }

    // Unity's rules: public or [SerializeField] instance fields (inherited ones first), not readonly/const/[NonSerialized],
    // of a serializable type; no properties; UnityEngine.Object references and unsupported types are left out.
    // Null strings, lists and [Serializable] objects are written as "", [] and a default object, as Unity does.
    sealed class UnityJsonResolver : DefaultContractResolver
    {
        const int MaxDepth = 10; // Unity's nesting limit for serializable classes

        static bool IsEngineObject(Type t) => typeof(Object).IsAssignableFrom(t);

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsPlainSerializable(Type t)
        {
            // decimal counts as a plain serializable value here, but Unity's serializer does not
            // support System.Decimal fields, so Unity would leave such a field out.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsArray || t.IsPointer || t.IsByRef || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || IsEngineObject(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false; // Dictionary, DateTime, Nullable...: not Unity-serializable
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializableFieldType(Type t)
        {
            var e = ElementType(t);
            if (e != null) return ElementType(e) == null && IsPlainSerializable(e); // no nested lists/arrays
            return IsPlainSerializable(t);
        }

        internal static object Create(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        protected override JsonContract CreateContract(Type t)
        {
            // Plain values and lists go the usual way; every other type is an object of fields (no converters, ISerializable...).
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || ElementType(t) != null
                || t == typeof(object) || Nullable.GetUnderlyingType(t) != null || t.IsInterface || t.IsAbstract)
                return base.CreateContract(t);
            var c = CreateObjectContract(t);
            c.DefaultCreator = () => Create(t);
            c.DefaultCreatorNonPublic = false;
            return c;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var chain = new List<Type>();
            for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                if (IsEngineObject(t) && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)) break;
                chain.Insert(0, t);
            }
            var members = new List<MemberInfo>();
            var names = new HashSet<string>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var t in chain)
                foreach (var f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue; // auto-property backing fields
                    if (!IsSerializableFieldType(f.FieldType) || !names.Add(f.Name)) continue;
                    members.Add(f);
                }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            var f = (FieldInfo)member;
            var type = f.FieldType;
            p.PropertyName = f.Name;
            p.Readable = p.Writable = true;
            p.Ignored = false;
            p.Order = null;
            p.Converter = null;
            p.TypeNameHandling = TypeNameHandling.None;
            p.DefaultValueHandling = DefaultValueHandling.Include;
            p.NullValueHandling = NullValueHandling.Ignore;
            bool isList = ElementType(type) != null;
            // Lists are replaced, not appended to; nested objects are filled in place.
            p.ObjectCreationHandling = isList ? ObjectCreationHandling.Replace : ObjectCreationHandling.Auto;
            bool nestedObject = !type.IsValueType && type != typeof(string) && !isList;
            p.ShouldSerialize = _ => CurrentDepth() <= (nestedObject || isList ? MaxDepth * 2 : int.MaxValue);
            p.ValueProvider = new NullToDefaultProvider(p.ValueProvider, type);
            return p;
        }

        // The nesting depth of the writer that is writing right now, read off its path ("a.b[0].c").
        [ThreadStatic] internal static JsonWriter Writer;
        static int CurrentDepth()
        {
            string path = Writer?.Path; if (string.IsNullOrEmpty(path)) return 0;
            int d = 1; foreach (char ch in path) if (ch == '.' || ch == '[') d++;
            return d;
        }

        sealed class NullToDefaultProvider : IValueProvider
        {
            readonly IValueProvider _inner; readonly Type _type;
            public NullToDefaultProvider(IValueProvider inner, Type type) { _inner = inner; _type = type; }
            public void SetValue(object target, object value) => _inner.SetValue(target, value);
            // A null field gets its default object set, as Unity's serializer never leaves one null, so that reading
            // JSON into it fills the field itself.
            public object GetValue(object target)
            {
                var value = _inner.GetValue(target);
                if (value != null || _type.IsValueType) return value;
                value = Create(_type);
                _inner.SetValue(target, value);
                return value;
            }
        }
    }
}
