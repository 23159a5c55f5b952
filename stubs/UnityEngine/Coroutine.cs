// Stand-in for the engine's coroutine types: what a coroutine may yield, and the handle it returns.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // True while a coroutine that yielded this must go on waiting.
        internal virtual bool KeepWaiting
        {
            get { return false; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal int m_WaitFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            m_Owner = owner;
            m_MethodName = methodName;
            m_Stack.Push(root);
        }

        internal override bool KeepWaiting
        {
            get { return !m_Done; }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        private readonly float m_Seconds;
        private float m_Until = -1f;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }

        // Scaled time, counted from the yield.
        internal override bool KeepWaiting
        {
            get
            {
                if (m_Until < 0f)
                    m_Until = Time.time + m_Seconds;
                if (Time.time < m_Until)
                    return true;
                m_Until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>
    /// Has no isDone, progress or priority, unlike Unity's AsyncOperation, which exposes all three.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;

        public bool allowSceneActivation = true;

        internal override bool KeepWaiting
        {
            get { return !m_Done; }
        }
    }
}
