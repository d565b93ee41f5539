// Stand-in for UnityEngine (engine core): finds and calls the game's message methods (Awake, Update, ...) by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name taking argCount parameters (private ones of base classes too).
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Cache.TryGetValue(key, out var found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            s_Cache[key] = found;
            return found;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // Calls a parameterless message; an IEnumerator result (e.g. "IEnumerator Start()") runs as a coroutine.
        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m == null) return;
            object result = Invoke(m, mb, null);
            if (result is IEnumerator routine && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy)
                EngineHost.Runtime.Coroutines.Start(mb, routine, name);
        }

        internal static bool Has(MonoBehaviour mb, string name) => Find(mb.GetType(), name, 0) != null;

        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name, 1);
            if (m != null && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
            {
                Invoke(m, mb, new[] { arg });
                return true;
            }
            m = Find(mb.GetType(), name, 0);
            if (m == null) return false;
            object result = Invoke(m, mb, null);
            if (result is IEnumerator routine && mb.m_GameObject.activeInHierarchy) EngineHost.Runtime.Coroutines.Start(mb, routine, name);
            return true;
        }
    }
}
