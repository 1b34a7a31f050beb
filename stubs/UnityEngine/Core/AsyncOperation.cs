// Stand-in for UnityEngine.AsyncOperation and ResourceRequest (Unity engine).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// This stub only stores the priority, unlike Unity, which uses it to order pending async
        /// operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                    value(this);
                else
                    m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            if (isDone)
                return;
            progress = 1f;
            isDone = true;
            var c = m_Completed;
            m_Completed = null;
            if (c == null)
                return;
            foreach (Action<AsyncOperation> d in c.GetInvocationList())
            {
                try
                {
                    d(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
