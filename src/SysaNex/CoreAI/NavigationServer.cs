/*
 * Runs navmesh path queries as background jobs through a fixed pool of MAX_PATHFINDING_REQUESTS
 * slots, each owning its own NavMeshQuery and output lists. RequestPath takes a free slot, fills a
 * PathfindingJob through BuildPathfindingJob and schedules it on one of a few worker handle
 * chains. Callers poll GetPathStatus, which returns the slot index of the client's newest finished
 * query as a NavQueryStatus handle, read it with FetchPathData, then release it with ClaimPath,
 * which also cancels that client's older slots. LateUpdate reclaims cancelled or abandoned slots
 * once their jobs finish, and MapLocation answers synchronous lookups on a separate main-thread
 * query.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Experimental.AI;
using ProfilerCategory = Unity.Profiling.ProfilerCategory;

namespace SysaNex.CoreAI {

    /// <summary>
    /// Plain segment from p0 to p1.
    /// </summary>
    public struct Line {
        public Vector2 p0;
        public Vector2 p1;
        public Line(Vector2 p0, Vector2 p1) {
            this.p0 = p0;
            this.p1 = p1;
        }
    }

    /// <summary>
    /// Cone with its tip at apex and its two edges along left and right; LeftRay and RightRay turn
    /// those edges into rays starting at apex.
    /// </summary>
    public struct RVOCone {
        public Vector2 apex;
        public Vector2 left;
        public Vector2 right;
        public Vector2 direction;
        public float dotAngle;
        public Ray2D LeftRay => new Ray2D(apex, left);
        public Ray2D RightRay => new Ray2D(apex, right);
    }

    public partial class NavigationServer : MonoBehaviour {

        /// <summary>
        /// Runs before the first scene loads, so the server exists before any scene object can
        /// request a path; AddComponent runs Awake before Instance is assigned, and
        /// DontDestroyOnLoad keeps the object across scene changes.
        /// </summary>
        [RuntimeInitializeOnLoadMethod( RuntimeInitializeLoadType.BeforeSceneLoad )]
        static void Init() {
            var nav = new GameObject("NAVIGATION SERVER");
            nav.hideFlags |= HideFlags.DontSaveInBuild;
            Instance = nav.AddComponent<NavigationServer>();
            DontDestroyOnLoad(nav);
        }

        /// <summary>
        /// Size of the slot pool and of both unmanaged status and cancellation arrays; every slot
        /// index used elsewhere is below this.
        /// </summary>
        public const int MAX_PATHFINDING_REQUESTS = 128;

        /// <summary>
        /// Used only to log a warning in LateUpdate when a tracked slot has been pending longer
        /// than this many frames.
        /// </summary>
        public const int MAX_FRAMES_PENDING = 4;
        
        /// <summary>
        /// Read once in Awake to size navigationWorkers, so a change only takes effect if made
        /// before Awake runs.
        /// </summary>
        public static int MaxNavigationThreads { get; set; } = 4;

        static NavigationServer Instance;

        /// <summary>
        /// Main-thread query on the default navmesh world, shared with MapLocationImpl; pathfinding
        /// jobs never use it.
        /// </summary>
        public static NavMeshQuery Query => Instance.globalQuery;

        /// <summary>
        /// Round-robin cursor that GetWorkerHandle advances when every worker chain is still busy.
        /// </summary>
        int lastUsedWorkerIndex = 0;
        JobHandle[] navigationWorkers;

        /// <summary>
        /// One token per slot, indexed like queryPool; jobs poll it to stop early and mark it
        /// Completed when done.
        /// </summary>
        unsafe AtomicNavigationToken* queryCancelations;
        /// <summary>
        /// Per-slot result status written by the job through a pointer and read by FetchPathData.
        /// </summary>
        unsafe PathQueryStatus* pathQueryStatuses;
        PathQueryData[] queryPool;
        NavMeshQuery globalQuery;
        /// <summary>
        /// Indices of slots that have a scheduled job and are not yet released; a slot is free for
        /// reuse only after it leaves this list.
        /// </summary>
        List<int> busyQueries;

        /// <summary>
        /// State of one pool slot; clientID 0 means no client owns it, and frame records the frame
        /// its request was made.
        /// </summary>
        public struct PathQueryData {
            public int clientID { get; set; }
            public int frame { get; set; }
            public NavMeshQuery query { get; set; }
            public NativeList<PolygonId> rawPath { get; set; }
            public NativeList<NavMeshLocation> locations { get; set; }
            public NativeList<float> vertexSides { get; set; }
            public JobHandle queryJobHandle { get; set; }
            /// <summary>
            /// Post-processor struct from PathfindingJob.Create&lt;T&gt;, stored so
            /// ClearPooledQuery and OnDestroy can dispose and free it; null when the request had
            /// none.
            /// </summary>
            public unsafe void* postProcessor { get; set; }
            public FunctionPointer<DisposePostProcessDelegate> postProcessorDisposer { get; set; }
        }

        static PathQueryData dummy = new PathQueryData();

        /// <summary>
        /// Allocates all pooled resources up front so requests never allocate queries or lists at
        /// run time.
        /// </summary>
        void Awake() {
            // Instance is still null during the first AddComponent from Init, so this fires only
            // for a second server component.
            if( Instance ) {
                Debug.LogError( "NAVIGATION SERVER already exists. Wtf?" );
            }

            queryPool = new PathQueryData[MAX_PATHFINDING_REQUESTS];
            busyQueries = new List<int>( MAX_PATHFINDING_REQUESTS );

            globalQuery = new NavMeshQuery(NavMeshWorld.GetDefaultWorld(), Allocator.Persistent);
            
            for( var i = 0; i < MAX_PATHFINDING_REQUESTS; i++ ) {

                ref var queryData = ref queryPool[i];
                // A private query per slot lets jobs on different slots run at once without
                // sharing search state; 1024 is its node pool size.
                queryData.query = new NavMeshQuery(NavMeshWorld.GetDefaultWorld(),
                                                   Allocator.Persistent,
                                                   1024 * 1);

                queryData.locations = new NativeList<NavMeshLocation>( 64, Allocator.Persistent );
                queryData.rawPath = new NativeList<PolygonId>( 256, Allocator.Persistent );
                queryData.vertexSides = new NativeList<float>( 64, Allocator.Persistent );
            }

            // Each entry is the tail of one chain of scheduled jobs; jobs on the same entry run
            // one after another.
            navigationWorkers = new JobHandle[MaxNavigationThreads];

            unsafe {
                pathQueryStatuses = ( PathQueryStatus* )UnsafeUtility.Malloc(
                                        MAX_PATHFINDING_REQUESTS * sizeof(PathQueryStatus), UnsafeUtility.AlignOf<PathQueryStatus>(), Allocator.Persistent );

                // Zeroed right after allocation so every token starts in its cleared state; the
                // status array is left as is because BuildPathfindingJob writes a slot's status
                // before its job runs.
                queryCancelations = ( AtomicNavigationToken* )UnsafeUtility.Malloc(
                                        MAX_PATHFINDING_REQUESTS * sizeof(AtomicNavigationToken), 8,
                                        Allocator.Persistent );
                UnsafeUtility.MemClear( queryCancelations, sizeof(AtomicNavigationToken) * MAX_PATHFINDING_REQUESTS );
            }
        }

        /// <summary>
        /// Each slot's job is completed before its lists and query are disposed, since a running
        /// job may still be writing to them.
        /// </summary>
        unsafe void OnDestroy() {
            Debug.Log( "NAVIGATION SERVER is being destroyed" );
            
            globalQuery.Dispose();

            for( var i = 0; i < MAX_PATHFINDING_REQUESTS; i++ ) {
                ref var q = ref queryPool[i];

                q.queryJobHandle.Complete();
                q.rawPath.Dispose();
                q.query.Dispose();
                q.locations.Dispose();
                q.vertexSides.Dispose();

                // Slots holding a post-processor are disposed through the stored function pointer,
                // then their memory is freed with the TempJob allocator.
                if( ( nint )q.postProcessor != 0 ) {
                    q.postProcessorDisposer.Invoke( ( IntPtr )q.postProcessor );
                    UnsafeUtility.Free( q.postProcessor, Allocator.TempJob );
                }
            }

            UnsafeUtility.Free( queryCancelations, Allocator.Persistent );
            UnsafeUtility.Free( pathQueryStatuses, Allocator.Persistent );

            globalQuery = default;
            queryCancelations = null;
            
            queryCancelations = null;
            queryPool = null;

            Instance = null;
        }

        /// <summary>
        /// Reclaims busy slots that either still belong to a client or have had their cancellation
        /// token set, once their jobs have finished.
        /// </summary>
        unsafe void LateUpdate() {

            var currentFrame = Time.frameCount;

            for( var i = 0; i < busyQueries.Count; i++ ) {
                var queryID = busyQueries[i];

                ref var queryData = ref queryPool[queryID];

                // A slot released by ClaimPathImpl for an older request has clientID 0 and its
                // token set to MarkedForRemoval, which lets it pass this test.
                if( queryData.clientID != 0 || queryCancelations[queryID].Read()) {

                    var frameDelta = currentFrame - queryData.frame;
                    if( frameDelta > MAX_FRAMES_PENDING ) {
                        Debug.LogWarning(
                            "More than 4 frames old pathfnding operation is found, should do something about it?" );
                    }

                    // Only finished jobs are reclaimed, and only when the token's Decrement
                    // reports true; others are checked again next frame.
                    if( queryData.queryJobHandle.IsCompleted ) {
                        if( queryCancelations[queryID].Decrement() ) {
                            queryData.queryJobHandle.Complete();

                            ClearPooledQuery( queryID );

                            // Stepping i back after RemoveAt keeps the loop on the element that
                            // slid into this position.
                            busyQueries.RemoveAt( i );
                            i--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a reference into navigationWorkers so the caller can extend that chain in place;
        /// the first idle chain wins, otherwise the round-robin cursor picks one, e.g. with 4
        /// chains all busy and the cursor at 3 it wraps to 0.
        /// </summary>
        ref JobHandle GetWorkerHandle() {
            for( var i = 0; i < navigationWorkers.Length; i++ ) {
                if( navigationWorkers[i].IsCompleted ) {
                    return ref navigationWorkers[i];
                }
            }

            lastUsedWorkerIndex++;
            if( lastUsedWorkerIndex >= navigationWorkers.Length ) {
                lastUsedWorkerIndex = 0;
            }

            return ref navigationWorkers[lastUsedWorkerIndex];
        }

        /// <summary>
        /// Rejects a second request from the same client within one frame, takes a free slot,
        /// builds and schedules the job, then tracks the slot in busyQueries.
        /// </summary>
        void RequestPathImpl(in PathRequest request,
                             ref PathfindingJob pathfindingJob) {

            // Finds any slot already owned by this client; a match from the current frame means a
            // duplicate request.
            ref var query = ref FindQuery(request.clientID, out int queryIndex );

            if( queryIndex >= 0 && query.frame == Time.frameCount ) {
                Debug.LogError( $"Client with ID '{request.clientID}' has already requested pathfinding query this frame!" );
                return;
            }
            
            // A negative index means every slot is taken, which throws instead of dropping the
            // request.
            ref var availableQuery = ref FindFreeQuery( out var availableQueryIndex );
            if( availableQueryIndex < 0 ) {
                throw new OutOfMemoryException( "Exceeded maximum capacity of pathfinding queries, this should not happen" );
            }

            availableQuery.frame = Time.frameCount;
            availableQuery.clientID = request.clientID;
 
            BuildPathfindingJob(request, ref availableQuery, ref pathfindingJob, ref availableQueryIndex);

            // The new job depends on that chain's previous tail, and the combined handle becomes
            // the chain's new tail.
            ref var handle = ref GetWorkerHandle();
            var scheduledHandle = pathfindingJob.Schedule( handle );
            availableQuery.queryJobHandle = scheduledHandle;
            handle = JobHandle.CombineDependencies( handle, scheduledHandle );

            var defaultWorld = NavMeshWorld.GetDefaultWorld();
            // Registers the job with the navmesh world so navmesh changes wait for it to finish.
            defaultWorld.AddDependency( availableQuery.queryJobHandle );

            busyQueries.Add( availableQueryIndex );
        }

        /// <summary>
        /// Points the job at the slot's own query, lists, status entry and cancellation token,
        /// resetting the outputs before scheduling.
        /// </summary>
        unsafe void BuildPathfindingJob(in PathRequest request,
                                        ref PathQueryData rAvailableQueryData,
                                        ref PathfindingJob pathfindingJob, ref int queryIndex) {
            // rawPath is not cleared here because the job sets its length itself.
            rAvailableQueryData.locations.Clear();
            rAvailableQueryData.vertexSides.Clear();

            pathfindingJob.clientID = request.clientID;

            pathfindingJob.rawPath       = rAvailableQueryData.rawPath;
            pathfindingJob.query         = rAvailableQueryData.query;
            pathfindingJob.output        = rAvailableQueryData.locations;
            pathfindingJob.outputVertexSides = rAvailableQueryData.vertexSides;
            // Pointer arithmetic selects this slot's entry in the unmanaged arrays, so job and
            // server share the same status and token memory.
            pathfindingJob.outputStatus  = pathQueryStatuses + queryIndex;
            pathfindingJob.cancelationToken = queryCancelations + queryIndex;

            *pathfindingJob.outputStatus = default;
            // The token is reset so a cancellation or Completed mark left from the slot's previous
            // use cannot stop or complete the new job.
            pathfindingJob.cancelationToken->Reset();
            
            pathfindingJob.start          = request.startingPosition;
            pathfindingJob.dest           = request.endingPosition;
            pathfindingJob.mappingExtents = request.mappingExtents;
            pathfindingJob.areas          = request.areasMask;
            pathfindingJob.agentTypeID    = request.agentTypeID;
            // Matches the capacity rawPath was allocated with in Awake.
            pathfindingJob.maxPathLength  = 256;

            // Copied into the slot so the post-processor can be disposed when the slot is cleared,
            // since the job copy is gone after scheduling.
            rAvailableQueryData.postProcessor = pathfindingJob.postProcessorInstance;
            rAvailableQueryData.postProcessorDisposer = pathfindingJob.postProcessDispose;
        }

        /// <summary>
        /// Returns the pool index of the client's newest finished query as the handle for
        /// FetchPathData and ClaimPath, or ClientIDNotFound when none has finished.
        /// </summary>
        NavQueryStatus GetPathStatusImpl(int clientID) {
            ref var query = ref FindNewestCompletedQuery(clientID, out int queryIndex);
            if( queryIndex < 0 ) {
                return NavQueryStatus.ClientIDNotFound;
            }

            // IsCompleted was already true; Complete makes the job's writes safe to read on the
            // main thread.
            query.queryJobHandle.Complete();

            return ( NavQueryStatus )queryIndex;
        }

        /// <summary>
        /// Releases the claimed slot and cancels every busy slot of the same client requested in an
        /// earlier frame, so stale searches stop and LateUpdate can reclaim them.
        /// </summary>
        unsafe void ClaimPathImpl(int index) {
            ref var queryData = ref queryPool[index];
            
            for( var i = 0; i < busyQueries.Count; i++ ) {
                var queryID = busyQueries[i];
                ref var anotherQueryData = ref queryPool[ queryID ];

                // Only strictly older frames are cancelled; a slot from the same frame as the
                // claimed one is kept.
                if( anotherQueryData.clientID == queryData.clientID && anotherQueryData.frame < queryData.frame ) {
                    anotherQueryData.clientID = 0;
                    queryCancelations[ queryID ].SetAtomic( (int)CancelationState.MarkedForRemoval );
                }
            }

            // Clears the slot's output lists, so FetchPathData data for this handle must be read
            // before claiming.
            ClearPooledQuery( index );

            busyQueries.Remove( index );
        }

        /// <summary>
        /// Resets a slot to the unowned state: status, token, client, outputs, job handle and any
        /// post-processor; frame is left as it was.
        /// </summary>
        unsafe void ClearPooledQuery(int index) {
            pathQueryStatuses[index] = default;
            queryCancelations[index].Reset();

            ref var pooledQuery = ref queryPool[index];

            pooledQuery.clientID = 0;
            pooledQuery.locations.Clear();
            pooledQuery.vertexSides.Clear();

            pooledQuery.queryJobHandle = default;

            // Disposes the post-processor through its own delegate before freeing its memory, then
            // nulls the pointer so a second clear skips it.
            if( ( nint )pooledQuery.postProcessor != 0 ) {
                var disposePtr = pooledQuery.postProcessorDisposer;
                disposePtr.Invoke( ( IntPtr )pooledQuery.postProcessor );
                UnsafeUtility.Free( pooledQuery.postProcessor, Allocator.TempJob );

                pooledQuery.postProcessor = null;
                pooledQuery.postProcessorDisposer = default;
            }
        }

        /// <summary>
        /// Scans the whole pool for the finished slot owned by clientID with the largest frame;
        /// with finished slots from frames 10 and 12 it picks the one from 12.
        /// </summary>
        ref PathQueryData FindNewestCompletedQuery(int clientID, out int index) {
            int biggestFrame = -1;
            index = -1;
            for( var i = 0; i < queryPool.Length; i++ ) {
                ref var query = ref queryPool[i];
                if( query.frame > biggestFrame &
                    query.clientID == clientID ) {
                    if( query.queryJobHandle.IsCompleted ) {
                        biggestFrame = query.frame;
                        index = i;
                    }
                }
            }

            if( index >= 0 ) {
                return ref queryPool[index];
            }

            // Fallback reference when nothing matches; callers must check index before using it.
            return ref queryPool[0];
        }

        /// <summary>
        /// Takes the job by value; the copy filled in RequestPathImpl is the one scheduled.
        /// </summary>
        public static void RequestPath(in PathRequest request, PathfindingJob pathfindingJob) {
            Instance.RequestPathImpl( request, ref pathfindingJob );
        }

        public static NavQueryStatus GetPathStatus(int clientID) {
            return Instance.GetPathStatusImpl( clientID );
        }

        /// <summary>
        /// The handle is the slot index produced by GetPathStatus.
        /// </summary>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static void ClaimPath(NavQueryStatus statusID) {
            Instance.ClaimPathImpl( ( int )statusID );
        }
        
        /// <summary>
        /// Stack-only view of one slot's results; it holds the slot's lists directly, so its
        /// contents change once the slot is cleared or reused.
        /// </summary>
        public ref struct PathFetch<TPostProcessor> where TPostProcessor : unmanaged {
            
            unsafe TPostProcessor* postProcessorPtr;

            NativeList<NavMeshLocation> path;
            NativeList<float> vertexSides;
            NativeList<PolygonId> rawPath;

            public PathQueryStatus status;
            public int frameRequested;

            public unsafe PathFetch(TPostProcessor* postProcessorPtr, NativeList<NavMeshLocation> path, NativeList<float> vertexSides, NativeList<PolygonId> rawPath) {
                // Zeroes status and frameRequested before the other fields are set.
                this = default;
                
                this.postProcessorPtr = postProcessorPtr;
                
                this.path = path;
                this.vertexSides = vertexSides;
                this.rawPath = rawPath;
            }

            /// <summary>
            /// Dereferences the stored pointer, so it only refers to a real post-processor when the
            /// request was built with PathfindingJob.Create&lt;T&gt;.
            /// </summary>
            public unsafe ref TPostProcessor postProcessor => ref *postProcessorPtr;

            public int Length => path.Length;

            public NavMeshLocation this[int index] {
                get => path[index];
                set => path[index] = value;
            }

            /// <summary>
            /// These spans point into the lists' memory and stay valid only until the lists are
            /// resized or cleared.
            /// </summary>
            public unsafe ReadOnlySpan<PolygonId> GetRawPath() {
                return new ReadOnlySpan<PolygonId>( rawPath.GetUnsafeReadOnlyPtr(), rawPath.Length );
            }

            public unsafe ReadOnlySpan<NavMeshLocation> AsSpan() {
                return new ReadOnlySpan<NavMeshLocation>( path.GetUnsafeReadOnlyPtr(), path.Length );
            }

            public unsafe ReadOnlySpan<float> VertexSidesAsSpan() {
                return new ReadOnlySpan<float>( vertexSides.GetUnsafeReadOnlyPtr(), vertexSides.Length );
            }
        }
        
        /// <summary>
        /// Overload for requests without a post-processor; int only fills the type parameter.
        /// </summary>
        public static unsafe void FetchPathData(NavQueryStatus statusID, out PathFetch<int> data) {
            FetchPathData<int>( statusID, out data );
        }

        public static unsafe void FetchPathData<TPostProcessor>( NavQueryStatus statusID, out PathFetch<TPostProcessor> data )
            where TPostProcessor : unmanaged {
            // Reads the slot directly by handle without checking who owns it.
            ref var query = ref Instance.queryPool[( int )statusID];
            data = new PathFetch<TPostProcessor>
                       ((TPostProcessor*)query.postProcessor,
                        query.locations,
                        query.vertexSides,
                        query.rawPath) {
                           frameRequested = query.frame,
                               status     = Instance.pathQueryStatuses[( int )statusID]
                       };
        }

        /// <summary>
        /// Reports only whether a valid navmesh point lies within extents of location.
        /// </summary>
        public static bool MapLocation(Vector3 location,
                                       Vector3 extents,
                                       int agentTypeID,
                                       int areaMask = -1) {
            return Instance.MapLocationImpl( location, extents, agentTypeID,  out _, areaMask );
        }
        
        public static bool MapLocation(Vector3 location,
                                       Vector3 extents,
                                       int agentTypeID,
                                       out Vector3 mappedLocation,
                                       int areaMask = -1) {
            return Instance.MapLocationImpl( location, extents, agentTypeID, out mappedLocation, areaMask );
        }

        public bool MapLocationImpl(Vector3 location,
                                    Vector3 extents,
                                    int agentTypeID,
                                    out Vector3 mappedLocation,
                                    int areaMask = -1) {
            // Uses the main-thread globalQuery, so it never touches the pooled job queries.
            var nML = globalQuery.MapLocation( location, extents, agentTypeID, areaMask );
            mappedLocation = nML.position;
            // mappedLocation is filled even when the mapped point is not valid.
            return globalQuery.IsValid( nML );
        }
        
        /// <summary>
        /// Half-sizes of the search box, taller vertically than horizontally.
        /// </summary>
        public static Vector3 DefaultMapExtents => new Vector3( 0.5f, 1.5f, 0.5f );
    }
}
