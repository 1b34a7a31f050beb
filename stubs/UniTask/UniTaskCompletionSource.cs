// Stand-in for Cysharp.Threading.Tasks.UniTaskCompletionSource (UniTask): a UniTask completed by hand.
using System;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource
    {
        private readonly UniTaskPromise m_Promise = new UniTaskPromise();

        public UniTask Task => new UniTask(m_Promise);

        public UniTaskStatus UnsafeGetStatus() => m_Promise.Status;

        public bool TrySetResult() => m_Promise.TrySetResult();

        public bool TrySetCanceled(CancellationToken cancellationToken = default) => m_Promise.TrySetCanceled(cancellationToken);

        public bool TrySetException(Exception exception) => m_Promise.TrySetException(exception);
    }

    public class UniTaskCompletionSource<T>
    {
        private readonly UniTaskPromise<T> m_Promise = new UniTaskPromise<T>();

        public UniTask<T> Task => new UniTask<T>(m_Promise);

        public UniTaskStatus UnsafeGetStatus() => m_Promise.Status;

        public bool TrySetResult(T result) => m_Promise.TrySetResult(result);

        public bool TrySetCanceled(CancellationToken cancellationToken = default) => m_Promise.TrySetCanceled(cancellationToken);

        public bool TrySetException(Exception exception) => m_Promise.TrySetException(exception);
    }
}
