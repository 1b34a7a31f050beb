/*
 * Wraps a pointer to a heap-allocated UnsafeHermiteSpline in a struct marked as a Unity native
 * container, so every copy of the struct shares one spline. Construction allocates and initializes
 * the inner spline. Knots are appended or removed in place, with capacity growing in powers of
 * two. Sampling, closest-point search, copying, clearing and baking are forwarded to the inner
 * spline, and Dispose releases its buffers and then the struct memory itself. A ref-struct
 * iterator walks the knots by pointer, and a debugger proxy copies knots and time values into
 * managed arrays for display.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Mathematics;
using UnityEngine;
using KnotsCollection = System.ArraySegment<SysaNex.Utilities.Splines.HermiteSplineKnot>;

namespace SysaNex.Utilities.Splines
{
    /// <summary>
    /// A native Hermite spline structure that will be blittable for jobs.
    /// </summary>
    [NativeContainer, DebuggerTypeProxy(typeof(HermiteSplineProxy)), DebuggerDisplay("Point Count: {KnotCount}, Length: {Length}")]
    public unsafe struct NativeHermiteSpline : IDisposable
    {
        /// <summary>
        /// Single shared pointer: copies of this struct point at the same spline, so a change made
        /// through one copy is seen by all of them.
        /// </summary>
        private UnsafeHermiteSpline* spline;

        /// <summary>
        /// Starts with room for 64 knots.
        /// </summary>
        public NativeHermiteSpline(Allocator allocator) : this(64, allocator)
        {

        }

        public NativeHermiteSpline(int capacity, Allocator allocator)
        {
            // Allocates the spline's own struct with 8-byte alignment from the given allocator,
            // then initializes its buffers; Dispose later frees both with the allocator stored
            // inside.
            spline = (UnsafeHermiteSpline*)UnsafeUtility.Malloc(UnsafeUtility.SizeOf<UnsafeHermiteSpline>(), alignment: 8, allocator);
            spline->Init(capacity, allocator);
        }

        /// <summary>
        /// Is this <see cref="NativeHermiteSpline"/> created?
        /// </summary>
        public bool IsCreated => spline != null;

        /// <summary>
        /// Setting the capacity resizes the inner buffers directly; EnsureCapacity is the grow-only
        /// path.
        /// </summary>
        public int Capacity { [MethodImpl(MethodImplOptions.AggressiveInlining)] readonly get => spline->capacity; [MethodImpl(MethodImplOptions.AggressiveInlining)] set => spline->Resize(value); }

        /// <summary>
        /// Get the knot count.
        /// </summary>
        public readonly int KnotCount { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => spline->knotCount; }

        /// <summary>
        /// Get the segment count.
        /// </summary>
        public int SegmentCount { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => spline->segmentCount; }
        public float Length { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => spline->length; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Bake()
        {
            spline->Bake();
        }

        /// <summary>
        /// Only grows, and rounds the request up to a power of two: with Capacity 64, a request for
        /// 65 sets 128, while a request for 40 leaves it unchanged.
        /// </summary>
        public void EnsureCapacity(int capacity)
        {
            if(Capacity < capacity)
            {
                Capacity = (int)math.ceilpow2(capacity);
            }
        }

        /// <summary>
        /// Returns a copy of the struct, but its knot and time-table pointers still address the
        /// same buffers as this container.
        /// </summary>
        public UnsafeHermiteSpline AsUnsafeSpline() => *spline;

        /// <summary>
        /// Grows first so the slot at knotCount exists, then writes the knot and advances the
        /// count; Bake is not called here.
        /// </summary>
        public void AddKnot(in HermiteSplineKnot knot)
        {
            EnsureCapacity(spline->knotCount + 1);

            spline->knots[spline->knotCount++] = knot;
        }

        public void RemoveAt(int index)
        {
            var ptr = spline->knots;

            // Byte count of the knots after index: with 5 knots and index 1, three knots shift
            // down one slot; removing the last knot gives 0, so only the count drops.
            int num = sizeof(HermiteSplineKnot) * (spline->knotCount - index - 1);
            if (num > 0)
            {
                UnsafeUtility.MemMove(ptr + index, ptr + (index + 1), num);
            }
            spline->knotCount--;
        }

        /// <summary>
        /// Reads the time value stored for a knot in the spline's tLUT buffer.
        /// </summary>
        public readonly float KnotIndexToTime(int index)
        {
            CheckReadKnot(index);
            return spline->tLUT[index];
        }

        /// <summary>
        /// Lets foreach walk the current knots without copying them into an array.
        /// </summary>
        public KnotsIterator GetEnumerator() => new(spline->knots, spline->knotCount);
        
        public readonly HermiteSplineKnot ReadAt(int index)
        {
            CheckReadKnot(index);
            return spline->knots[index];
        }

        public readonly HermiteSplineKnot this[int index] => ReadAt(index);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public readonly Vector3 EvaluatePosition(float t)
        {
            return spline->SamplePosition(t);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public readonly Vector3 EvaluateDerivative(float t)
        {
            return spline->SampleDerivative(t);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public readonly void EvaluatePositionAndDerivative(float t, out Vector3 position, out Vector3 derivative)
        {
            spline->SamplePositionAndDerivative(t, out position, out derivative);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public readonly void FindClosestPoint(in Vector3 point, out SplineClosestPoint closestPointData)
        {
            spline->FindClosestPoint(in point, out closestPointData);
        }

        /// <summary>
        /// Copies the other spline's struct by value, then hands it to the inner spline's copy
        /// routine.
        /// </summary>
        public void CopyFromNoResize(NativeHermiteSpline other)
        {
            var otherSpline = other.AsUnsafeSpline();
            
            spline->CopyFromNoResize(in otherSpline);
        }
        
        public void CopyFromNoResize(in UnsafeHermiteSpline other)
        {
            spline->CopyFromNoResize(in other);
        }

        public void CopyFrom(NativeHermiteSpline other)
        {
            var otherSpline = other.AsUnsafeSpline();

            spline->CopyFrom(in otherSpline);
        }
        
        public void CopyFrom(in UnsafeHermiteSpline other)
        {
            spline->CopyFrom(in other);
        }

        public void Clear()
        {
            spline->Clear();
        }

        public void Dispose()
        {
            // The allocator is read before Free releases the memory that holds it.
            var allocator = spline->allocator;
            spline->Dispose();
            UnsafeUtility.Free(spline, allocator);
            
            // Nulling the pointer makes IsCreated false for this copy only; other copies still
            // hold the old address.
            spline = null;
        }

        [Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckWriteAndBumpVersion() { }

        [Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckWriteAndBumpVersion(int knotIndex) { }

        readonly void CheckWriteKnot(int index) { }

        readonly void CheckReadKnot(int index) { }

        [Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        readonly void CheckRead() { }

        /// <summary>
        /// Iterates knots by raw pointer between a start and an end address fixed at construction.
        /// </summary>
        public ref struct KnotsIterator
        {
            // Start at -1, so that the MoveNext function will return true a first index.
            private unsafe HermiteSplineKnot* currentPtr;
            private unsafe HermiteSplineKnot* endPtr;
            
            public KnotsIterator(HermiteSplineKnot* knots, int count) : this()
            {
                // One before the first knot, so the first MoveNext lands on index 0; with count 0
                // the first MoveNext compares knots with knots and returns false.
                this.currentPtr = knots - 1;
                this.endPtr = knots + count;
            }
            
            public unsafe HermiteSplineKnot Current => *currentPtr;
            public unsafe bool MoveNext() => ++currentPtr < endPtr;
        }
    }
    
    /// <summary>
    /// Debugger view that snapshots a spline's fields and copies its buffers into managed arrays.
    /// </summary>
    internal unsafe class HermiteSplineProxy
    {
        public HermiteSplineProxy(UnsafeHermiteSpline spline)
        {
            m_Spline = spline;
        }

        public HermiteSplineProxy(NativeHermiteSpline spline)
        {
            m_Spline = spline.AsUnsafeSpline();
            m_NativeSpline = spline;
        }
        
        UnsafeHermiteSpline m_Spline;
        NativeHermiteSpline m_NativeSpline;
        
        public void* DataPtr => m_Spline.data;
        
        /// <summary>
        /// Reports created if either the wrapped native container or the raw spline's data pointer
        /// is set.
        /// </summary>
        public bool IsCreated => m_NativeSpline.IsCreated || m_Spline.data != null;
        public Allocator Allocator => m_Spline.allocator;
        
        public int Capacity => m_Spline.capacity;
        public int KnotCount => m_Spline.knotCount;
        public int SegmentCount => m_Spline.segmentCount;
        
        public float SplineLength => m_Spline.length;

        public HermiteSplineKnot[] Knots
        {
            get
            {
                // Allocates exactly knotCount entries and copies them out of native memory.
                var knots = new HermiteSplineKnot[m_Spline.knotCount];
                var span = new Span<HermiteSplineKnot>(m_Spline.knots, m_Spline.knotCount);
                span.CopyTo(knots);
                
                return knots;
            }
        }
        
        public float[] tLUT
        {
            get
            {
                // One time value per knot, copied out of the tLUT buffer.
                var tArray = new float[m_Spline.knotCount];
                var span = new Span<float>(m_Spline.tLUT, m_Spline.knotCount);
                span.CopyTo(tArray);
                
                return tArray;
            }
        }
    }
}
