/*
 * Exposes the first _count elements of the list's backing array as a span without copying them, so
 * writing through the span changes the list.
 */
using UnityEngine;
using UnityEngine.AI;
using Unity.Collections.LowLevel.Unsafe;
using Debug = UnityEngine.Debug;

namespace STR
{
    public static class ManagedUnsafeListExt
    {
        public static unsafe System.Span<T> AsSpan<T>(this ManagedUnsafeList<T> list) where T : unmanaged
        {
            System.Span<T> span = new(list._array);
            return span[..list._count];
        }
    }
}
