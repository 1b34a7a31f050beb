// Stand-in for UnityEngine.Experimental.AI (Unity engine): NavMeshQuery over a world where every point is walkable.
// A mapped point gets a polygon of its own whose id encodes the point (1 cm grid), a path is [start poly, end poly]
// and the portal between them is a wide segment across the straight line, so the funnel gives two corners.
using System;
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine.Experimental.AI
{
    /// <summary>
    /// Path queries finish within one UpdateFindPath call and disregard area masks, costs, search
    /// extents, agent types and node pool sizes, unlike Unity's search over a baked NavMesh;
    /// polygon matrices are identity and every polygon is Ground.
    /// </summary>
    [Flags]
    public enum PathQueryStatus
    {
        Failure = 1 << 31,
        Success = 1 << 30,
        InProgress = 1 << 29,
        StatusDetailMask = 0x0ffffff,
        InvalidParam = 1 << 3,
        OutOfNodes = 1 << 5
    }

    public enum NavMeshPolyTypes
    {
        Ground = 0,
        OffMeshConnection = 1
    }

    public struct PolygonId : IEquatable<PolygonId>
    {
        internal ulong polyRef;

        public bool IsNull() { return polyRef == 0; }
        public static bool operator ==(PolygonId x, PolygonId y) { return x.polyRef == y.polyRef; }
        public static bool operator !=(PolygonId x, PolygonId y) { return x.polyRef != y.polyRef; }
        public override int GetHashCode() { return polyRef.GetHashCode(); }
        public bool Equals(PolygonId rhs) { return rhs == this; }
        public override bool Equals(object obj) { return obj is PolygonId p && p == this; }

        // 21 bits per axis at 1 cm, ±10 km; the top bit keeps every id non-null.
        const float Cell = 0.01f;
        const long Half = 1 << 20;
        const long Mask = (1 << 21) - 1;

        internal static PolygonId FromPoint(Vector3 p)
        {
            ulong Q(float v)
            {
                long q = (long)Math.Round(v / Cell) + Half;
                return (ulong)Math.Clamp(q, 0L, Mask);
            }
            return new PolygonId { polyRef = (1UL << 63) | (Q(p.x) << 42) | (Q(p.y) << 21) | Q(p.z) };
        }

        internal Vector3 Center
        {
            get
            {
                float D(ulong v) { return ((long)(v & (ulong)Mask) - Half) * Cell; }
                return new Vector3(D(polyRef >> 42), D(polyRef >> 21), D(polyRef));
            }
        }
    }

    public struct NavMeshLocation
    {
        public PolygonId polygon { get; }
        public Vector3 position { get; }

        internal NavMeshLocation(Vector3 position, PolygonId polygon)
        {
            this.position = position;
            this.polygon = polygon;
        }
    }

    public struct NavMeshWorld
    {
        internal IntPtr world;

        public bool IsValid() { return world != IntPtr.Zero; }
        public static NavMeshWorld GetDefaultWorld() { return new NavMeshWorld { world = (IntPtr)1 }; }
        /// <summary>
        /// This stub ignores the job, whereas Unity records it so that NavMesh changes wait for it.
        /// </summary>
        public void AddDependency(JobHandle job) { }
    }

    public struct NavMeshQuery : IDisposable
    {
        // The search state lives in unmanaged memory shared by copies, as Unity's handle is (the struct stays
        // unmanaged so that it can sit in native containers). The few bytes are never freed.
        struct State
        {
            internal int disposed;
            internal PathQueryStatus status;
            internal PolygonId start;
            internal PolygonId end;
        }

        unsafe State* m_State;

        public unsafe NavMeshQuery(NavMeshWorld world, Allocator allocator, int pathNodePoolSize = 0)
        {
            m_State = (State*)System.Runtime.InteropServices.NativeMemory.AllocZeroed((nuint)sizeof(State));
            m_State->status = PathQueryStatus.Failure;
        }

        public unsafe void Dispose()
        {
            if (m_State != null)
                m_State->disposed = 1;
        }

        public unsafe PathQueryStatus BeginFindPath(NavMeshLocation start, NavMeshLocation end, int areaMask = -1, NativeArray<float> costs = default)
        {
            if (m_State == null || !IsValid(start) || !IsValid(end))
                return PathQueryStatus.Failure | PathQueryStatus.InvalidParam;
            m_State->start = start.polygon;
            m_State->end = end.polygon;
            m_State->status = PathQueryStatus.InProgress;
            return m_State->status;
        }

        /// <summary>
        /// The iteration budget goes unused and iterationsPerformed is always 1, unlike Unity,
        /// which runs up to that many search steps per call.
        /// </summary>
        public unsafe PathQueryStatus UpdateFindPath(int iterations, out int iterationsPerformed)
        {
            iterationsPerformed = 1;
            if (m_State == null)
                return PathQueryStatus.Failure;
            if (m_State->status == PathQueryStatus.InProgress)
                m_State->status = PathQueryStatus.Success;
            return m_State->status;
        }

        public unsafe PathQueryStatus EndFindPath(out int pathSize)
        {
            pathSize = 0;
            if (m_State == null || (m_State->status & PathQueryStatus.Success) == 0)
                return PathQueryStatus.Failure;
            pathSize = m_State->start == m_State->end ? 1 : 2;
            return PathQueryStatus.Success;
        }

        public unsafe int GetPathResult(NativeSlice<PolygonId> path)
        {
            if (m_State == null || path.Length == 0)
                return 0;
            path[0] = m_State->start;
            if (m_State->start == m_State->end)
                return 1;
            if (path.Length < 2)
                return 1;
            path[1] = m_State->end;
            return 2;
        }

        public int GetPathResult(NativeArray<PolygonId> path)
        {
            return GetPathResult(new NativeSlice<PolygonId>(path));
        }

        public bool IsValid(PolygonId polygon) { return !polygon.IsNull(); }
        public bool IsValid(NavMeshLocation location) { return !location.polygon.IsNull(); }
        public NavMeshPolyTypes GetPolygonType(PolygonId polygon) { return NavMeshPolyTypes.Ground; }

        /// <summary>
        /// Every position maps to a polygon of its own, so this stub never returns an invalid
        /// location; Unity returns one with a null polygon when no NavMesh lies within the extents.
        /// </summary>
        public NavMeshLocation MapLocation(Vector3 position, Vector3 extents, int agentTypeID, int areaMask = -1)
        {
            return new NavMeshLocation(position, PolygonId.FromPoint(position));
        }

        public NavMeshLocation CreateLocation(Vector3 position, PolygonId polygon)
        {
            return new NavMeshLocation(position, polygon);
        }

        public Matrix4x4 PolygonLocalToWorldMatrix(PolygonId polygon) { return Matrix4x4.identity; }
        public Matrix4x4 PolygonWorldToLocalMatrix(PolygonId polygon) { return Matrix4x4.identity; }

        // The portal from one point's polygon to the next: a 2 km segment through the second point, across the line.
        public bool GetPortalPoints(PolygonId polygon, PolygonId neighbourPolygon, out Vector3 left, out Vector3 right)
        {
            left = right = Vector3.zero;
            if (polygon.IsNull() || neighbourPolygon.IsNull())
                return false;
            Vector3 a = polygon.Center, b = neighbourPolygon.Center;
            Vector3 d = new Vector3(b.x - a.x, 0f, b.z - a.z);
            if (d.sqrMagnitude < 1e-10f)
                d = Vector3.forward;
            d.Normalize();
            Vector3 across = new Vector3(-d.z, 0f, d.x) * 1000f;
            left = b + across;
            right = b - across;
            return true;
        }

        // A ray along the mesh never meets an edge.
        public PathQueryStatus Raycast(out UnityEngine.AI.NavMeshHit hit, NavMeshLocation start, Vector3 targetPosition, int areaMask = -1, NativeArray<float> costs = default)
        {
            hit = new UnityEngine.AI.NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(start.position, targetPosition), mask = 1, hit = false };
            return PathQueryStatus.Success;
        }
    }
}
