// Stand-in for Unity.Collections.NativeSlice<T> (Unity engine): a strided view into a NativeArray.
using System;
using System.Runtime.CompilerServices;
using Unity.Collections.LowLevel.Unsafe;

namespace Unity.Collections
{
    [NativeContainer]
    public unsafe struct NativeSlice<T> where T : struct
    {
        internal byte* m_Buffer;
        internal int m_Stride;
        internal int m_Length;

        public NativeSlice(NativeArray<T> array) : this(array, 0, array.Length)
        {
        }

        public NativeSlice(NativeArray<T> array, int start, int length)
        {
            if (start < 0 || length < 0 || start + length > array.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(start), $"Slice [{start}, {start + length}) is outside [0, {array.Length})");
            }
            m_Stride = Unsafe.SizeOf<T>();
            m_Buffer = (byte*)array.m_Buffer + (long)m_Stride * start;
            m_Length = length;
        }

        public static implicit operator NativeSlice<T>(NativeArray<T> array) => new NativeSlice<T>(array);

        public readonly int Length => m_Length;

        public T this[int index]
        {
            readonly get
            {
                // Checked on every access here; Unity checks the index only when collection safety
                // checks are compiled in.
                CheckIndex(index);
                return Unsafe.Read<T>(m_Buffer + (long)index * m_Stride);
            }
            set
            {
                CheckIndex(index);
                Unsafe.Write(m_Buffer + (long)index * m_Stride, value);
            }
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
