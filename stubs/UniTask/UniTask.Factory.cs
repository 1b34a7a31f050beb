// Stand-in for Cysharp.Threading.Tasks.UniTask (UniTask): the static factories (Yield, Delay, WhenAll, thread switches, ...).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = default;

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);

        public static UniTask FromException(Exception exception)
        {
            var p = new UniTaskPromise();
            p.TrySetException(exception);
            return new UniTask(p);
        }

        public static UniTask<T> FromException<T>(Exception exception)
        {
            var p = new UniTaskPromise<T>();
            p.TrySetException(exception);
            return new UniTask<T>(p);
        }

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
                return step(p);
            });
            return new UniTask(p);
        }

        // Resumes on the next frame, at the given timing.
        public static UniTask Yield() => Yield(PlayerLoopTiming.Update, CancellationToken.None);

        public static UniTask Yield(PlayerLoopTiming timing) => Yield(timing, CancellationToken.None);

        public static UniTask Yield(CancellationToken cancellationToken, bool cancelImmediately = false) => Yield(PlayerLoopTiming.Update, cancellationToken);

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately = false)
        {
            return Poll(timing, 1, cancellationToken, p =>
            {
                p.TrySetResult();
                return false;
            });
        }

        public static UniTask NextFrame() => Yield(PlayerLoopTiming.Update, CancellationToken.None);

        public static UniTask NextFrame(PlayerLoopTiming timing) => Yield(timing, CancellationToken.None);

        public static UniTask NextFrame(CancellationToken cancellationToken, bool cancelImmediately = false) => Yield(PlayerLoopTiming.Update, cancellationToken);

        public static UniTask NextFrame(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately = false) => Yield(timing, cancellationToken);

        // Resumes at the end of the current frame (or of the next one, when that point has passed).
        public static UniTask WaitForEndOfFrame(CancellationToken cancellationToken = default)
        {
            return Poll(PlayerLoopTiming.LastPostLateUpdate, 0, cancellationToken, p =>
            {
                p.TrySetResult();
                return false;
            });
        }

        public static UniTask WaitForEndOfFrame(MonoBehaviour coroutineRunner, CancellationToken cancellationToken = default) => WaitForEndOfFrame(cancellationToken);

        public static UniTask WaitForFixedUpdate(CancellationToken cancellationToken = default) => Yield(PlayerLoopTiming.FixedUpdate, cancellationToken);

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            int left = delayFrameCount;
            return Poll(delayTiming, 1, cancellationToken, p =>
            {
                if (--left > 0)
                {
                    return true;
                }
                p.TrySetResult();
                return false;
            });
        }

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

        public static UniTask WaitUntilCanceled(CancellationToken cancellationToken, PlayerLoopTiming timing = PlayerLoopTiming.Update, bool completeImmediately = false)
        {
            var p = new UniTaskPromise();
            if (cancellationToken.IsCancellationRequested)
            {
                p.TrySetResult();
            }
            else
            {
                cancellationToken.Register(() => p.TrySetResult());
            }
            return new UniTask(p);
        }

        public static async UniTask<U> WaitUntilValueChanged<T, U>(T target, Func<T, U> monitorFunction, PlayerLoopTiming monitorTiming = PlayerLoopTiming.Update, IEqualityComparer<U> equalityComparer = null, CancellationToken cancellationToken = default, bool cancelImmediately = false)
            where T : class
        {
            IEqualityComparer<U> comparer = equalityComparer ?? EqualityComparer<U>.Default;
            U first = monitorFunction(target);
            U current = first;
            await WaitUntil(() =>
            {
                current = monitorFunction(target);
                return !comparer.Equals(first, current);
            }, monitorTiming, cancellationToken);
            return current;
        }

        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => default;

        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable(PlayerLoopTiming.Update, cancellationToken);

        public static SwitchToMainThreadAwaitable SwitchToMainThread(PlayerLoopTiming timing, CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable(timing, cancellationToken);

        public static async UniTask RunOnThreadPool(Action action, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await SwitchToThreadPool();
            try
            {
                action();
            }
            finally
            {
                if (configureAwait)
                {
                    await SwitchToMainThread();
                }
            }
        }

        public static async UniTask RunOnThreadPool(Func<UniTask> action, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await SwitchToThreadPool();
            try
            {
                await action();
            }
            finally
            {
                if (configureAwait)
                {
                    await SwitchToMainThread();
                }
            }
        }

        public static async UniTask<T> RunOnThreadPool<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await SwitchToThreadPool();
            try
            {
                return func();
            }
            finally
            {
                if (configureAwait)
                {
                    await SwitchToMainThread();
                }
            }
        }

        public static async UniTask<T> RunOnThreadPool<T>(Func<UniTask<T>> func, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await SwitchToThreadPool();
            try
            {
                return await func();
            }
            finally
            {
                if (configureAwait)
                {
                    await SwitchToMainThread();
                }
            }
        }

        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);

        public static UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            UniTask[] all = tasks.ToArray();
            if (all.Length == 0)
            {
                return CompletedTask;
            }
            var p = new UniTaskPromise();
            int left = all.Length;
            foreach (UniTask task in all)
            {
                Awaiter awaiter = task.GetAwaiter();
                awaiter.OnCompleted(() =>
                {
                    try
                    {
                        awaiter.GetResult();
                    }
                    catch (Exception e)
                    {
                        p.TrySetException(e);
                        return;
                    }
                    if (Interlocked.Decrement(ref left) == 0)
                    {
                        p.TrySetResult();
                    }
                });
            }
            return new UniTask(p);
        }

        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => WhenAll((IEnumerable<UniTask<T>>)tasks);

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks)
        {
            UniTask<T>[] all = tasks.ToArray();
            var results = new T[all.Length];
            if (all.Length == 0)
            {
                return FromResult(results);
            }
            var p = new UniTaskPromise<T[]>();
            int left = all.Length;
            for (int i = 0; i < all.Length; i++)
            {
                int index = i;
                UniTask<T>.Awaiter awaiter = all[i].GetAwaiter();
                awaiter.OnCompleted(() =>
                {
                    try
                    {
                        results[index] = awaiter.GetResult();
                    }
                    catch (Exception e)
                    {
                        p.TrySetException(e);
                        return;
                    }
                    if (Interlocked.Decrement(ref left) == 0)
                    {
                        p.TrySetResult(results);
                    }
                });
            }
            return new UniTask<T[]>(p);
        }

        // Completes with the index of the first task to finish.
        public static UniTask<int> WhenAny(params UniTask[] tasks) => WhenAny((IEnumerable<UniTask>)tasks);

        public static UniTask<int> WhenAny(IEnumerable<UniTask> tasks)
        {
            UniTask[] all = tasks.ToArray();
            var p = new UniTaskPromise<int>();
            for (int i = 0; i < all.Length; i++)
            {
                int index = i;
                Awaiter awaiter = all[i].GetAwaiter();
                awaiter.OnCompleted(() =>
                {
                    try
                    {
                        awaiter.GetResult();
                    }
                    catch (Exception e)
                    {
                        p.TrySetException(e);
                        return;
                    }
                    p.TrySetResult(index);
                });
            }
            return new UniTask<int>(p);
        }

        public static UniTask<(int winArgumentIndex, T result)> WhenAny<T>(params UniTask<T>[] tasks)
        {
            var p = new UniTaskPromise<(int, T)>();
            for (int i = 0; i < tasks.Length; i++)
            {
                int index = i;
                UniTask<T>.Awaiter awaiter = tasks[i].GetAwaiter();
                awaiter.OnCompleted(() =>
                {
                    try
                    {
                        p.TrySetResult((index, awaiter.GetResult()));
                    }
                    catch (Exception e)
                    {
                        p.TrySetException(e);
                    }
                });
            }
            return new UniTask<(int winArgumentIndex, T result)>(p);
        }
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

    // Returns to the main thread: already there completes at once, otherwise the player loop resumes it.
    public readonly struct SwitchToMainThreadAwaitable
    {
        private readonly PlayerLoopTiming m_Timing;
        private readonly CancellationToken m_Token;

        public SwitchToMainThreadAwaitable(PlayerLoopTiming timing, CancellationToken cancellationToken)
        {
            m_Timing = timing;
            m_Token = cancellationToken;
        }

        public Awaiter GetAwaiter() => new Awaiter(m_Timing, m_Token);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly PlayerLoopTiming m_Timing;
            private readonly CancellationToken m_Token;

            public Awaiter(PlayerLoopTiming timing, CancellationToken cancellationToken)
            {
                m_Timing = timing;
                m_Token = cancellationToken;
            }

            public bool IsCompleted => PlayerLoopRunner.IsMainThread;

            public void GetResult()
            {
                m_Token.ThrowIfCancellationRequested();
            }

            public void OnCompleted(Action continuation)
            {
                PlayerLoopRunner.Add(m_Timing, 0, () =>
                {
                    continuation();
                    return false;
                });
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}
