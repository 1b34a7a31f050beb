// Stand-in for Unity.Collections.NativeArray<T> (Unity engine): a view over real native memory.
using System;
using System.Runtime.CompilerServices;
using Unity.Collections.LowLevel.Unsafe;

namespace Unity.Collections
{
    /// <summary>
    /// Unlike Unity's NativeArray, no safety handle is kept here, so use of a copy made before
    /// Dispose, or of a view after its owner is freed, is not caught.
    /// </summary>
    [NativeContainer]
    public unsafe struct NativeArray<T> : IDisposable where T : struct
    {
        internal void* m_Buffer;
        internal int m_Length;
        internal Allocator m_AllocatorLabel;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            }
            long size = (long)Unsafe.SizeOf<T>() * length;
            m_Buffer = UnsafeUtility.Malloc(size, UnsafeUtility.AlignOf<T>(), allocator);
            m_Length = length;
            m_AllocatorLabel = allocator;
            if (options == NativeArrayOptions.ClearMemory)
            {
                UnsafeUtility.MemClear(m_Buffer, size);
            }
        }

        /// <summary>A view over memory owned elsewhere (sub-arrays, list views): Dispose leaves it alone.</summary>
        internal NativeArray(void* buffer, int length)
        {
            m_Buffer = buffer;
            m_Length = length;
            m_AllocatorLabel = Allocator.None;
        }

        public readonly int Length => m_Length;

        public readonly bool IsCreated => m_Buffer != null;

        public T this[int index]
        {
            readonly get
            {
                // The index is checked on every access here; Unity checks it only when collection
                // safety checks are compiled in.
                CheckIndex(index);
                return Unsafe.Add(ref Unsafe.AsRef<T>(m_Buffer), index);
            }
            set
            {
                CheckIndex(index);
                Unsafe.Add(ref Unsafe.AsRef<T>(m_Buffer), index) = value;
            }
        }

        public void Dispose()
        {
            if (m_Buffer != null && m_AllocatorLabel != Allocator.None)
            {
                UnsafeUtility.Free(m_Buffer, m_AllocatorLabel);
            }
            m_Buffer = null;
            m_Length = 0;
        }

        public readonly Span<T> AsSpan() => new Span<T>(m_Buffer, m_Length);

        public void CopyFrom(NativeArray<T> array)
        {
            if (array.Length != m_Length)
            {
                throw new ArgumentException($"Source length {array.Length} does not match array length {m_Length}");
            }
            array.AsSpan().CopyTo(AsSpan());
        }

        public readonly NativeArray<T> GetSubArray(int start, int length)
        {
            if (start < 0 || length < 0 || start + length > m_Length)
            {
                throw new ArgumentOutOfRangeException(nameof(start), $"Sub-array [{start}, {start + length}) is outside [0, {m_Length})");
            }
            return new NativeArray<T>((byte*)m_Buffer + (long)start * Unsafe.SizeOf<T>(), length);
        }

        private readonly void CheckIndex(int index)
        {
            if ((uint)index >= (uint)m_Length)
            {
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
            }
        }
    }
}
