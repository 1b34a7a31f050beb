// Stand-in for UnityEngine.MonoBehaviour (Unity engine): messages by name, coroutines, Invoke.
using System;
using System.Collections;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal bool m_Registered;
        internal int m_Order;
        internal Action m_Update, m_FixedUpdate, m_LateUpdate;
        CancellationTokenSource m_DestroyCts;

        public CancellationToken destroyCancellationToken
        {
            get
            {
                if (m_DestroyCts == null)
                {
                    m_DestroyCts = new CancellationTokenSource();
                    if (m_Destroyed)
                        m_DestroyCts.Cancel();
                }
                return m_DestroyCts.Token;
            }
        }

        internal void CallMessage(string name) { Messages.Call(this, name, null, false); }
        internal void CallMessage(string name, object arg) { Messages.Call(this, name, arg, arg != null); }

        internal override void EngineAwake()
        {
            CallMessage("Awake");
        }

        internal override void EngineEnable()
        {
            if (!m_Registered)
            {
                m_Update = Messages.Bind(this, "Update");
                m_FixedUpdate = Messages.Bind(this, "FixedUpdate");
                m_LateUpdate = Messages.Bind(this, "LateUpdate");
                Lifecycle.Register(this);
            }
            CallMessage("OnEnable");
        }

        internal override void EngineDisable()
        {
            CallMessage("OnDisable");
        }

        internal override void EngineDestroy()
        {
            Coroutines.StopAll(this);
            Invokes.CancelAll(this, null);
            Lifecycle.Unregister(this);
            CallMessage("OnDestroy");
            if (m_DestroyCts != null && !m_DestroyCts.IsCancellationRequested)
            {
                try
                {
                    m_DestroyCts.Cancel();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, this);
                }
            }
        }

        // ----- coroutines -----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, e, methodName);
        }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        // ----- Invoke -----

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }

        public static void print(object message) { Debug.Log(message); }
    }
}
