// Stand-in for Unity's Instantiate: clones the whole GameObject hierarchy of the original. Project
// scripts copy their Unity-serialized fields (public or [SerializeField], not static/readonly/
// [NonSerialized], of serializable types, deep); engine components (types of this Stubs assembly)
// copy all their instance fields. Object references into the cloned hierarchy point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_Stubs = typeof(Object).Assembly;
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> s_Plans = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();

        internal static T Instantiate<T>(T original, Transform parent, bool setWorld, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject;
            if (ReferenceEquals(source, null) && original is Component oc) source = oc.gameObject;
            if (ReferenceEquals(source, null))
            {
                Object copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, null, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
                if (p.Key is Behaviour b) ((Behaviour)p.Value).m_Enabled = b.m_Enabled;
            }
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) Engine.ComponentAdded(p.Value, false);

            Transform t = clone.m_Transform;
            if (parent != null) t.SetParent(parent, false);
            if (setWorld)
            {
                t.position = position;
                t.rotation = rotation;
            }
            if (!Engine.Building && clone.activeInHierarchy) Engine.Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform st = src.m_Transform;
            GameObject go = new GameObject(src.name, false, st.GetType());
            go.m_ActiveSelf = src.m_ActiveSelf;
            Transform t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr) ((RectTransform)t).m_SizeDelta = sr.m_SizeDelta;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)New(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.m_Children)
                if (!child.m_GameObject.m_Destroyed) CloneTree(child.m_GameObject, t, map, pairs);
            return go;
        }

        // A new instance with its constructor (field initialisers run, as in Unity), else without one.
        static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return RuntimeHelpers.GetUninitializedObject(type);
            return Activator.CreateInstance(type, true);
        }

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);
        }

        static FieldInfo[] Plan(Type type)
        {
            FieldInfo[] plan;
            if (s_Plans.TryGetValue(type, out plan)) return plan;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == s_Stubs || IsSerialized(f)) list.Add(f);
            }
            s_Plans[type] = plan = list.ToArray();
            return plan;
        }

        // Unity's rule for a field of a project script or [Serializable] class.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray)
                return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.Assembly == s_Stubs)
                return t.IsValueType || (t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro")));
            return t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Plan(src.GetType()))
            {
                object v = Copy(f.GetValue(src), map);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            // A null field that holds a [Serializable] class stays null in the clone. Unity's
            // serializer gives such a field a new instance instead.
            if (v == null) return null;
            object mapped;
            if (v is Object o) return map.TryGetValue(o, out mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Delegate d) return Remap(d, map);
            if (t.IsValueType)
            {
                if (IsPlain(t)) return v;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, box, map);
                return box;
            }
            // A plain object reached twice maps to one copy, so shared references and cycles
            // survive cloning. Unity serializes such classes by value, so each reference gets its
            // own separate copy.
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Array a)
            {
                if (a.Rank != 1) return Skip;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++)
                {
                    object e = Copy(a.GetValue(i), map);
                    if (e != Skip) na.SetValue(e, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object item in (IList)v)
                {
                    object e = Copy(item, map);
                    nl.Add(e == Skip ? null : e);
                }
                return nl;
            }
            if (!IsSerializableType(t, false)) return Skip;
            object copy = New(t);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }

        // A struct with no reference-type fields is copied by value as it is.
        static bool IsPlain(Type t)
        {
            bool plain;
            if (s_Plain.TryGetValue(t, out plain)) return plain;
            plain = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!(f.FieldType.IsPrimitive || f.FieldType.IsEnum || (f.FieldType.IsValueType && f.FieldType != t && IsPlain(f.FieldType)))) plain = false;
            s_Plain[t] = plain;
            return plain;
        }

        // Listeners whose target is an object inside the cloned hierarchy call the clone instead.
        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            // Delegates held by engine-stub objects are copied and retargeted here. Unity does not
            // serialize plain delegate fields, so its clones carry none of them.
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                object target;
                Delegate p = part;
                if (part.Target is Object && map.TryGetValue(part.Target, out target))
                    p = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
