using Unity.Burst;
using Unity.Collections;

namespace SysaNex.Utilities.Splines
{
    public unsafe partial struct UnsafeHermiteSpline
    {
        public Allocator allocator => *allocatorPtr;
        public int capacity => *capacityPtr;
        public float length => *lengthPtr;

        public int knotCount
        {
            get => *knotCountPtr;
            set => *knotCountPtr = value;
        }

        /// <summary>
        /// Allocates the header, knots and tLUT in one cleared block, so the spline starts with no
        /// knots and zero length.
        /// </summary>
        public void Init(int capacity, Allocator allocator)
        {
            data = AllocateBuffer(capacity, allocator);
            *allocatorPtr = allocator;
            *capacityPtr = capacity;
        }

        /// <summary>
        /// Drops the knots but keeps the buffer and its capacity.
        /// </summary>
        public void Clear()
        {
            *knotCountPtr = 0;
            *lengthPtr = 0f;
        }

        /// <summary>
        /// Measures each segment and stores the total length and, per knot, the normalised distance
        /// along the spline (0 at the first knot, 1 at the last), which the sampling code maps t
        /// through.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(BakeSplineLUTDelegate))]
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, FloatMode = FloatMode.Default)]
        private static void BakeSplineLUT(byte* splinePtr)
        {
            var spline = new UnsafeHermiteSpline(splinePtr);
            var count = spline.knotCount;
            var lut = spline.tLUT;
            var total = 0f;

            if (count > 0)
                lut[0] = 0f;

            for (int i = 0; i < count - 1; i++)
            {
                var k0 = spline.knots[i];
                var k1 = spline.knots[i + 1];
                total += Hermite.CalculateSegmentLength(in k0.position, in k1.position, in k0.tangent, in k1.tangent);
                lut[i + 1] = total;
            }

            *spline.lengthPtr = total;

            // Knots that all coincide have no length to share out, so they are spaced evenly.
            for (int i = 1; i < count; i++)
                lut[i] = total > 0f ? lut[i] / total : (float)i / (count - 1);

            if (count > 1)
                lut[count - 1] = 1f;
        }
    }
}
