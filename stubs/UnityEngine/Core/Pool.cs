// Stand-in for UnityEngine.Pool (Unity engine): object pools and the static collection pools.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        int CountInactive { get; }
        T Get();
        PooledObject<T> Get(out T v);
        void Release(T element);
        void Clear();
    }

    public struct PooledObject<T> : IDisposable where T : class
    {
        readonly T m_ToReturn;
        readonly IObjectPool<T> m_Pool;

        internal PooledObject(T value, IObjectPool<T> pool)
        {
            m_ToReturn = value;
            m_Pool = pool;
        }

        void IDisposable.Dispose() { m_Pool.Release(m_ToReturn); }
    }

    public class ObjectPool<T> : IDisposable, IObjectPool<T> where T : class
    {
        readonly Stack<T> m_Stack;
        readonly Func<T> m_CreateFunc;
        readonly Action<T> m_ActionOnGet;
        readonly Action<T> m_ActionOnRelease;
        readonly Action<T> m_ActionOnDestroy;
        readonly int m_MaxSize;
        readonly bool m_CollectionCheck;

        public int CountAll { get; private set; }
        public int CountInactive { get { return m_Stack.Count; } }

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            // Unity's ObjectPool also throws an ArgumentException when maxSize is zero or less.
            // This stub accepts any maxSize. With zero or less, Release never keeps an element,
            // because CountInactive < m_MaxSize is then always false and every released element
            // goes to the destroy branch.
            if (createFunc == null)
                throw new ArgumentNullException(nameof(createFunc));
            m_Stack = new Stack<T>(defaultCapacity);
            m_CreateFunc = createFunc;
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
            m_ActionOnDestroy = actionOnDestroy;
            m_MaxSize = maxSize;
            m_CollectionCheck = collectionCheck;
        }

        public T Get()
        {
            T element;
            if (m_Stack.Count == 0)
            {
                element = m_CreateFunc();
                CountAll++;
            }
            else
                element = m_Stack.Pop();
            m_ActionOnGet?.Invoke(element);
            return element;
        }

        public PooledObject<T> Get(out T v) { return new PooledObject<T>(v = Get(), this); }

        public void Release(T element)
        {
            if (m_CollectionCheck && m_Stack.Count > 0 && m_Stack.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            m_ActionOnRelease?.Invoke(element);
            if (CountInactive < m_MaxSize)
                m_Stack.Push(element);
            else
            {
                CountAll--;
                m_ActionOnDestroy?.Invoke(element);
            }
        }

        public void Clear()
        {
            if (m_ActionOnDestroy != null)
                foreach (var item in m_Stack)
                    m_ActionOnDestroy(item);
            m_Stack.Clear();
            CountAll = 0;
        }

        public void Dispose() { Clear(); }
    }

    public static class GenericPool<T> where T : class, new()
    {
        internal static readonly ObjectPool<T> s_Pool = new ObjectPool<T>(() => new T());
        public static T Get() { return s_Pool.Get(); }
        public static PooledObject<T> Get(out T value) { return s_Pool.Get(out value); }
        public static void Release(T toRelease) { s_Pool.Release(toRelease); }
    }

    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        internal static readonly ObjectPool<TCollection> s_Pool = new ObjectPool<TCollection>(() => new TCollection(), null, l => l.Clear());
        public static TCollection Get() { return s_Pool.Get(); }
        public static PooledObject<TCollection> Get(out TCollection value) { return s_Pool.Get(out value); }
        public static void Release(TCollection toRelease) { s_Pool.Release(toRelease); }
    }
}
