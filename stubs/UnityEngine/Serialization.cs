// The engine's serialized fields and its copies: Instantiate copies a GameObject tree with its
// scripts' serialized fields, references inside the tree pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        // The fields the engine keeps: public or [SerializeField], of a type it can keep.
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        continue;
                    if (Kept(f.FieldType))
                        yield return f;
                }
            }
        }

        private static bool Kept(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // Through this recursion an array or list whose elements are themselves arrays or
            // lists is kept here, unlike Unity, which does not serialize nested arrays or lists.
            if (t.IsArray)
                return Kept(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Kept(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Namespace == "UnityEngine")
                return true;
            return t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static Object Copy(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            PlayerLoop.Build(() =>
            {
                GameObject copy = CopyTree(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    Behaviour b = pair.Key as Behaviour;
                    if (b != null)
                        ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields(pair.Key, pair.Value, map);
                }
            });
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            Transform from = source.transform, to = copy.transform;
            to.m_Parent = parent;
            if (parent != null)
                parent.m_Children.Add(to);
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.m_Components)
                if (!(c is Transform) && !c.m_Destroyed)
                    map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in from.m_Children)
                CopyTree(child.m_GameObject, to, map);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field of a serializable class type stays null in the copy here, unlike Unity,
            // which gives such a field a new instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value.GetType().IsValueType && value.GetType().Namespace == "UnityEngine")
                return value;
            object instance = FormatterServices.GetUninitializedObject(value.GetType());
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
