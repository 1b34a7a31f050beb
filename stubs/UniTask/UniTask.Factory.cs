// Stand-in for Cysharp.Threading.Tasks.UniTask (UniTask): the static factories (Yield, Delay, the thread-pool switch, ...).
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = default;

        public static UniTask FromCanceled(CancellationToken cancellationToken = default)
        {
            var p = new UniTaskPromise();
            p.TrySetCanceled(cancellationToken);
            return new UniTask(p);
        }

        public static UniTask<T> FromCanceled<T>(CancellationToken cancellationToken = default)
        {
            var p = new UniTaskPromise<T>();
            p.TrySetCanceled(cancellationToken);
            return new UniTask<T>(p);
        }

        public static UniTask Create(Func<UniTask> factory) => factory();

        public static UniTask<T> Create<T>(Func<UniTask<T>> factory) => factory();

        public static UniTask Never(CancellationToken cancellationToken)
        {
            var p = new UniTaskPromise();
            if (cancellationToken.CanBeCanceled)
            {
                cancellationToken.Register(() => p.TrySetCanceled(cancellationToken));
            }
            return new UniTask(p);
        }

        // Polls step at the given timing until it returns false; the step completes the promise itself.
        private static UniTask Poll(PlayerLoopTiming timing, int framesAhead, CancellationToken token, Func<UniTaskPromise, bool> step)
        {
            if (token.IsCancellationRequested)
            {
                return FromCanceled(token);
            }
            var p = new UniTaskPromise();
            PlayerLoopRunner.Add(timing, framesAhead, () =>
            {
                if (p.Status != UniTaskStatus.Pending)
                {
                    return false;
                }
                if (token.IsCancellationRequested)
                {
                    p.TrySetCanceled(token);
                    return false;
                }
                // If step throws, the runner logs the exception and drops the item, so the task
                // stays pending in this stub; UniTask's own WaitUntil faults the task with the
                // exception.
                return step(p);
            });
            return new UniTask(p);
        }

        // Resumes on the next frame, at the given timing.
        public static UniTask Yield() => Yield(PlayerLoopTiming.Update, CancellationToken.None);

        public static UniTask Yield(PlayerLoopTiming timing) => Yield(timing, CancellationToken.None);

        public static UniTask Yield(CancellationToken cancellationToken, bool cancelImmediately = false) => Yield(PlayerLoopTiming.Update, cancellationToken);

        /// <summary>
        /// cancelImmediately is ignored in this stub, so cancellation is only seen at the next
        /// poll, whereas UniTask with that flag cancels as soon as the token fires. UniTask's Yield
        /// can resume later in the same frame, but this one always waits for the next frame.
        /// </summary>
        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately = false)
        {
            return Poll(timing, 1, cancellationToken, p =>
            {
                p.TrySetResult();
                return false;
            });
        }

        // Resumes at the end of the current frame (or of the next one, when that point has passed).
        public static UniTask WaitForEndOfFrame(CancellationToken cancellationToken = default)
        {
            return Poll(PlayerLoopTiming.LastPostLateUpdate, 0, cancellationToken, p =>
            {
                p.TrySetResult();
                return false;
            });
        }

        /// <summary>
        /// The coroutineRunner is ignored in this stub; UniTask's own overload runs a coroutine on
        /// it.
        /// </summary>
        public static UniTask WaitForEndOfFrame(MonoBehaviour coroutineRunner, CancellationToken cancellationToken = default) => WaitForEndOfFrame(cancellationToken);

        public static UniTask WaitForFixedUpdate(CancellationToken cancellationToken = default) => Yield(PlayerLoopTiming.FixedUpdate, cancellationToken);

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);
        }

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);
        }

        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming, cancellationToken);
        }

        // Game time (scaled) by default: counting starts with the next frame's deltaTime.
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            // A negative span completes at the first poll in this stub, whereas UniTask's own
            // Delay throws ArgumentOutOfRangeException.
            double seconds = delayTimeSpan.TotalSeconds;
            if (delayType == DelayType.Realtime)
            {
                Stopwatch watch = Stopwatch.StartNew();
                return Poll(delayTiming, 0, cancellationToken, p =>
                {
                    if (watch.Elapsed.TotalSeconds < seconds)
                    {
                        return true;
                    }
                    p.TrySetResult();
                    return false;
                });
            }
            double elapsed = 0.0;
            return Poll(delayTiming, 1, cancellationToken, p =>
            {
                elapsed += delayType == DelayType.DeltaTime ? Time.deltaTime : Time.unscaledDeltaTime;
                if (elapsed < seconds)
                {
                    return true;
                }
                p.TrySetResult();
                return false;
            });
        }

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return Poll(timing, 0, cancellationToken, p =>
            {
                if (!predicate())
                {
                    return true;
                }
                p.TrySetResult();
                return false;
            });
        }

        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return WaitUntil(() => !predicate(), timing, cancellationToken);
        }

        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => default;
    }

    // Leaves the main thread: the continuation runs on a thread-pool thread.
    public readonly struct SwitchToThreadPoolAwaitable
    {
        private static int s_Running;

        // Stand-in only: lets the host wait, before the process ends, for work moved to the pool (file saves).
        public static bool WaitForPoolWork(int timeoutMs)
        {
            return SpinWait.SpinUntil(() => Volatile.Read(ref s_Running) == 0, timeoutMs);
        }

        public Awaiter GetAwaiter() => default;

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                // Makes sure the runner knows the main thread before the first switch back to it.
                PlayerLoopRunner.Init();
                Interlocked.Increment(ref s_Running);
                ThreadPool.UnsafeQueueUserWorkItem(_ =>
                {
                    try
                    {
                        continuation();
                    }
                    finally
                    {
                        Interlocked.Decrement(ref s_Running);
                    }
                }, null);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}
