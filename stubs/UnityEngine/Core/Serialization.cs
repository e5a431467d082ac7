// Part of the stand-in for Unity (not Unity's code): what Unity's serializer gives scripts — serialized
// fields copied by Instantiate, and no null [Serializable] class, array, List or string on a new component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        // Unity's serializer stops nesting serializable classes at this depth.
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields: public or [SerializeField], not [NonSerialized], readonly or const, of a
        // type Unity serializes; base classes included.
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
                        (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Any struct passes here, with or without [Serializable], and so do non-generic .NET
            // structs such as DateTime and decimal; Unity's serializer skips a custom struct that
            // lacks [Serializable] and does not serialize DateTime or decimal.
            if (t.IsValueType) return !t.IsGenericType || t.Assembly != typeof(object).Assembly;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }

        private static bool IsElement(Type t) => !t.IsArray && !IsList(t) && IsSerializable(t);
        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // A [Serializable] class of the scripts or the stand-in (not the .NET library's own types).
        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) &&
            !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) &&
            t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

        private static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // Fills null serialized [Serializable] class, array, List and string fields with new, empty ones.
        internal static void FillDefaults(object obj, int depth = 0)
        {
            if (depth >= MaxDepth) return;
            foreach (var f in Fields(obj.GetType()))
            {
                var value = f.GetValue(obj);
                if (value == null)
                {
                    value = NewDefault(f.FieldType, depth);
                    if (value != null) f.SetValue(obj, value);
                }
                else if (IsSerializableClass(value.GetType()))
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        private static object NewDefault(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (IsList(type)) return Activator.CreateInstance(type);
            if (!IsSerializableClass(type) || depth + 1 >= MaxDepth) return null;
            var o = New(type);
            FillDefaults(o, depth + 1);
            return o;
        }

        // Copies src's serialized fields into dst: classes, arrays and lists are copied, not shared;
        // Unity objects found in map (the cloned hierarchy) point at their clones.
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return depth < MaxDepth ? NewDefault(type, depth) : null;
            if (value is Object uo) return map.TryGetValue(uo, out var clone) ? clone : uo;
            if (value is string || value.GetType().IsValueType) return value;
            if (value is Array array)
            {
                var elementType = array.GetType().GetElementType();
                var copy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), elementType, map, depth + 1), i);
                return copy;
            }
            if (value is IList list && IsList(value.GetType()))
            {
                var elementType = value.GetType().GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, elementType, map, depth + 1));
                return copy;
            }
            if (depth + 1 >= MaxDepth) return null;
            // The copy keeps the value's runtime type and every serialized field of that type,
            // whereas Unity's serializer, on a field without [SerializeReference], rebuilds the
            // value as the field's declared type and drops a subclass's extra fields.
            var o = New(value.GetType());
            CopyFields(value, o, map, depth + 1);
            return o;
        }
    }

    internal static class Cloner
    {
        // Instantiate: a new hierarchy with new component instances, serialized fields copied and
        // references into the original hierarchy pointing at the clones; the root's name gets "(Clone)".
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unity's Instantiate also copies other Objects such as a ScriptableObject, while this
            // stub throws for anything that is neither a GameObject nor a Component.
            if (source == null) throw new NotSupportedException("The stand-in instantiates GameObjects and Components only.");

            var map = new Dictionary<Object, Object>(new ReferenceComparer());
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(source, null, map, pairs);
            foreach (var (src, dst) in pairs) Serializer.CopyFields(src, dst, map, 0);
            root.name = source.name + "(Clone)";

            Transform t = root.transform;
            if (parent != null) t.AttachTo(parent);
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null)
            {
                t.m_LocalPosition = source.transform.position;
                t.m_LocalRotation = source.transform.rotation;
            }
            if (root.activeInHierarchy) Lifecycle.ActivityChanged(root, false);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { m_ActiveSelf = src.m_ActiveSelf, m_Tag = src.m_Tag, m_Layer = src.m_Layer };
            if (src.transform is RectTransform) dst.UseRectTransform();
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add((src.transform, dst.transform));
            if (parent != null) dst.transform.AttachTo(parent);
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.m_Children.ToArray()) CloneTree(child.m_GameObject, dst.transform, map, pairs);
            return dst;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y) => ReferenceEquals(x, y);
            public int GetHashCode(Object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
