// Stand-in for Unity.Collections.NativeText (Unity.Collections package): UTF-8 bytes in real native memory, null-terminated.
using System;
using System.Text;
using Unity.Collections.LowLevel.Unsafe;

namespace Unity.Collections
{
    [NativeContainer]
    public unsafe struct NativeText : IDisposable
    {
        private struct TextData
        {
            public byte* bytes;
            public int length;
            public int capacity;
            public Allocator allocator;
        }

        [NativeDisableUnsafePtrRestriction]
        private TextData* m_Data;

        public NativeText(int capacity, Allocator allocator)
        {
            m_Data = (TextData*)UnsafeUtility.Malloc(sizeof(TextData), UnsafeUtility.AlignOf<TextData>(), allocator);
            *m_Data = new TextData { allocator = allocator };
            Capacity = capacity;
        }

        public readonly bool IsCreated => m_Data != null;

        /// <summary>Bytes that can be held; one more byte is kept for the terminating zero.</summary>
        public int Capacity
        {
            readonly get => m_Data->capacity;
            set
            {
                value = Math.Max(value, 0);
                if (value == m_Data->capacity && m_Data->bytes != null)
                {
                    return;
                }
                byte* bytes = (byte*)UnsafeUtility.Malloc(value + 1, 1, m_Data->allocator);
                UnsafeUtility.MemClear(bytes, value + 1);
                int keep = Math.Min(m_Data->length, value);
                if (m_Data->bytes != null)
                {
                    UnsafeUtility.MemCpy(bytes, m_Data->bytes, keep);
                    UnsafeUtility.Free(m_Data->bytes, m_Data->allocator);
                }
                m_Data->bytes = bytes;
                m_Data->capacity = value;
                m_Data->length = keep;
            }
        }

        public int Length
        {
            readonly get => m_Data->length;
            set
            {
                if (value > m_Data->capacity)
                {
                    Capacity = value;
                }
                m_Data->length = Math.Max(value, 0);
                m_Data->bytes[m_Data->length] = 0;
            }
        }

        public readonly byte* GetUnsafePtr() => m_Data->bytes;

        public override string ToString()
        {
            return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data->bytes, m_Data->length);
        }

        public void Dispose()
        {
            if (m_Data == null)
            {
                return;
            }
            var allocator = m_Data->allocator;
            UnsafeUtility.Free(m_Data->bytes, allocator);
            UnsafeUtility.Free(m_Data, allocator);
            m_Data = null;
        }
    }
}
