/*
 * Finds one navmesh path inside a Burst-compiled job: it maps start and destination onto the
 * navmesh, runs the search in steps while checking a shared cancellation token, then turns the
 * polygon corridor into a straight path with a side value for each corner. Results go into lists
 * and status memory owned by a NavigationServer pool slot, set up by
 * NavigationServer.BuildPathfindingJob before scheduling. An optional post-processor, given as a
 * struct pointer and a Burst function pointer, may edit the output before the final status is
 * written and the token marked Completed.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Experimental.AI;

using Debug = UnityEngine.Debug;

namespace SysaNex.CoreAI {
    /// <summary>
    /// Everything the job touches is a native container or a raw pointer, so it can run under Burst
    /// off the main thread.
    /// </summary>
    [BurstCompile]
    public unsafe struct PathfindingJob : IJob {

        static readonly Unity.Profiling.ProfilerMarker PathfindingJobMarker =
            new Unity.Profiling.ProfilerMarker
                ( Unity.Profiling.ProfilerCategory.Ai, "Pathfinding Job" );
        
        static readonly Unity.Profiling.ProfilerMarker PostProcessorMarker =
            new Unity.Profiling.ProfilerMarker
                ( Unity.Profiling.ProfilerCategory.Ai, "Pathfinding Post-Processor" );

        /// <summary>
        /// Address of the caller's post-processor struct, passed through to the post-processing
        /// function.
        /// </summary>
        [NativeDisableUnsafePtrRestriction]
        internal void* postProcessorInstance;

        [NativeDisableUnsafePtrRestriction]
        internal FunctionPointer<PostProcessPathDelegate> postProcessorFunction;

        /// <summary>
        /// Carried here only so the server can copy it into the pool slot; Execute never calls it.
        /// </summary>
        [NativeSetClassTypeToNullOnSchedule]
        internal FunctionPointer<DisposePostProcessDelegate> postProcessDispose;
        
        /// <summary>
        /// Slot-owned lists receiving the straight-path corners and their side values.
        /// </summary>
        internal NativeList<NavMeshLocation> output;
        internal NativeList<float> outputVertexSides;

        internal NavMeshQuery query;

        /// <summary>
        /// Receives the polygon corridor; its length is set to the found path length.
        /// </summary>
        internal NativeList<PolygonId> rawPath;

        [ReadOnly] internal int clientID;
        [ReadOnly] internal int maxPathLength;
        [ReadOnly] internal float3 start;
        [ReadOnly] internal float3 dest;
        [ReadOnly] internal float3 mappingExtents;
        [ReadOnly] internal int areas;
        [ReadOnly] internal int agentTypeID;

        /// <summary>
        /// Shared with the server: polled to stop early and set to Completed when the job ends
        /// normally.
        /// </summary>
        [NativeDisableUnsafePtrRestriction] internal AtomicNavigationToken* cancelationToken;

        [WriteOnly] [NativeDisableUnsafePtrRestriction]
        internal PathQueryStatus* outputStatus;

        /// <summary>
        /// No post-processor: both function pointers stay default, so IsCreated is false and
        /// post-processing is skipped.
        /// </summary>
        public static PathfindingJob Create() => new PathfindingJob {};
        /// <summary>
        /// Stores the address of the caller's struct; NavigationServer later frees that address
        /// with the TempJob allocator, so the struct must live in such memory until the slot is
        /// cleared.
        /// </summary>
        public static PathfindingJob Create<T>(ref T postProcessor) where T : unmanaged, INavPathPostProcessor {
            var workerJob = new PathfindingJob {
                                                   postProcessorInstance = UnsafeUtility.AddressOf( ref postProcessor ),
                                                   postProcessorFunction = postProcessor.GetProcessorFunction(),
                                                   postProcessDispose    = postProcessor.GetDisposalDelegate(),
                                               };
            return workerJob;
        }
        
        public void Execute() {

                // Both ends are snapped with the same extents, agent type and area mask.
                var startLocation = query.MapLocation( start, mappingExtents, agentTypeID, areas );
                var endLocation = query.MapLocation( dest, mappingExtents, agentTypeID, areas );

                // If either end misses the navmesh, the job reports Failure with InvalidParam and
                // finishes without searching.
                if( !query.IsValid( startLocation ) || !query.IsValid( endLocation ) ) {
                    *outputStatus = PathQueryStatus.Failure | PathQueryStatus.InvalidParam;
                    cancelationToken->SetAtomic( (int)CancelationState.Completed );
                    return;
                }

                var status = query.BeginFindPath( startLocation,
                                                  endLocation, areas );

                // Holds the count reported by the latest UpdateFindPath call.
                var performedIterations = 0;
                PathQueryStatus finishedStatus = 0;

                // Repeats until a branch sets finishedStatus or the token asks the job to stop.
                while( performedIterations < 4096 && finishedStatus == 0 ) {
                    // A cancelled job returns here without writing its status or marking the token
                    // Completed.
                    if( cancelationToken->ReadAtomic() ) {
                        return;
                    }

                    switch( status ) {
                        case PathQueryStatus.InProgress:
                        case PathQueryStatus.InProgress | PathQueryStatus.OutOfNodes:
                            // Advances the search by up to 512 iterations per pass so cancellation
                            // is checked between passes.
                            status = query.UpdateFindPath( 512, out performedIterations );
                            break;

                        case PathQueryStatus.Success:
                        case PathQueryStatus.Success | PathQueryStatus.OutOfNodes:
                            // A Failure from EndFindPath breaks only the switch; the loop runs
                            // again and the default branch logs it and ends the loop.
                            status = query.EndFindPath( out int pathLength );

                            var actualStatus = status & ~PathQueryStatus.StatusDetailMask;
                            var statusFlags = ( status & PathQueryStatus.StatusDetailMask );
                            if( actualStatus == PathQueryStatus.Failure ) {
                                Debug.LogError( $"Nav query failed with status {statusFlags}" );
                                break;
                            }

                            // Temp buffer sized maxPathLength; GetPathResult fills at most that
                            // many polygons.
                            var pathBuffer = new NativeArray<PolygonId>( maxPathLength, Allocator.Temp, NativeArrayOptions.UninitializedMemory );
                            query.GetPathResult( pathBuffer );

                            rawPath.CopyFrom( pathBuffer );
                            // The copy takes the whole buffer, so the length is cut back to the
                            // real path, e.g. 256 copied then trimmed to 7.
                            rawPath.Length = pathLength;

                            // Room for one more corner than corridor polygons, e.g. 7 polygons
                            // give space for 8 corners; the same count is passed as the limit.
                            var straightPath = new NativeArray<NavMeshLocation>( pathLength + 1, Allocator.Temp, NativeArrayOptions.UninitializedMemory );
                            var straightPathFlags = new NativeArray<StraightPathFlags>( pathLength + 1, Allocator.Temp, NativeArrayOptions.UninitializedMemory );
                            var sides = new NativeArray<float>( pathLength + 1, Allocator.Temp, NativeArrayOptions.UninitializedMemory );

                            var straightPathCount = 0;
                            var findStraightPathStatus =
                                PathUtils.FindStraightPath( query, start, dest, pathBuffer, pathLength, ref straightPath,
                                                            ref straightPathFlags, ref sides, ref straightPathCount,
                                                            pathLength + 1 );
                            
                            if( findStraightPathStatus == PathQueryStatus.Success ) {
                                // Outputs are resized to exactly the number of corners found
                                // before copying, so earlier contents never remain.
                                output.Resize( straightPathCount, NativeArrayOptions.ClearMemory );
                                outputVertexSides.Resize( straightPathCount, NativeArrayOptions.ClearMemory );

                                var validResults = straightPath.GetSubArray( 0, straightPathCount );
                                output.AsArray().CopyFrom( validResults );

                                var validSides = sides.GetSubArray( 0, straightPathCount );

                                var vertexSidesArray = outputVertexSides.AsArray();
                                vertexSidesArray.CopyFrom( validSides );


                                // Keeps the EndFindPath status, including its detail flags, as the
                                // job's final status.
                                finishedStatus = status;
                            } else {
                                Debug.LogError( $"Nav query failed with the status: {statusFlags}" );
                                // Ends the loop, clears the output lists and reports the
                                // straight-path failure.
                                output.Clear();
                                outputVertexSides.Clear();
                                // Reported as Failure with the straight-path search's detail
                                // flags.
                                status = PathQueryStatus.Failure | ( findStraightPathStatus & PathQueryStatus.StatusDetailMask );
                                finishedStatus = status;
                            }
                        
                            // Temp arrays are released on both branches before leaving the switch.
                            pathBuffer.Dispose();
                            straightPath.Dispose();
                            straightPathFlags.Dispose();
                            sides.Dispose();

                            break;
                        // Any other status, including Failure, ends the loop and becomes the final
                        // status.
                        default:
                            Debug.Log( $"Nav query failed with the status: {status}" );
                            finishedStatus = status;
                            break;
                    }
                }

                // Runs the post-processor after success or failure unless the job was cancelled;
                // it sees the same lists the server will hand out.
                if( postProcessorFunction.IsCreated && !cancelationToken->ReadAtomic() ) {
                    var data = new PathfindingJobData {
                                                          postProcessorInstance = postProcessorInstance,
                                                          query                 = query,
                                                          path                  = output,
                                                          vertexSide            = outputVertexSides,
                                                          agentTypeID           = agentTypeID,
                                                      };

                        if( postProcessorFunction.IsCreated ) {
                            postProcessorFunction.Invoke( ref data );
                        }
                }


                *outputStatus = status;
                // The status is written only after post-processing, then the token is marked
                // Completed.
                cancelationToken->SetAtomic( (int)CancelationState.Completed );
        }
    }
}
