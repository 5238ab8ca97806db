// Engine stand-in support: finds a MonoBehaviour's messages (Awake, Start, Update...) by name, as
// the engine does, whether private, protected or public, in the class or a base class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived instance method of that name (a parameterless one first).</summary>
        public static MethodInfo Find(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out MethodInfo found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    MethodInfo any = null;
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        if (m.GetParameters().Length == 0) { found = m; break; }
                        if (any == null) any = m;
                    }
                    found = found ?? any;
                    if (found != null) break;
                }
                s_Cache[(type, name)] = found;
                return found;
            }
        }

        /// <summary>Calls the message if the object has it; a returned IEnumerator runs as a coroutine. Exceptions are logged, as the engine does.</summary>
        public static void Send(Object target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new object[ps.Length];
                if (args != null) args[0] = arg;
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && !Object.IsNull(mb) && mb.gameObject.activeInHierarchy)
                {
                    EngineLoop.StartCoroutine(mb, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
        }
    }
}
