// Stand-in for UnityEngine.AI.NavMeshAgent (Unity engine): each frame it moves straight toward its destination at
// `speed` (acceleration ignored), stopping within stoppingDistance, and turns toward its heading at angularSpeed.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour, IEngineTicked
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        /// <summary>
        /// radius and height are only stored, and no shown code reads them, so agents here pass
        /// through one another, unlike Unity, whose agents steer to avoid each other.
        /// </summary>
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int agentTypeID { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool isStopped { get; set; }
        /// <summary>
        /// A velocity set here does not move the agent, because EngineTick overwrites it from speed
        /// and destination or sets it to zero. In Unity, setting velocity drives the agent
        /// manually.
        /// </summary>
        public Vector3 velocity { get; set; }

        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] bool m_HasPath;
        [NonSerialized] Vector3 m_Position;
        [NonSerialized] bool m_PositionSet;

        internal override void EngineEnable()
        {
            base.EngineEnable();
            m_Position = transform.position;
            m_PositionSet = true;
            TickedBehaviours.Add(this);
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            TickedBehaviours.Remove(this);
            velocity = Vector3.zero;
        }

        Vector3 SimPosition
        {
            get
            {
                if (updatePosition || !m_PositionSet)
                    return transform.position;
                return m_Position;
            }
        }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : SimPosition; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            // A target that is no point (NaN or infinite) lies on no NavMesh: refused, the path kept, as in Unity.
            if (!float.IsFinite(target.x + target.y + target.z))
                return false;
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (m_HasPath)
                    p.SetStraight(SimPosition, m_Destination);
                return p;
            }
            set { SetPath(value); }
        }

        public bool SetPath(NavMeshPath path)
        {
            if (path == null || path.m_Corners.Length == 0)
            {
                ResetPath();
                return false;
            }
            return SetDestination(path.m_Corners[path.m_Corners.Length - 1]);
        }

        public float remainingDistance
        {
            get { return m_HasPath ? Vector3.Distance(SimPosition, m_Destination) : 0f; }
        }

        public Vector3 nextPosition
        {
            get { return SimPosition; }
            set
            {
                m_Position = value;
                m_PositionSet = true;
                if (updatePosition)
                    transform.position = value;
            }
        }

        public void ResetPath()
        {
            m_HasPath = false;
            velocity = Vector3.zero;
        }

        /// <summary>
        /// Warp always succeeds and returns true. Unity returns false when the new position is not
        /// near the NavMesh.
        /// </summary>
        public bool Warp(Vector3 newPosition)
        {
            m_Position = newPosition;
            m_PositionSet = true;
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void Move(Vector3 offset)
        {
            nextPosition = SimPosition + offset;
        }

        public void Stop() { isStopped = true; }
        public void Resume() { isStopped = false; }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.SetStraight(SimPosition, targetPosition);
            return true;
        }

        public bool FindClosestEdge(out NavMeshHit hit)
        {
            return NavMesh.FindClosestEdge(SimPosition, out hit, areaMask);
        }

        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            return NavMesh.Raycast(SimPosition, targetPosition, out hit, areaMask);
        }

        void IEngineTicked.EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            if (deltaTime <= 0f)
                return;
            Vector3 pos = SimPosition;
            if (!m_HasPath || isStopped)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 toTarget = m_Destination - pos;
            float dist = toTarget.magnitude;
            float stopAt = stoppingDistance;
            if (dist <= stopAt || dist < 1e-5f)
            {
                velocity = Vector3.zero;
                return;
            }
            float step = Mathf.Min(speed * deltaTime, dist - stopAt);
            Vector3 dir = toTarget / dist;
            Vector3 next = pos + dir * step;
            velocity = dir * (step / deltaTime);
            m_Position = next;
            m_PositionSet = true;
            if (updatePosition)
                transform.position = next;
            if (updateRotation)
            {
                Vector3 flat = new Vector3(dir.x, 0f, dir.z);
                if (flat.sqrMagnitude > 1e-8f)
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * deltaTime);
            }
        }
    }

    /// <summary>
    /// Only the settings are stored; neither NavMesh nor NavMeshAgent in these stubs reads an
    /// obstacle. In Unity, obstacles make agents avoid them or carve the NavMesh.
    /// </summary>
    public class NavMeshObstacle : Behaviour
    {
        public float height { get; set; } = 1f;
        public float radius { get; set; } = 0.5f;
        public Vector3 velocity { get; set; }
        public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
}
