// Stand-in for Unity's serialization: which fields are serialized, the defaults a new component gets
// (empty arrays, lists, strings and [Serializable] objects), and Instantiate's copy of a hierarchy,
// whose references into the original hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        private const int MaxDepth = 7;
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static FieldInfo FindField(Type type, string name)
        {
            for(Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, InstanceFields);
                if(f != null)
                    return f;
            }
            return null;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for(Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            foreach(Type t in chain)
                foreach(FieldInfo f in t.GetFields(InstanceFields))
                    if(IsSerialized(f))
                        yield return f;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if(f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)))
                return false;
            if(!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if(t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        private static bool IsSerializableElement(Type t)
        {
            if(t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // Unity also serializes built-in types such as Vector4, Bounds and AnimationCurve;
            // here any type not in this list passes only through IsSerializableClass.
            if(t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Color32) || t == typeof(Rect) || t == typeof(Quaternion))
                return true;
            return IsSerializableClass(t);
        }

        private static bool IsSerializableClass(Type t)
        {
            return !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System";
        }

        #region Defaults

        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if(depth > MaxDepth)
                return;
            foreach(FieldInfo f in SerializedFields(target.GetType()))
            {
                if(f.GetValue(target) != null)
                    continue;
                object value = DefaultFor(f.FieldType, depth);
                if(value != null)
                    f.SetValue(target, value);
            }
        }

        private static object DefaultFor(Type t, int depth)
        {
            if(t == typeof(string))
                return string.Empty;
            if(t.IsArray)
                return Array.CreateInstance(t.GetElementType(), 0);
            if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(t);
            if(t.IsClass && IsSerializableClass(t))
            {
                object instance = Activator.CreateInstance(t, true);
                ApplyDefaults(instance, depth + 1);
                return instance;
            }
            return null;
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original)
        {
            GameObject source = Object.GameObjectOf(original);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Engine.suspendAwake++;
            try
            {
                clone = CopyTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach(KeyValuePair<Object, Object> pair in map)
                    if(pair.Key is Component from && !(from is Transform))
                        CopyFields(from, pair.Value, map, 0);
            }
            finally
            {
                Engine.suspendAwake--;
            }
            Engine.AwakeTree(clone);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            if(!source.activeSelf)
                copy.SetActive(false);
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localEulerAngles = from.localEulerAngles;
            ((RectTransform)to).sizeDelta = ((RectTransform)from).sizeDelta;
            map[from] = to;
            foreach(Component c in source.components)
            {
                if(c is Transform)
                    continue;
                Component component = (Component)Activator.CreateInstance(c.GetType(), true);
                component.gameObject = copy;
                copy.components.Add(component);
                if(component is MonoBehaviour behaviour)
                    Engine.behaviours.Add(behaviour);
                map[c] = component;
            }
            foreach(Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(to, false);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach(FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
            ApplyDefaults(to, depth);
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if(value == null)
                return null;
            if(value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if(value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for(int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), element, map, depth), i);
                return copy;
            }
            if(value is IList list && type.IsGenericType)
            {
                Type element = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach(object item in list)
                    copy.Add(CopyValue(item, element, map, depth));
                return copy;
            }
            if(type.IsClass && type != typeof(string))
            {
                if(depth >= MaxDepth)
                    return null;
                // The copy keeps the value's runtime type, so a subclass instance stays a
                // subclass; Unity's default serialization rebuilds such a field as its declared
                // type.
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        #endregion
    }
}
