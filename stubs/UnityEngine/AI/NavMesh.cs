// Stand-in for UnityEngine.AI.NavMesh and its value types (Unity engine): every point is walkable, so samples
// return the point itself, rays never hit an edge and paths are straight lines.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public enum NavMeshObstacleShape
    {
        Capsule,
        Box
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public struct NavMeshQueryFilter
    {
        public int agentTypeID { get; set; }
        public int areaMask { get; set; }
    }

    public struct NavMeshBuildSettings
    {
        public int agentTypeID { get; set; }
        public int tileSize { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            m_Corners = new[] { from, to };
            m_Status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Agent types by index: 0 is Humanoid (id 0), the rest get ids of their own.
        static readonly List<NavMeshBuildSettings> s_Settings = new List<NavMeshBuildSettings>();

        static void EnsureSettings(int count)
        {
            while (s_Settings.Count < count)
            {
                int i = s_Settings.Count;
                s_Settings.Add(new NavMeshBuildSettings { agentTypeID = i == 0 ? 0 : 1000 + i });
            }
        }

        public static NavMeshBuildSettings GetSettingsByIndex(int index)
        {
            if (index < 0)
                return default;
            EnsureSettings(index + 1);
            return s_Settings[index];
        }

        static NavMeshHit At(Vector3 p)
        {
            return new NavMeshHit { position = p, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
        }

        /// <summary>
        /// maxDistance and areaMask are ignored, so sampling succeeds for every point. Unity
        /// returns false when no NavMesh of a matching area lies within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = At(sourcePosition);
            return true;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, NavMeshQueryFilter filter)
        {
            hit = At(sourcePosition);
            return true;
        }

        // No edges exist: the "closest edge" is the point itself (the 2-argument form is the game's own overload).
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit)
        {
            hit = At(sourcePosition);
            return true;
        }

        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = At(sourcePosition);
            return true;
        }

        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, NavMeshQueryFilter filter)
        {
            hit = At(sourcePosition);
            return true;
        }

        // A ray along the mesh never meets an edge: false, with the hit at the target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = 1, hit = false };
            return false;
        }

        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, NavMeshQueryFilter filter)
        {
            return Raycast(sourcePosition, targetPosition, out hit, filter.areaMask);
        }

        /// <summary>
        /// areaMask and the filter are ignored, and the call always returns true with a complete
        /// two-corner path. Unity returns false and leaves the path invalid when no path exists.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, NavMeshQueryFilter filter, NavMeshPath path)
        {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
    }
}
