// Stand-in for Cysharp.Threading.Tasks.CompilerServices (UniTask): async method builders for async UniTask and UniTask<T>.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    // Holds the state machine on the heap once the method first awaits something not yet complete.
    internal sealed class StateMachineBox<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        public TStateMachine stateMachine;

        public void Run() => stateMachine.MoveNext();
    }

    internal static class StateMachineBox
    {
        // The first await of something not yet complete makes the promise, then boxes the state machine: in that order,
        // so that the boxed copy (whose builder these refs point into) carries both.
        public static Action MoveNext<TPromise, TStateMachine>(ref TPromise promise, ref Action moveNext, ref TStateMachine stateMachine)
            where TPromise : UniTaskPromise, new()
            where TStateMachine : IAsyncStateMachine
        {
            if (moveNext == null)
            {
                if (promise == null)
                {
                    promise = new TPromise();
                }
                // This stub makes a new box for each call that suspends, whereas UniTask's own
                // builder takes its runner objects from a pool and returns them there.
                var box = new StateMachineBox<TStateMachine>();
                moveNext = box.Run;
                box.stateMachine = stateMachine;
            }
            return moveNext;
        }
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
            return StateMachineBox.MoveNext(ref m_Promise, ref m_MoveNext, ref stateMachine);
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
            return StateMachineBox.MoveNext(ref m_Promise, ref m_MoveNext, ref stateMachine);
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
