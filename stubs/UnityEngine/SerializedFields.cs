// Stands in for the engine's serialization rules: which fields of a script are saved with its object
// (public and not [NonSerialized], or [SerializeField]; not static, const or readonly) and which values can be.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.Name.Contains("k__BackingField")) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        // Every serialized field of the type and its bases (base first), stopping at the engine's Object.
        internal static FieldInfo[] Of(Type type)
        {
            if (cache.TryGetValue(type, out var fields)) return fields;
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(Flags))
                    if (IsSerializedField(f)) list.Add(f);
            fields = list.ToArray();
            cache[type] = fields;
            return fields;
        }

        // A field by name anywhere in the type's chain (serialized or not; for prefab descriptions).
        internal static FieldInfo Named(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, Flags);
                if (f != null && !f.IsStatic) return f;
            }
            return null;
        }

        internal static bool IsObjectRef(Type t) { return typeof(Object).IsAssignableFrom(t); }

        internal static bool IsListType(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (IsListType(t)) return t.GetGenericArguments()[0];
            return null;
        }

        // A plain [Serializable] class the engine saves by value.
        internal static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || t.IsArray || t == typeof(string) || IsObjectRef(t)) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType || t.IsAbstract) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable;
        }

        // Is this a class of the game (not of the engine stand-ins or the runtime)?
        internal static bool IsGameType(Type t)
        {
            var a = t.Assembly;
            if (a == typeof(Object).Assembly || a == typeof(object).Assembly) return false;
            var n = a.GetName().Name;
            return !(n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("Newtonsoft"));
        }
    }
}
