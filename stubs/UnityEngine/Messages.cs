// Stands in for the engine's message dispatch: calls a script's Awake/Start/Update/... by name through
// reflection, private methods and base classes included; an exception is logged and the engine goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name taking 'argCount' parameters (-1: any count, fewest first).
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var found)) return found;
            MethodInfo best = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (argCount >= 0 ? n != argCount : (best != null && n >= best.GetParameters().Length)) continue;
                    best = m;
                    if (argCount >= 0) break;
                }
            }
            cache[key] = best;
            return best;
        }

        // Sends a message with no argument; an IEnumerator result runs as a coroutine (IEnumerator Start).
        internal static bool Send(MonoBehaviour target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            if (m == null) return false;
            Invoke(target, m, null);
            return true;
        }

        internal static bool Send(MonoBehaviour target, string name, object arg)
        {
            var m = Find(target.GetType(), name, 1);
            if (m == null) return Send(target, name);
            Invoke(target, m, new[] { arg });
            return true;
        }

        internal static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator routine && !target.destroyed) return target.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                EngineHost.Exceptions.Add(e.InnerException ?? e);
                return null;
            }
        }
    }
}
