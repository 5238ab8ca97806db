// Engine stand-in (written from the game's calls): UnityEngine.Events. An event keeps its
// listeners and calls them in the order added. Listeners added in code are not copied by
// Instantiate (as in the engine, only the scene's persistent calls would be).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void Add(Delegate call) => m_Calls.Add(call);

        protected void Remove(Delegate call)
        {
            int i = m_Calls.LastIndexOf(call);
            if (i >= 0) m_Calls.RemoveAt(i);
        }

        protected Delegate[] Calls() => m_Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
