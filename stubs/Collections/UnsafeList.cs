// Stand-in for Unity.Collections.LowLevel.Unsafe.UnsafeList<T> (Unity.Collections package): a growable list in real native memory.
using System;

namespace Unity.Collections.LowLevel.Unsafe
{
    public unsafe struct UnsafeList<T> : IDisposable where T : unmanaged
    {
        [NativeDisableUnsafePtrRestriction]
        public T* Ptr;
        public int m_length;
        public int m_capacity;
        public Allocator Allocator;

        public UnsafeList(int initialCapacity, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.UninitializedMemory)
        {
            Ptr = null;
            m_length = 0;
            m_capacity = 0;
            Allocator = allocator;
            SetCapacity(Math.Max(initialCapacity, 1));
            if (options == NativeArrayOptions.ClearMemory)
            {
                UnsafeUtility.MemClear(Ptr, (long)m_capacity * sizeof(T));
            }
        }

        public static UnsafeList<T>* Create(int initialCapacity, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.UninitializedMemory)
        {
            var list = (UnsafeList<T>*)UnsafeUtility.Malloc(sizeof(UnsafeList<T>), UnsafeUtility.AlignOf<UnsafeList<T>>(), allocator);
            *list = new UnsafeList<T>(initialCapacity, allocator, options);
            return list;
        }

        public static void Destroy(UnsafeList<T>* listData)
        {
            var allocator = listData->Allocator;
            listData->Dispose();
            UnsafeUtility.Free(listData, allocator);
        }

        public readonly bool IsCreated => Ptr != null;

        public int Length
        {
            readonly get => m_length;
            set
            {
                if (value > m_capacity)
                {
                    Resize(value);
                }
                else
                {
                    m_length = value;
                }
            }
        }

        public int Capacity
        {
            readonly get => m_capacity;
            set => SetCapacity(value);
        }

        public T this[int index]
        {
            readonly get
            {
                CheckIndex(index);
                return Ptr[index];
            }
            set
            {
                CheckIndex(index);
                Ptr[index] = value;
            }
        }

        public ref T ElementAt(int index)
        {
            CheckIndex(index);
            return ref Ptr[index];
        }

        public void SetCapacity(int capacity)
        {
            // Asking for less than Length is raised to Length here, where Unity's UnsafeList
            // throws with safety checks on; Unity also rounds the capacity up to a power of two no
            // smaller than a cache line's worth of elements, while this stub allocates the exact
            // count (at least one element).
            capacity = Math.Max(capacity, m_length);
            if (capacity == m_capacity && Ptr != null)
            {
                return;
            }
            T* newPtr = (T*)UnsafeUtility.Malloc((long)Math.Max(capacity, 1) * sizeof(T), UnsafeUtility.AlignOf<T>(), Allocator);
            if (Ptr != null)
            {
                UnsafeUtility.MemCpy(newPtr, Ptr, (long)m_length * sizeof(T));
                UnsafeUtility.Free(Ptr, Allocator);
            }
            Ptr = newPtr;
            m_capacity = capacity;
        }

        public void Resize(int length, NativeArrayOptions options = NativeArrayOptions.UninitializedMemory)
        {
            int oldLength = m_length;
            if (length > m_capacity)
            {
                SetCapacity(length);
            }
            m_length = length;
            if (options == NativeArrayOptions.ClearMemory && length > oldLength)
            {
                UnsafeUtility.MemClear(Ptr + oldLength, (long)(length - oldLength) * sizeof(T));
            }
        }

        public void Add(in T value)
        {
            if (m_length == m_capacity)
            {
                SetCapacity(Math.Max(m_capacity * 2, 4));
            }
            Ptr[m_length++] = value;
        }

        public void AddRange(void* ptr, int count)
        {
            if (m_length + count > m_capacity)
            {
                SetCapacity(Math.Max(m_capacity * 2, m_length + count));
            }
            UnsafeUtility.MemCpy(Ptr + m_length, ptr, (long)count * sizeof(T));
            m_length += count;
        }

        public void RemoveAt(int index)
        {
            CheckIndex(index);
            UnsafeUtility.MemMove(Ptr + index, Ptr + index + 1, (long)(m_length - index - 1) * sizeof(T));
            m_length--;
        }

        public void Clear()
        {
            m_length = 0;
        }

        public void CopyFrom(in NativeArray<T> other)
        {
            Resize(other.Length);
            UnsafeUtility.MemCpy(Ptr, other.m_Buffer, (long)other.Length * sizeof(T));
        }

        public void CopyFrom(in UnsafeList<T> other)
        {
            Resize(other.Length);
            UnsafeUtility.MemCpy(Ptr, other.Ptr, (long)other.Length * sizeof(T));
        }

        public void Dispose()
        {
            if (Ptr != null)
            {
                UnsafeUtility.Free(Ptr, Allocator);
            }
            Ptr = null;
            m_length = 0;
            m_capacity = 0;
        }

        public readonly Span<T> AsSpan() => new Span<T>(Ptr, m_length);

        private readonly void CheckIndex(int index)
        {
            // Done on every access here; Unity checks the range only when collection safety checks
            // are compiled in.
            if ((uint)index >= (uint)m_length)
            {
                throw new IndexOutOfRangeException($"Index {index} is out of range in UnsafeList of '{m_length}' Length.");
            }
        }
    }
}
