// Stand-in-only helper: finds and calls script messages by reflection (private and inherited methods too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// Instance methods of that name with 0 or 1 parameter, most derived first, below MonoBehaviour.
        static MethodInfo[] Lookup(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
            return cache[(type, name)] = list.ToArray();
        }

        static MethodInfo Pick(MethodInfo[] ms, object arg)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (arg == null) return m; none = none ?? m; }
                else if (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)) { if (arg != null) return m; none = none ?? m; }
            }
            return none;
        }

        /// Calls the message if the behaviour has it (an IEnumerator result runs as a coroutine).
        internal static bool Send(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = Pick(Lookup(b.GetType(), name), arg);
            if (m == null) return false;
            if (Invoke(b, m, arg) is IEnumerator e) b.StartCoroutine(e);
            return true;
        }

        /// Calls the method by name and returns its result; logs when it is missing.
        internal static object Call(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = Pick(Lookup(b.GetType(), name), arg);
            if (m == null) { Debug.LogError("Trying to call method " + b.GetType().Name + "." + name + " which does not exist."); return null; }
            return Invoke(b, m, arg);
        }

        internal static bool Has(MonoBehaviour b, string name) { return Lookup(b.GetType(), name).Length > 0; }

        static object Invoke(MonoBehaviour b, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
    }
}
