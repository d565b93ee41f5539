// The start's scene kit: builds scene objects the way Unity's scene and prefab files would.
// Unity deserialises every serialised field before Awake: an object reference that the scene file
// fills is a child object with that component, a prefab is a template, a sprite is art (here a blank
// placeholder), a serialisable class or list is never null and a string is "" at worst.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class SceneKit
{
    const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static GameObject Object(string name, Transform parent = null, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    // The child at a path under root ("a/b/c"), made where it is missing.
    public static GameObject Path(Transform root, string path)
    {
        Transform at = root;
        foreach (string name in path.Split('/'))
        {
            Transform next = at.Find(name);
            at = next != null ? next : Object(name, at).transform;
        }
        return at.gameObject;
    }

    // The component at a path under root, added where it is missing, its serialised fields filled.
    public static T Path<T>(Transform root, string path) where T : Component
    {
        GameObject go = Path(root, path);
        return go.GetComponent<T>() ?? Wire(go.AddComponent<T>());
    }

    // A scene object with its component, its serialised fields filled.
    public static T Add<T>(string name, Transform parent = null, string tag = null) where T : Component
    {
        var go = Object(name, parent, tag);
        return Wire(go.AddComponent<T>());
    }

    // A template outside the scene (what a prefab field or Resources.Load hands out).
    public static T Prefab<T>(string name) where T : Component
    {
        var go = EngineHost.CreatePrefab(name);
        return Wire(go.AddComponent<T>());
    }

    public static T Wire<T>(T component, int depth = 2) where T : Component
    {
        for (var type = component.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
        {
            foreach (var field in type.GetFields(InstanceFields))
            {
                if (!IsSerialized(field)) continue;
                object value = field.GetValue(component);
                if (value is UnityEngine.Object uo ? uo != null : value != null) continue;
                object made = Make(field.FieldType, field.Name, component.transform, depth);
                if (made != null) field.SetValue(component, made);
            }
        }
        return component;
    }

    static bool IsSerialized(FieldInfo field)
    {
        if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute))) return false;
        return field.IsPublic || field.IsDefined(typeof(SerializeField));
    }

    static object Make(Type type, string name, Transform owner, int depth)
    {
        bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
        if (type == typeof(string)) return string.Empty;
        if (type == typeof(GameObject)) return prefab ? EngineHost.CreatePrefab(name) : Object(name, owner);
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (type.IsAbstract || depth <= 0) return null;
            var go = prefab ? EngineHost.CreatePrefab(name) : Object(name, owner);
            if (type == typeof(Transform)) return go.transform;
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            return Wire(component, depth - 1);
        }
        if (type == typeof(Sprite)) return new Sprite();
        if (type == typeof(Texture2D)) return new Texture2D(1, 1);
        if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
            && type.GetConstructor(Type.EmptyTypes) != null && depth > 0)
        {
            object made = Activator.CreateInstance(type);
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!IsSerialized(field) || field.GetValue(made) != null) continue;
                object inner = Make(field.FieldType, field.Name, owner, depth - 1);
                if (inner != null) field.SetValue(made, inner);
            }
            return made;
        }
        return null;
    }
}
