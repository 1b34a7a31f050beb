/*
 * Holds navmesh location and path-corner data plus a Burst-compiled post-processor that a
 * pathfinding job reaches only through two static function pointers. Init allocates the
 * processor's spline and corner list and compiles both pointers once for all instances. The
 * process pointer casts jobData.postProcessorInstance back to this struct and forwards to
 * PostProcessPathV2. The dispose pointer takes a raw pointer to the same struct and frees the
 * spline and corners that Init allocated, so it must run once per Init.
 */
using System;
using AOT;
using SysaNex.CoreAI;
using SysaNex.Utilities.Splines;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.Experimental.AI;

namespace SysaNex
{
    public struct NavMeshLocationInternal
    {
        public PolygonId polygon { get; set; }
        public Vector3 position { get; set; }
    }

    public struct NavPathCorner
    {
        public Vector3 position;
        public PolygonId polygonId;
        public float dot;
        public NavPathCornerType type;
        public NavPathCornerFlags flags;

        /// <summary>
        /// Treats dot as a cosine and converts Acos radians to degrees: dot 1 gives 0, dot 0 gives
        /// 90, dot -1 gives 180; Mathf.Acos returns NaN outside [-1, 1].
        /// </summary>
        public float Angle => Mathf.Acos(dot) * Mathf.Rad2Deg;

        public override string ToString() => $"(Position: {position}, Angle: {Angle}, Type: {type}, Flags: {flags})";
    }

    [BurstCompile]
    public partial struct PathToSplinePostProcess : INavPathPostProcessor
    {
        private float smoothing;
        private float agentDiameter;
        private float maxErrorDistance;

        public int requestIndex;
        public float pathIntertia;
        public UnsafeHermiteSpline spline;
        public UnsafeList<SplineTurn> turns;
        public NativeList<NavPathCorner> corners;

        public void Init(float smoothing, float agentDiameter, float maxErrorDistance = 10)
        {
            // TempJob allocations are meant to live only a few frames, so the dispose pointer must
            // run soon after the path is processed.
            spline = new UnsafeHermiteSpline(Allocator.TempJob);
            // Starts with room for 64 corners; NativeList grows past that.
            corners = new NativeList<NavPathCorner>(64, Allocator.TempJob);
            this.smoothing = smoothing;
            this.agentDiameter = agentDiameter;
            this.maxErrorDistance = maxErrorDistance;

            // The pointers are static, so only the first Init compiles them and every later
            // instance reuses them.
            if (!disposePointer.IsCreated || !postProcessPointer.IsCreated)
            {
                disposePointer = BurstCompiler.CompileFunctionPointer<DisposePostProcessDelegate>(DisposePostProcessor);
                postProcessPointer = BurstCompiler.CompileFunctionPointer<PostProcessPathDelegate>(PostProcessPathFunction);
            }
        }

        private static FunctionPointer<DisposePostProcessDelegate> disposePointer;
        private static FunctionPointer<PostProcessPathDelegate> postProcessPointer;

        public FunctionPointer<DisposePostProcessDelegate> GetDisposalDelegate()
        {
            return disposePointer;
        }

        public FunctionPointer<PostProcessPathDelegate> GetProcessorFunction()
        {
            return postProcessPointer;
        }

        [BurstCompile(CompileSynchronously = true)]
        [MonoPInvokeCallback(typeof(DisposePostProcessDelegate))]
        private static unsafe void DisposePostProcessor(IntPtr ptr)
        {
            // ptr must address a live PathToSplinePostProcess whose Init has run, or the Dispose
            // calls touch unallocated containers.
            PathToSplinePostProcess* processor = (PathToSplinePostProcess*)ptr;

            processor->spline.Dispose();
            processor->corners.Dispose();
        }

        [BurstCompile(CompileSynchronously = true)]
        [MonoPInvokeCallback(typeof(PostProcessPathDelegate))]
        private static unsafe void PostProcessPathFunction(ref PathfindingJobData jobData)
        {
            // postProcessorInstance is assumed to point at this struct type; any other type is
            // reinterpreted without a check.
            var processor = (PathToSplinePostProcess*)jobData.postProcessorInstance;
            processor->PostProcessPathV2(ref jobData);
        }
    }
}
