// Stand-in for Unity.Collections.NativeList<T> (Unity.Collections package): a shared handle to an UnsafeList in real native memory.
using System;
using Unity.Collections.LowLevel.Unsafe;

namespace Unity.Collections
{
    [NativeContainer]
    public unsafe struct NativeList<T> : IDisposable where T : unmanaged
    {
        [NativeDisableUnsafePtrRestriction]
        internal UnsafeList<T>* m_ListData;

        public NativeList(int initialCapacity, Allocator allocator)
        {
            m_ListData = UnsafeList<T>.Create(initialCapacity, allocator);
        }

        public readonly bool IsCreated => m_ListData != null;

        public int Length
        {
            readonly get => m_ListData->Length;
            set => m_ListData->Resize(value, NativeArrayOptions.ClearMemory);
        }

        public int Capacity
        {
            readonly get => m_ListData->Capacity;
            // A value below Length is raised to Length by UnsafeList.SetCapacity here, where
            // Unity's NativeList throws with safety checks on.
            set => m_ListData->Capacity = value;
        }

        public T this[int index]
        {
            readonly get => (*m_ListData)[index];
            set => (*m_ListData)[index] = value;
        }

        public ref T ElementAt(int index) => ref m_ListData->ElementAt(index);

        public void Add(in T value) => m_ListData->Add(in value);

        public void AddRange(NativeArray<T> array) => m_ListData->AddRange(array.m_Buffer, array.Length);

        public void RemoveAt(int index) => m_ListData->RemoveAt(index);

        public void Clear() => m_ListData->Clear();

        public void Resize(int length, NativeArrayOptions options) => m_ListData->Resize(length, options);

        public void CopyFrom(in NativeArray<T> other) => m_ListData->CopyFrom(in other);

        public void CopyFrom(in UnsafeList<T> other) => m_ListData->CopyFrom(in other);

        public void CopyFrom(in NativeList<T> other) => m_ListData->CopyFrom(in *other.m_ListData);

        /// <summary>A view over the list's current memory; it is invalid once the list grows or is disposed.</summary>
        public readonly NativeArray<T> AsArray() => new NativeArray<T>(m_ListData->Ptr, m_ListData->Length);

        public readonly Span<T> AsSpan() => m_ListData->AsSpan();

        public void Dispose()
        {
            if (m_ListData != null)
            {
                UnsafeList<T>.Destroy(m_ListData);
            }
            m_ListData = null;
        }
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class NativeListUnsafeUtility
    {
        public static T* GetUnsafePtr<T>(this NativeList<T> list) where T : unmanaged => list.m_ListData->Ptr;

        public static T* GetUnsafeReadOnlyPtr<T>(this NativeList<T> list) where T : unmanaged => list.m_ListData->Ptr;
    }
}
