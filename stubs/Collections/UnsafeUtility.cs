// Stand-in for Unity.Collections.LowLevel.Unsafe.UnsafeUtility (Unity engine): real native memory.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SysUnsafe = System.Runtime.CompilerServices.Unsafe;

namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class UnsafeUtility
    {
        private struct AlignOfHelper<T> where T : struct
        {
            public byte dummy;
            public T data;
        }

        public static void* Malloc(long size, int alignment, Allocator allocator)
        {
            if (allocator == Allocator.None || allocator == Allocator.Invalid)
            {
                throw new ArgumentException("Malloc needs a valid allocator", nameof(allocator));
            }
            // The allocator label only decides validity here: Temp memory is not released at the
            // end of a frame as in Unity, so it lives until Free.
            return NativeMemory.AlignedAlloc((nuint)Math.Max(size, 1), (nuint)NormalizeAlignment(alignment));
        }

        public static void Free(void* memory, Allocator allocator)
        {
            if (memory == null || allocator == Allocator.None)
            {
                return;
            }
            NativeMemory.AlignedFree(memory);
        }

        public static void MemCpy(void* destination, void* source, long size)
        {
            if (size > 0)
            {
                Buffer.MemoryCopy(source, destination, size, size);
            }
        }

        public static void MemMove(void* destination, void* source, long size)
        {
            // Buffer.MemoryCopy handles overlapping ranges.
            MemCpy(destination, source, size);
        }

        public static void MemClear(void* destination, long size)
        {
            if (size > 0)
            {
                NativeMemory.Clear(destination, (nuint)size);
            }
        }

        public static int SizeOf<T>() where T : struct
        {
            return SysUnsafe.SizeOf<T>();
        }

        public static int AlignOf<T>() where T : struct
        {
            return SysUnsafe.SizeOf<AlignOfHelper<T>>() - SysUnsafe.SizeOf<T>();
        }

        public static void* AddressOf<T>(ref T output) where T : struct
        {
            return SysUnsafe.AsPointer(ref output);
        }

        public static ref T As<U, T>(ref U from)
        {
            return ref SysUnsafe.As<U, T>(ref from);
        }

        public static bool IsUnmanaged<T>()
        {
            return !RuntimeHelpers.IsReferenceOrContainsReferences<T>();
        }

        private static int NormalizeAlignment(int alignment)
        {
            int result = 16;
            while (result < alignment)
            {
                result <<= 1;
            }
            return result;
        }
    }
}
