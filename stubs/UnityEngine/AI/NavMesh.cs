// Stand-in for UnityEngine.AI.NavMesh and its value types (Unity engine): every point is walkable, so samples
// return the point itself, rays never hit an edge and paths are straight lines.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance,
        LowQualityObstacleAvoidance,
        MedQualityObstacleAvoidance,
        GoodQualityObstacleAvoidance,
        HighQualityObstacleAvoidance
    }

    public enum NavMeshObstacleShape
    {
        Capsule,
        Box
    }

    public enum OffMeshLinkType
    {
        LinkTypeManual,
        LinkTypeDropDown,
        LinkTypeJumpAcross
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
        float[] m_AreaCost;

        public int agentTypeID { get; set; }
        public int areaMask { get; set; }

        public float GetAreaCost(int areaIndex)
        {
            return m_AreaCost != null ? m_AreaCost[areaIndex] : 1f;
        }

        public void SetAreaCost(int areaIndex, float cost)
        {
            if (m_AreaCost == null)
            {
                m_AreaCost = new float[32];
                for (int i = 0; i < 32; i++)
                    m_AreaCost[i] = 1f;
            }
            m_AreaCost[areaIndex] = cost;
        }
    }

    public struct NavMeshBuildSettings
    {
        public int agentTypeID { get; set; }
        public float agentRadius { get; set; }
        public float agentHeight { get; set; }
        public float agentSlope { get; set; }
        public float agentClimb { get; set; }
        public float minRegionArea { get; set; }
        public bool overrideVoxelSize { get; set; }
        public float voxelSize { get; set; }
        public bool overrideTileSize { get; set; }
        public int tileSize { get; set; }
        public int maxJobWorkers { get; set; }
        public bool preserveTilesOutsideBounds { get; set; }
    }

    public struct OffMeshLinkData
    {
        public bool valid { get; set; }
        public bool activated { get; set; }
        public OffMeshLinkType linkType { get; set; }
        public Vector3 startPos { get; set; }
        public Vector3 endPos { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }

        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Math.Min(results.Length, m_Corners.Length);
            Array.Copy(m_Corners, results, n);
            return n;
        }

        public void ClearCorners()
        {
            m_Corners = new Vector3[0];
            m_Status = NavMeshPathStatus.PathInvalid;
        }

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            m_Corners = new[] { from, to };
            m_Status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static float avoidancePredictionTime { get; set; } = 2f;
        public static int pathfindingIterationsPerFrame { get; set; } = 100;

        // Agent types by index: 0 is Humanoid (id 0), the rest get ids of their own.
        static readonly List<NavMeshBuildSettings> s_Settings = new List<NavMeshBuildSettings>();
        static readonly string[] s_AreaNames = { "Walkable", "Not Walkable", "Jump" };

        static void EnsureSettings(int count)
        {
            while (s_Settings.Count < count)
            {
                int i = s_Settings.Count;
                s_Settings.Add(new NavMeshBuildSettings { agentTypeID = i == 0 ? 0 : 1000 + i, agentRadius = 0.5f, agentHeight = 2f, agentSlope = 45f, agentClimb = 0.75f });
            }
        }

        public static int GetSettingsCount()
        {
            EnsureSettings(4);
            return s_Settings.Count;
        }

        public static NavMeshBuildSettings GetSettingsByIndex(int index)
        {
            if (index < 0)
                return default;
            EnsureSettings(index + 1);
            return s_Settings[index];
        }

        public static NavMeshBuildSettings GetSettingsByID(int agentTypeID)
        {
            EnsureSettings(4);
            foreach (NavMeshBuildSettings s in s_Settings)
            {
                if (s.agentTypeID == agentTypeID)
                    return s;
            }
            return new NavMeshBuildSettings { agentTypeID = -1 };
        }

        public static string GetSettingsNameFromID(int agentTypeID) { return agentTypeID == 0 ? "Humanoid" : "Agent " + agentTypeID; }

        public static int GetAreaFromName(string areaName) { return Array.IndexOf(s_AreaNames, areaName); }
        public static float GetAreaCost(int areaIndex) { return 1f; }
        public static void SetAreaCost(int areaIndex, float cost) { }

        static NavMeshHit At(Vector3 p)
        {
            return new NavMeshHit { position = p, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
        }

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
