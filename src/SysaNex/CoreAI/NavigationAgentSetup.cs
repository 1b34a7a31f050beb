/*
 * Holds shared, asset-based tuning for navigation agents and a pair of speeds. NavAgentSpeed
 * converts from a FloatRange, taking Min as the cornering speed and Max as the move speed, or from
 * one float used for both, and back to a float holding only the move speed. NavigationAgentSetup
 * is a ScriptableObject whose values NavigationAgent reads for the agent type, repath thresholds,
 * path smoothing, default avoidance, course correction and air movement.
 */
using UnityEngine;

namespace SysaNex.CoreAI
{
    [System.Serializable]
    public struct NavAgentSpeed
    {
        public float   CorneringSpeed;
        public float   MoveSpeed;

        public NavAgentSpeed(float corneringSpeed, float moveSpeed)
        {
            CorneringSpeed = corneringSpeed;
            MoveSpeed = moveSpeed;
        }

        public static implicit operator NavAgentSpeed(STR.FloatRange s)
        {
            return new NavAgentSpeed { CorneringSpeed = s.Min, MoveSpeed = s.Max };
        }
        
        public static implicit operator NavAgentSpeed(float s)
        {
            return new NavAgentSpeed { CorneringSpeed = s, MoveSpeed = s };
        }

        /// <summary>
        /// Converting back drops CorneringSpeed, so a round trip from a range of 1 to 3 yields 3
        /// for both speeds.
        /// </summary>
        public static implicit operator float(NavAgentSpeed s)
        {
            return s.MoveSpeed;
        }
    }

    [CreateAssetMenu(menuName = "HG/AI/Navigation Agent Setup")]
    public class NavigationAgentSetup : ScriptableObject
    {
        [Header("Pathfinding"), AgentTypeID]
        public int      m_AgentTypeID;
        
        /// <summary>
        /// Compared with the horizontal distance to the closest spline point; beyond it, the agent
        /// requests a new path.
        /// </summary>
        public float    m_MaxPathDeviationDistance  = 0.1f;
        /// <summary>
        /// Compared as squared distance and ignored while the last query failed, so a retry is
        /// never refused.
        /// </summary>
        [Tooltip("When agent is requested new destination, it has to differ at least by this amount for agent to repath")]
        public float    m_MinDestinationDifference  = 0.02f;
        
        [Min(0)] public float    m_MaxPathSmoothing          = 10f;
        public                 float    m_TurnRadius                = 1f;
        public                 float    m_PathIntertia              = 0.6f;
        
        
        [Header("Avoidance")]
        public NavigationAgentAvoidanceParameters      m_DefaultAvoidanceParameters = new NavigationAgentAvoidanceParameters
        { predictionTime = 3, priority = 0, radius = 0.5f, fieldOfView = 1 };
        
        
        [Header("Path following")]
        public float   m_RotationSpeed   = 7220f;
        
        /// <summary>
        /// Sampled with the horizontal distance to the path; the default rises linearly from 0 at 0
        /// m to 15 at 5 m, so 1 m off gives 3.
        /// </summary>
        [Tooltip("Strength of the force applied to agent if it is further than FollowSplineRadius from spline. Force is directed at the closest point on spline")]
        public AnimationCurve                   m_CourseCorrectionStrength = AnimationCurve.Linear(0f, 0f, 5f, 15f);
        
        /// <summary>
        /// m_LostSpeedOnUngrounded is the fraction of horizontal velocity removed on the frame the
        /// agent leaves stable ground; m_GravityMultiplier scales gravity while airborne.
        /// </summary>
        [Header("Movement")]
        
        [Space, Range(0, 1)]
        public float              m_LostSpeedOnUngrounded = 1;
        [Min(0)]
        public float              m_GravityMultiplier   = 1;
    }
}
