// Stand-in for UnityEngine (engine core): Object.Instantiate — copies a GameObject tree with its components.
// Field values are copied the way Unity serialises them: for the game's own scripts the public and [SerializeField]
// fields of serialisable types; for the stand-ins' components every field except delegates. Arrays, lists and
// [Serializable] classes are copied; references to objects inside the copied tree point at the copies, others stay.
// UnityEvents keep their listeners, re-targeted at the copies when the target lies inside the tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050 // FieldAttributes.NotSerialized marks [NonSerialized] fields

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            EngineHost.Runtime.Build(() =>
            {
                copy = CopyTree(srcRoot, map);
                copy.name = srcRoot.name + "(Clone)";
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyComponentFields(c, (Component)pair.Value, map);
                Transform t = copy.transform, st = srcRoot.transform;
                if (parent != null)
                {
                    EngineHost.Runtime.Reparent(t, parent);
                    if (worldSpace) { t.position = st.position; t.rotation = st.rotation; }
                }
                else if (!srcRoot.IsAsset && st.m_Parent != null)
                {
                    t.position = st.position; t.rotation = st.rotation;
                }
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
            });
            return original is GameObject ? copy : (Object)map[original];
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (f.Name != "m_InstanceID") f.SetValue(copy, f.GetValue(original));
            typeof(Object).GetField("m_InstanceID", Fields).SetValue(copy, new Object().GetInstanceID());
            copy.m_Destroyed = false;
            copy.m_DestroyQueued = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            bool rect = src.m_Transform is RectTransform;
            var go = rect ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.m_Transform.CopyFrom(src.m_Transform);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = EngineHost.Runtime.AddComponent(go, c.GetType());
                if (cc == null) continue;
                map[c] = cc;
                if (c is Behaviour b) ((Behaviour)cc).m_Enabled = b.m_Enabled;
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                var cg = CopyTree(child.m_GameObject, map);
                EngineHost.Runtime.Reparent(cg.m_Transform, go.m_Transform);
            }
            return go;
        }

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);

        // Stand-ins (every assembly but the game's and the host's) keep all their state.
        static bool IsStandIn(Type t)
        {
            string asm = t.Assembly.GetName().Name;
            return asm != "Game" && Assembly.GetEntryAssembly() != t.Assembly && !asm.Contains("Test");
        }

        static FieldInfo[] CopiedFields(Type type)
        {
            if (s_FieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool all = IsStandIn(t);
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!all && !((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))) continue;
                    list.Add(f);
                }
            }
            return s_FieldCache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || t.IsGenericType && !typeof(UnityEventBase).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyComponentFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (var f in CopiedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case UnityEventBase ev: return ev.CloneFor(target => target is Object t && map.TryGetValue(t, out var m) ? m : target);
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                    return newArray;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (depth < 7 && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.Namespace != "System")
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                ctor?.Invoke(copy, null);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields))
                        if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
