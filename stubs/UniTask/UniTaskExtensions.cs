// Stand-in for Cysharp.Threading.Tasks extensions (UniTask): Forget, AttachExternalCancellation and the AsyncOperation bridge.
using System;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        // Runs the task without awaiting it; an exception other than cancellation is logged.
        public static void Forget(this UniTask task)
        {
            UniTask.Awaiter awaiter = task.GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                try
                {
                    awaiter.GetResult();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        public static void Forget<T>(this UniTask<T> task) => ((UniTask)task).Forget();

        /// <summary>
        /// In this stub handleExceptionOnMainThread is ignored, so the handler runs on whichever
        /// thread completes the task, unlike UniTask, which switches to the main thread before
        /// calling the handler when this is true.
        /// </summary>
        public static void Forget(this UniTask task, Action<Exception> exceptionHandler, bool handleExceptionOnMainThread = true)
        {
            UniTask.Awaiter awaiter = task.GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                try
                {
                    awaiter.GetResult();
                }
                catch (Exception e)
                {
                    if (exceptionHandler != null)
                    {
                        exceptionHandler(e);
                    }
                    else if (!(e is OperationCanceledException))
                    {
                        Debug.LogException(e);
                    }
                }
            });
        }

        // Completes with the task, or is canceled as soon as the token is (the task itself keeps running).
        public static UniTask AttachExternalCancellation(this UniTask task, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled || task.Status != UniTaskStatus.Pending)
            {
                return task;
            }
            if (cancellationToken.IsCancellationRequested)
            {
                return UniTask.FromCanceled(cancellationToken);
            }
            var p = new UniTaskPromise();
            CancellationTokenRegistration registration = cancellationToken.Register(() => p.TrySetCanceled(cancellationToken));
            UniTask.Awaiter awaiter = task.GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                registration.Dispose();
                try
                {
                    awaiter.GetResult();
                    p.TrySetResult();
                }
                catch (Exception e)
                {
                    p.TrySetException(e);
                }
            });
            return new UniTask(p);
        }

        public static UniTask<T> AttachExternalCancellation<T>(this UniTask<T> task, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled || task.Status != UniTaskStatus.Pending)
            {
                return task;
            }
            if (cancellationToken.IsCancellationRequested)
            {
                return UniTask.FromCanceled<T>(cancellationToken);
            }
            var p = new UniTaskPromise<T>();
            CancellationTokenRegistration registration = cancellationToken.Register(() => p.TrySetCanceled(cancellationToken));
            UniTask<T>.Awaiter awaiter = task.GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                registration.Dispose();
                try
                {
                    p.TrySetResult(awaiter.GetResult());
                }
                catch (Exception e)
                {
                    p.TrySetException(e);
                }
            });
            return new UniTask<T>(p);
        }
    }

    // AsyncOperation (the core's) as a UniTask: isDone is polled each frame.
    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        /// <summary>
        /// In this stub cancelImmediately is ignored, so cancellation is only noticed at the next
        /// player-loop poll, unlike UniTask, which with true cancels the task as soon as the token
        /// fires.
        /// </summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null)
            {
                throw new ArgumentNullException(nameof(asyncOperation));
            }
            if (cancellationToken.IsCancellationRequested)
            {
                return UniTask.FromCanceled(cancellationToken);
            }
            if (asyncOperation.isDone)
            {
                return UniTask.CompletedTask;
            }
            var p = new UniTaskPromise();
            PlayerLoopRunner.Add(timing, 0, () =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    p.TrySetCanceled(cancellationToken);
                    return false;
                }
                progress?.Report(asyncOperation.progress);
                if (!asyncOperation.isDone)
                {
                    return true;
                }
                p.TrySetResult();
                return false;
            });
            return new UniTask(p);
        }
    }
}
