/*
 * Plain data for one agent in 2D avoidance: position, current and goal velocity, destination,
 * radius, avoidance time, priority and limits.
 */
using STR;
using UnityEngine;

namespace SysaNex.CoreAI
{
    public struct AgentObstacle 
    {
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 goalVelocity;
        public Vector2 destination;
        
        public float radius;
        public float avoidanceTime;
        public int priority;
        public float fieldOfView;
        public float maxSpeed;
        
        public float timeUntilEndOfPath;
        
        /// <summary>
        /// Treats a roughly zero velocity as standing still.
        /// </summary>
        public bool IsStationary => Compare.RoughlyEquals(velocity.sqrMagnitude, 0);
    }
}
