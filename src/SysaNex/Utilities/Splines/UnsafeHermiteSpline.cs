/*
 * Stores a Hermite spline in one unmanaged buffer and samples it through Burst-compiled static
 * routines. The buffer holds a header of allocator, capacity, length and knot count, then capacity
 * knot slots, then a float table of per-knot t values. data points just past the header, so header
 * fields are read at negative offsets. The instance methods pass data to static entry points,
 * which wrap the raw pointer in a non-owning view to reach the knots and the table. Sampling and
 * closest-point queries read the t table, so it has to match the knots. Dispose frees the whole
 * allocation from its start.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Unity.Burst;
using Unity.Burst.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Mathematics;
using UnityEngine;
using AOT;

namespace SysaNex.Utilities.Splines
{
    [DebuggerTypeProxy(typeof(HermiteSplineProxy)), DebuggerDisplay("Point Count: {knotCount}, Length: {length}")]
    [BurstCompile()]
    public unsafe partial struct UnsafeHermiteSpline : IDisposable
    {
        /// <summary>
        /// Points at the first knot, not at the start of the allocation; the header sits in the
        /// bytes just before it.
        /// </summary>
        [NativeDisableUnsafePtrRestriction]
        public byte* data;
        
        /// <summary>
        /// Defaults to room for 64 knots.
        /// </summary>
        public UnsafeHermiteSpline(Allocator allocator) : this(64, allocator) { }
        
        public UnsafeHermiteSpline(int capacity, Allocator allocator)
        {
            this = default;
            Init(capacity, allocator);
        }

        /// <summary>
        /// Three int-sized fields (capacity, length, knot count) plus the allocator value, all
        /// placed before data.
        /// </summary>
        internal const int HeaderSize = (sizeof(int) * 3) + sizeof(Allocator);

        /// <summary>
        /// Wraps an existing buffer without allocating or taking ownership; the static routines use
        /// it to read a spline from its raw pointer.
        /// </summary>
        private UnsafeHermiteSpline(byte* data)
        {
            this.data = data;
        }

        /// <summary>
        /// Header layout from the lowest address: allocator, capacity, length, knot count, each
        /// found by stepping back from data.
        /// </summary>
        public Allocator* allocatorPtr => (Allocator*)(data - HeaderSize);
        public int* capacityPtr => (int*)(data - (sizeof(int) * 3));
        public float* lengthPtr => (float*)(data - (sizeof(int) * 2));
        public int* knotCountPtr => (int*)(data - (sizeof(int) * 1));

        public int segmentCount => getSegmentCount();

        /// <summary>
        /// Yields -1 for an empty spline and 0 for one knot, so loops over segments run zero times;
        /// the attribute passes this range to Burst.
        /// </summary>
        [return: AssumeRange(-1, int.MaxValue - 1)]
        private int getSegmentCount()
        {
            return knotCount - 1;
        }

        public HermiteSplineKnot* knots => (HermiteSplineKnot*)data;
        /// <summary>
        /// The table begins after all capacity knot slots, not after knotCount, so its position
        /// moves whenever capacity changes.
        /// </summary>
        public float* tLUT => (float*)(data + sizeof(HermiteSplineKnot) * capacity);

        /// <summary>
        /// Forwards to the static entry point with the raw buffer pointer; the next three methods
        /// follow the same pattern.
        /// </summary>
        public readonly Vector3 SamplePosition(float t)
        {
            SamplePosition(data, t, out var result);
            return result;
        }

        public readonly Vector3 SampleDerivative(float t)
        {
            SampleDerivative(data, t, out var result);
            return result;
        }

        public readonly void SamplePositionAndDerivative(float t, out Vector3 position, out
            Vector3 derivative)
        {
            SamplePositionAndDerivative(data, t, out position, out derivative);
        }

        public readonly void FindClosestPoint(in Vector3 referencePoint, out SplineClosestPoint splinePointData)
        {
            FindClosestPointOnSpline(data, in referencePoint, out splinePointData);
        }

        /// <summary>
        /// Scans segments from the last one down and returns the first whose start t is at or below
        /// t, which is the segment containing t. For a table of 0, 0.4, 1 and t = 0.5 it returns 1.
        /// It gives -1 when t is below every entry or the spline has fewer than two knots.
        /// </summary>
        private int FindClosestStartKnot(float t)
        {
            for (int i = segmentCount - 1; i >= 0; --i)
            {
                if (t >= tLUT[i])
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Replaces the buffer with one of the new capacity and keeps the first min(capacity,
        /// knotCount) knots, so shrinking below knotCount drops the extra knots.
        /// </summary>
        public void Resize(int capacity)
        {
            if (this.capacity == capacity)
                return;
            var tmp = new UnsafeHermiteSpline(AllocateBuffer(capacity, allocator));
            var minCount = Mathf.Min(capacity, knotCount);

            // Copies the header along with the first minCount knots, so the old capacity and knot
            // count are copied too and must be overwritten below. The tLUT is not copied, so Bake
            // must run again after a resize.
            UnsafeUtility.MemCpy(tmp.data - HeaderSize, data - HeaderSize,
                HeaderSize + sizeof(HermiteSplineKnot) * minCount);
            
            // The old buffer is freed only after its header and knots have been copied into the
            // new one.
            Dispose();
            
            data = tmp.data;
            *capacityPtr = capacity;
            *knotCountPtr = minCount;
        }

        public void Bake()
        {
            BakeSplineLUT(data);
        }

        public void CopyFromNoResize(in UnsafeHermiteSpline other) => CopyFromNoResize(in this, in other);
        
        /// <summary>
        /// Grows this buffer first when the source has more slots, then copies length, knots and
        /// table; a buffer that is already larger keeps its capacity.
        /// </summary>
        public void CopyFrom(in UnsafeHermiteSpline other)
        {
            if (capacity < other.capacity)
                Resize(other.capacity);

            CopyFrom(in this, in other);
        }

        public void Dispose()
        {
            // Frees from the true start of the allocation, before the header; afterwards data is
            // null and the spline must not be used.
            UnsafeUtility.Free(data - HeaderSize, allocator);
            data = null;
        }

        static byte* AllocateBuffer(int capacity, Allocator allocator)
        {
            int bufferSize = CalculateBufferSize(capacity);
            // Uses 8-byte alignment and zeroes the whole buffer, so a new buffer starts with knot
            // count and length 0. The caller must still fill in the capacity and allocator fields.
            var dataPtr = (byte*)UnsafeUtility.Malloc(bufferSize, 8, allocator);
            UnsafeUtility.MemClear(dataPtr, bufferSize);
            return dataPtr + HeaderSize;
        }

        internal static int CalculateBufferSize(int capacity)
        {
            // The table is padded to a multiple of 4 floats: capacity 5 reserves 8 slots (32
            // bytes) after the header and the 5 knots.
            return HeaderSize + sizeof(HermiteSplineKnot) * capacity + sizeof(float) * CollectionHelper.Align(capacity, 4);
        }

        static float FindClosestKnots(float t, UnsafeHermiteSpline spline, out HermiteSplineKnot k0,
            out HermiteSplineKnot k1)
        {
            t = math.clamp(t, 0, 1);

            // Find the two closest knots that surround this t
            int i = spline.FindClosestStartKnot(t);
            // Callers reach here only with two or more knots; the hint lets Burst treat the search
            // as having found a segment.
            Hint.Assume(i >= 0);

            k0 = spline.knots[i];
            k1 = spline.knots[i + 1];

            // Converts spline-wide t to the segment's own 0–1 range: with table entries 0.4 and 1
            // and t = 0.7 this gives (0.7 - 0.4) / 0.6 = 0.5.
            var closestT = math.unlerp(spline.tLUT[i], spline.tLUT[i + 1], t);
            return closestT;
        }

        /// <summary>
        /// Signatures of the static entry points below, referenced by their MonoPInvokeCallback
        /// attributes.
        /// </summary>
        delegate void CopyFromDelegate(in UnsafeHermiteSpline self, in UnsafeHermiteSpline other);
        delegate void CopyFromNoResizeDelegate(in UnsafeHermiteSpline self, in UnsafeHermiteSpline other);

        delegate void FindClosestPointOnSplineDelegate(
                byte* splinePtr,
                in Vector3 worldPosition,
                out SplineClosestPoint splineData);

        delegate void SamplePositonDelegate(byte* splinePtr, float t,
                   out Vector3 result);

        delegate void SampleDerivativeDelegate(byte* splinePtr, float t,
                   out Vector3 result);

        delegate void SamplePositionAndDerivativeDelegate(
                byte* splinePtr, float t, out Vector3 position, out Vector3 derivative);

        delegate void BakeSplineLUTDelegate(byte* splinePtr);

        [AOT.MonoPInvokeCallback(typeof(CopyFromNoResizeDelegate))]
        [BurstCompile(OptimizeFor = OptimizeFor.Performance)]
        private static void CopyFrom(in UnsafeHermiteSpline self, in UnsafeHermiteSpline other)
        {
            var capacityA = self.capacity;
            var capacityB = other.capacity;
            // Resizes only when the target has fewer slots than the source, then hands over to the
            // copy below.
            if (capacityA < capacityB)
            {
                self.Resize(other.capacity);
            }

            CopyFromNoResize(self, other);
        }
        
        [AOT.MonoPInvokeCallback(typeof(CopyFromNoResizeDelegate))]
        [BurstCompile(OptimizeFor = OptimizeFor.Performance)]
        private static unsafe void CopyFromNoResize(in UnsafeHermiteSpline self, in UnsafeHermiteSpline other)
        {
            // Only memcpy as much as is required to store the knots
            var itemsToCopy = Mathf.Min(self.capacity, other.knotCount);
            
            // Copies from the field after capacity: length and knot count, then the knots that
            // follow them in memory. This buffer's allocator and capacity stay as they were.
            var totalBytessToCopy = sizeof(float) + sizeof(int) + sizeof(HermiteSplineKnot) * itemsToCopy;
            UnsafeUtility.MemCpy(self.capacityPtr + 1, other.capacityPtr + 1, totalBytessToCopy);
            
            // We always need to memcpy the tLUT
            var totalLookUpBytes = itemsToCopy * sizeof(float);
            // Each table lies after its own buffer's capacity knot slots, so it is copied
            // separately from its own offset.
            UnsafeUtility.MemCpy(self.tLUT, other.tLUT, totalLookUpBytes);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [AOT.MonoPInvokeCallback(typeof(FindClosestPointOnSplineDelegate))]
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, FloatMode = FloatMode.Default)]
        private static unsafe void FindClosestPointOnSpline(
            byte* splinePtr,
            in Vector3 worldPosition,
            out SplineClosestPoint splineData)
        {
            // Non-owning view over the caller's buffer.
            var s = new UnsafeHermiteSpline(splinePtr);

            var bestSegmentIndex = 0;
            var maxT = 0.0f;
            // w holds the best squared distance so far and starts at infinity so the first segment
            // always wins. With fewer than two knots the loop is skipped and these defaults are
            // returned: t 0, zero position, infinite distance, segment 0.
            var maxData = new float4(0, 0, 0, float.PositiveInfinity);
            var bestDerivative = float3.zero;

            for (int i = 0; i < s.segmentCount; i++)
            {
                var startKnot = s.knots[i];
                var endKnot = s.knots[i + 1];

                // Returns the segment-local t; closestPoint carries the point in xyz and its
                // squared distance in w.
                var closestT = Hermite.FindClosestPointOnSegment(startKnot.position, endKnot.position, startKnot.tangent, endKnot.tangent, worldPosition, out var closestPoint, out var derivative);

                // The strict comparison keeps the earlier segment when two are equally close.
                if(closestPoint.w < maxData.w)
                {
                    // Maps local t back to spline-wide t by interpolating between the segment's
                    // table entries.
                    maxT = math.lerp(s.tLUT[i], s.tLUT[i + 1], closestT);
                    maxData = closestPoint;
                    bestDerivative = derivative;
                    bestSegmentIndex = i;
                }
            }

            splineData.t = maxT;
            splineData.position = maxData.xyz;
            splineData.derivative = bestDerivative;
            splineData.sqrDistance = maxData.w;
            splineData.segmentIndex = bestSegmentIndex;
        }

        [AOT.MonoPInvokeCallback(typeof(SamplePositonDelegate))]
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, FloatMode = FloatMode.Default)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static unsafe void SamplePosition(byte* splinePtr, float t,
            out Vector3 result)
        {
            var spline = new UnsafeHermiteSpline(splinePtr);
            // An empty spline samples as the origin and a single knot as its own position, since
            // there is no segment to interpolate.
            if (spline.knotCount == 0)
            {
                result = Vector3.zero;
                return;
            }

            if (spline.knotCount == 1)
            {
                result = spline.knots[0].position;
                return;
            }

            // knots are guaranteed to be in range here
            t = FindClosestKnots(t, spline, out var k0, out var k1);

            // Evaluates the cubic with the segment-local t from FindClosestKnots.
            result = Hermite.SolveCubic(k0.position, k1.position, k0.tangent, k1.tangent, t);
        }

        [AOT.MonoPInvokeCallback(typeof(SampleDerivativeDelegate))]
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, FloatMode = FloatMode.Default)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static unsafe void SampleDerivative(
            byte* splinePtr,
            float t,
            out Vector3 result)
        {
            var spline = new UnsafeHermiteSpline(splinePtr);

            if (spline.knotCount == 0)
            {
                result = Vector3.zero;
                return;
            }

            if (spline.knotCount == 1)
            {
                // A single knot reports its stored tangent as the derivative.
                result = spline.knots[0].tangent;
                return;
            }

            t = FindClosestKnots(t, spline, out var k0, out var k1);

            result = Hermite.SolveCubicDerivative(k0.position, k1.position, k0.tangent, k1.tangent, t);
        }

        [AOT.MonoPInvokeCallback(typeof(SamplePositionAndDerivativeDelegate))]
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, FloatMode = FloatMode.Default)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static unsafe void SamplePositionAndDerivative(
            byte* splinePtr,
            float t,
            out Vector3 position,
            out Vector3 derivative)
        {
            var spline = new UnsafeHermiteSpline(splinePtr);
            
            if (spline.knotCount == 0)
            {
                position = Vector3.zero;
                derivative = Vector3.zero;
                return;
            }

            if (spline.knotCount == 1)
            {
                position = spline.knots[0].position;
                derivative = spline.knots[0].tangent;
                return;
            }

            // One segment lookup serves both results.
            t = FindClosestKnots(t, spline, out var k0, out var k1);

            position = Hermite.SolveCubic(k0.position, k1.position, k0.tangent, k1.tangent, t);
            derivative = Hermite.SolveCubicDerivative(k0.position, k1.position, k0.tangent, k1.tangent, t);
        }
    }
}
