// Stand-in for Cysharp.Threading.Tasks (UniTask): the UniTask and UniTask<T> awaitable structs and their promise.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus
    {
        Pending = 0,
        Succeeded = 1,
        Faulted = 2,
        Canceled = 3,
    }

    public static class UniTaskStatusExtensions
    {
        public static bool IsCompleted(this UniTaskStatus status) => status != UniTaskStatus.Pending;
    }

    // The shared state behind a pending UniTask. Continuations run on the thread that completes it.
    internal class UniTaskPromise
    {
        protected readonly object m_Lock = new object();
        protected volatile UniTaskStatus m_Status;
        /// <summary>
        /// A fault that nobody awaits stays stored here and is never reported, whereas UniTask's
        /// own sources publish it through UniTaskScheduler as unobserved.
        /// </summary>
        private ExceptionDispatchInfo m_Exception;
        private Action m_Continuation;

        public UniTaskStatus Status => m_Status;

        public Exception Exception => m_Exception?.SourceException;

        protected Action TakeContinuation()
        {
            Action c = m_Continuation;
            m_Continuation = null;
            return c;
        }

        public bool TrySetResult()
        {
            return Complete(UniTaskStatus.Succeeded, null);
        }

        public bool TrySetException(Exception e)
        {
            if (e is OperationCanceledException)
            {
                return Complete(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(e));
            }
            return Complete(UniTaskStatus.Faulted, ExceptionDispatchInfo.Capture(e));
        }

        public bool TrySetCanceled(CancellationToken token = default)
        {
            return Complete(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(new OperationCanceledException(token)));
        }

        private bool Complete(UniTaskStatus status, ExceptionDispatchInfo exception)
        {
            Action c;
            lock (m_Lock)
            {
                if (m_Status != UniTaskStatus.Pending)
                {
                    return false;
                }
                m_Exception = exception;
                m_Status = status;
                c = TakeContinuation();
            }
            c?.Invoke();
            return true;
        }

        public void OnCompleted(Action continuation)
        {
            lock (m_Lock)
            {
                if (m_Status == UniTaskStatus.Pending)
                {
                    m_Continuation += continuation;
                    return;
                }
            }
            continuation();
        }

        // A task without a promise is already complete: the continuation runs at once.
        public static void Continue(UniTaskPromise promise, Action continuation)
        {
            if (promise == null)
            {
                continuation();
            }
            else
            {
                promise.OnCompleted(continuation);
            }
        }

        public void ThrowIfNotSucceeded()
        {
            switch (m_Status)
            {
                case UniTaskStatus.Succeeded:
                    return;
                case UniTaskStatus.Pending:
                    throw new InvalidOperationException("UniTask is not completed yet.");
                default:
                    m_Exception.Throw();
                    return;
            }
        }
    }

    internal sealed class UniTaskPromise<T> : UniTaskPromise
    {
        private T m_Result;

        public bool TrySetResult(T result)
        {
            Action c;
            lock (m_Lock)
            {
                if (m_Status != UniTaskStatus.Pending)
                {
                    return false;
                }
                m_Result = result;
                m_Status = UniTaskStatus.Succeeded;
                c = TakeContinuation();
            }
            c?.Invoke();
            return true;
        }

        public T GetResult()
        {
            ThrowIfNotSucceeded();
            return m_Result;
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        private readonly UniTaskPromise m_Promise;

        internal UniTask(UniTaskPromise promise)
        {
            m_Promise = promise;
        }

        public UniTaskStatus Status => m_Promise == null ? UniTaskStatus.Succeeded : m_Promise.Status;

        public Awaiter GetAwaiter() => new Awaiter(this);

        /// <summary>
        /// This stub returns the task itself because its promises are never pooled, so a task can
        /// already be awaited more than once; UniTask's own Preserve wraps a pooled source, which
        /// otherwise allows only one await.
        /// </summary>
        public UniTask Preserve() => this;

        public override string ToString() => "(" + Status + ")";

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTask m_Task;

            public Awaiter(in UniTask task)
            {
                m_Task = task;
            }

            public bool IsCompleted => m_Task.Status != UniTaskStatus.Pending;

            public void GetResult()
            {
                m_Task.m_Promise?.ThrowIfNotSucceeded();
            }

            public void OnCompleted(Action continuation) => UniTaskPromise.Continue(m_Task.m_Promise, continuation);

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly UniTaskPromise<T> m_Promise;
        private readonly T m_Result;

        public UniTask(T result)
        {
            m_Promise = null;
            m_Result = result;
        }

        internal UniTask(UniTaskPromise<T> promise)
        {
            m_Promise = promise;
            m_Result = default;
        }

        public UniTaskStatus Status => m_Promise == null ? UniTaskStatus.Succeeded : m_Promise.Status;

        public Awaiter GetAwaiter() => new Awaiter(this);

        public static implicit operator UniTask(UniTask<T> task)
        {
            return task.m_Promise == null ? UniTask.CompletedTask : new UniTask(task.m_Promise);
        }

        /// <summary>
        /// This returns the task itself, for the same reason as UniTask.Preserve in this stub.
        /// </summary>
        public UniTask<T> Preserve() => this;

        public override string ToString() => m_Promise == null ? "(" + m_Result + ")" : "(" + Status + ")";

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTask<T> m_Task;

            public Awaiter(in UniTask<T> task)
            {
                m_Task = task;
            }

            public bool IsCompleted => m_Task.Status != UniTaskStatus.Pending;

            public T GetResult() => m_Task.m_Promise == null ? m_Task.m_Result : m_Task.m_Promise.GetResult();

            public void OnCompleted(Action continuation) => UniTaskPromise.Continue(m_Task.m_Promise, continuation);

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}
