// Engine stand-in (written from the game's calls): the things a coroutine yields (YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame, Coroutine, CustomYieldInstruction, AsyncOperation). EngineLoop
// resumes the coroutine once what it yielded is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of routines (a yielded IEnumerator runs on top of its caller).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal double m_WaitUntil;
        internal int m_YieldFrame;
        internal bool m_YieldedAtEnd;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        internal Action m_Complete;

        public bool isDone => m_IsDone;

        public float progress => m_IsDone ? 1f : m_Progress;

        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            m_IsDone = true;
            m_Progress = 1f;
        }
    }
}
