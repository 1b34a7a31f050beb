// Stand-in for Cysharp.Threading.Tasks.CompilerServices (UniTask): async method builders for async UniTask, UniTask<T> and UniTaskVoid.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    // Holds the state machine on the heap once the method first awaits something not yet complete.
    internal sealed class StateMachineBox<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        public TStateMachine stateMachine;

        public void Run() => stateMachine.MoveNext();
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise m_Promise;
        private Action m_MoveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => m_Promise == null ? UniTask.CompletedTask : new UniTask(m_Promise);

        public void SetException(Exception exception)
        {
            if (m_Promise == null)
            {
                m_Promise = new UniTaskPromise();
            }
            m_Promise.TrySetException(exception);
        }

        public void SetResult()
        {
            m_Promise?.TrySetResult();
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
        }

        private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (m_MoveNext == null)
            {
                if (m_Promise == null)
                {
                    m_Promise = new UniTaskPromise();
                }
                var box = new StateMachineBox<TStateMachine>();
                m_MoveNext = box.Run;
                box.stateMachine = stateMachine;
            }
            return m_MoveNext;
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private UniTaskPromise<T> m_Promise;
        private Action m_MoveNext;
        private T m_Result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => m_Promise == null ? new UniTask<T>(m_Result) : new UniTask<T>(m_Promise);

        public void SetException(Exception exception)
        {
            if (m_Promise == null)
            {
                m_Promise = new UniTaskPromise<T>();
            }
            m_Promise.TrySetException(exception);
        }

        public void SetResult(T result)
        {
            if (m_Promise == null)
            {
                m_Result = result;
            }
            else
            {
                m_Promise.TrySetResult(result);
            }
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
        }

        private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (m_MoveNext == null)
            {
                if (m_Promise == null)
                {
                    m_Promise = new UniTaskPromise<T>();
                }
                var box = new StateMachineBox<TStateMachine>();
                m_MoveNext = box.Run;
                box.stateMachine = stateMachine;
            }
            return m_MoveNext;
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }

    // Fire-and-forget: an exception other than cancellation is logged.
    public struct AsyncUniTaskVoidMethodBuilder
    {
        private Action m_MoveNext;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;

        public UniTaskVoid Task => default;

        public void SetException(Exception exception)
        {
            if (!(exception is OperationCanceledException))
            {
                Debug.LogException(exception);
            }
        }

        public void SetResult()
        {
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
        }

        private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (m_MoveNext == null)
            {
                var box = new StateMachineBox<TStateMachine>();
                m_MoveNext = box.Run;
                box.stateMachine = stateMachine;
            }
            return m_MoveNext;
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }
}
