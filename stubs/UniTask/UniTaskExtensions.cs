// Stand-in for Cysharp.Threading.Tasks extensions (UniTask): Forget, cancellation helpers, Task and AsyncOperation bridges.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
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

        public static UniTask WithCancellation(this UniTask task, CancellationToken cancellationToken) => task.AttachExternalCancellation(cancellationToken);

        public static UniTask<T> WithCancellation<T>(this UniTask<T> task, CancellationToken cancellationToken) => task.AttachExternalCancellation(cancellationToken);

        public static UniTask AsUniTask(this Task task, bool useCurrentSynchronizationContext = true)
        {
            var p = new UniTaskPromise();
            SynchronizationContext context = useCurrentSynchronizationContext ? SynchronizationContext.Current : null;
            task.ContinueWith(t =>
            {
                Action complete = () =>
                {
                    if (t.IsCanceled)
                    {
                        p.TrySetCanceled();
                    }
                    else if (t.IsFaulted)
                    {
                        p.TrySetException(t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception);
                    }
                    else
                    {
                        p.TrySetResult();
                    }
                };
                if (context != null)
                {
                    context.Post(_ => complete(), null);
                }
                else
                {
                    complete();
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
            return new UniTask(p);
        }

        public static UniTask<T> AsUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true)
        {
            var p = new UniTaskPromise<T>();
            SynchronizationContext context = useCurrentSynchronizationContext ? SynchronizationContext.Current : null;
            task.ContinueWith(t =>
            {
                Action complete = () =>
                {
                    if (t.IsCanceled)
                    {
                        p.TrySetCanceled();
                    }
                    else if (t.IsFaulted)
                    {
                        p.TrySetException(t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception);
                    }
                    else
                    {
                        p.TrySetResult(t.Result);
                    }
                };
                if (context != null)
                {
                    context.Post(_ => complete(), null);
                }
                else
                {
                    complete();
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
            return new UniTask<T>(p);
        }

        public static UniTask AsUniTask<T>(this UniTask<T> task) => task;

        public static async UniTask Unwrap(this UniTask<UniTask> task)
        {
            await await task;
        }

        public static async UniTask<T> Unwrap<T>(this UniTask<UniTask<T>> task)
        {
            return await await task;
        }
    }

    // AsyncOperation (the core's) as a UniTask: isDone is polled each frame.
    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        public static UniTask WithCancellation(this AsyncOperation asyncOperation, CancellationToken cancellationToken) => asyncOperation.ToUniTask(null, PlayerLoopTiming.Update, cancellationToken);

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

    // A token canceled once the object is destroyed (polled each frame through Unity's fake null).
    public static class CancellationTokenSourceExtensions
    {
        private static readonly ConditionalWeakTable<UnityEngine.Object, CancellationTokenSource> s_OnDestroy = new ConditionalWeakTable<UnityEngine.Object, CancellationTokenSource>();

        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject) => OnDestroy(gameObject);

        public static CancellationToken GetCancellationTokenOnDestroy(this Component component) => OnDestroy(component);

        private static CancellationToken OnDestroy(UnityEngine.Object obj)
        {
            if (obj == null)
            {
                return new CancellationToken(true);
            }
            lock (s_OnDestroy)
            {
                if (!s_OnDestroy.TryGetValue(obj, out CancellationTokenSource cts))
                {
                    cts = new CancellationTokenSource();
                    s_OnDestroy.Add(obj, cts);
                    PlayerLoopRunner.Add(PlayerLoopTiming.Update, 0, () =>
                    {
                        if (obj != null)
                        {
                            return true;
                        }
                        cts.Cancel();
                        return false;
                    });
                }
                return cts.Token;
            }
        }

        public static void CancelAfterSlim(this CancellationTokenSource cts, int millisecondsDelay, DelayType delayType = DelayType.DeltaTime, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
        {
            CancelAfterSlim(cts, TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming);
        }

        public static void CancelAfterSlim(this CancellationTokenSource cts, TimeSpan delayTimeSpan, DelayType delayType = DelayType.DeltaTime, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
        {
            UniTask.Delay(delayTimeSpan, delayType, delayTiming, cts.Token).GetAwaiter().OnCompleted(() =>
            {
                if (!cts.IsCancellationRequested)
                {
                    cts.Cancel();
                }
            });
        }

        public static UniTask CancelAsUniTask(this CancellationTokenSource cts)
        {
            cts.Cancel();
            return UniTask.CompletedTask;
        }
    }
}
