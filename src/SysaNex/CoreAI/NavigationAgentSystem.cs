/*
 * Each frame this component steers every agent in the shared static list through three passes of
 * Update: path-following velocities are updated and snapshotted, avoidance adjusts velocities,
 * then steering runs. The avoidance pass builds a velocity-obstacle cone for each neighbour
 * expected to collide soon. When the agent's goal point falls inside any cone, it collects the
 * border segments of the cones' union, gathers candidate velocities on them and keeps the
 * best-scoring one as the agent's PerfectVelocity. The file also holds a path request struct,
 * status helpers and a counter token with atomic set and read.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using System;
using STR;
using Line = SysaNex.CoreAI.Line;
using Unity.Mathematics;

namespace SysaNex.CoreAI
{
    public class NavigationAgentSystem : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance; an agent's list index is also its slot in agentObstacles and
        /// sets its debug hue, so the list must not change during Update.
        /// </summary>
        public static List<NavigationAgent> agents = new List<NavigationAgent>();
        /// <summary>
        /// Per-frame snapshot of each agent, indexed like agents, so the list must hold no more
        /// than 2048 entries.
        /// </summary>
        AgentObstacle[] agentObstacles = new AgentObstacle[2048];

        void Update()
        {
            int agentCount = agents.Count;
            float dt = UnityEngine.Time.deltaTime;

            // The snapshot pass finishes for every agent before any avoidance runs, so each agent
            // sees the others' state from this frame, taken after their own
            // UpdatePathfollowingVelocity call.
            for (int i = 0; i < agentCount; i++)
            {
                var agent = agents[i];
                agent.UpdatePathfollowingVelocity(dt);
                ref var obstacle = ref agentObstacles[i];
                obstacle.position = agent.transform.position.XZ();
                agentObstacles[i].radius = agent.avoidanceParameters.radius;
                agentObstacles[i].priority = agent.avoidanceParameters.priority;
                agentObstacles[i].avoidanceTime = agent.avoidanceParameters.predictionTime;
                agentObstacles[i].maxSpeed = agent.Speed;
                agentObstacles[i].velocity = agent.AverageVelocity.XZ();
                agentObstacles[i].goalVelocity = agent.PerfectVelocity.XZ();
                agentObstacles[i].fieldOfView = agent.avoidanceParameters.fieldOfView;
                agentObstacles[i].timeUntilEndOfPath = agent.TimeUntilEndOfPathEstimate;
            }

            for (int i = 0; i < agentCount; i++)
            {
                // Agents with avoidance disabled are skipped here but were still snapshotted, so
                // others still avoid them.
                if (agents[i].m_DisableObstacleAvoidance)
                    continue;

                bool showDebug = agents[i] == NavigationAgent.DebugAvoidanceTarget;
                var agent = agents[i];
                // Hue spreads agents over the colour wheel; agent 2 of 8 gets hue 0.25.
                Color agentColor = Color.HSVToRGB((float)i / agentCount, 0.5f, 0.5f).WithAlpha(0.5f);
                Color agentColorHighlight = Color.HSVToRGB((float)i / agentCount, 1f, 1f).WithAlpha(0.1f);

                // Temp allocation sized to at most 128, rebuilt for each agent and disposed at the
                // end of its iteration on both branches.
                NativeList<RVOCone> obstacles = new NativeList<RVOCone>(Mathf.Min(128, agentCount), Allocator.Temp);
                ref var requestingAgent = ref agentObstacles[i];
                for (int j = 0; j < agentCount; j++)
                {
                    if (i == j)
                        continue;

                    ref var obstacle = ref agentObstacles[j];
                    float timeToCollision = RVO.ComputeConservativeTimeToCollision(in requestingAgent, requestingAgent.radius, in obstacle, obstacle.radius);
                    
                    // Neighbours are ignored when a collision cannot happen or comes too late:
                    // with avoidanceTime 2 and timeUntilEndOfPath 5, a time to collision of 3 is
                    // skipped.
                    if (float.IsInfinity(timeToCollision) || float.IsNaN(timeToCollision) || timeToCollision > requestingAgent.avoidanceTime || timeToCollision > requestingAgent.timeUntilEndOfPath)
                        continue;

                    // A null result means no cone could be built for this pair, so that neighbour
                    // adds nothing.
                    var coneNullable = RVO.CreateRVO(in requestingAgent, in obstacle);
                    if (coneNullable == null)
                        continue;

                    if (showDebug && agent.m_ShowObstacles)
                    {
                        // Draws an eight-ray star around the neighbour, lifted to this agent's
                        // height; the diagonal rays are longer than the radius.
                        Vector3 position = obstacle.position.X0Z().WithY(agent.transform.position.y);
                        Debug.DrawRay(position, Vector3.forward * obstacle.radius);
                        Debug.DrawRay(position, Vector3.right * obstacle.radius);
                        Debug.DrawRay(position, Vector3.left * obstacle.radius);
                        Debug.DrawRay(position, Vector3.back * obstacle.radius);
                        Debug.DrawRay(position, (Vector3.forward + Vector3.right) * obstacle.radius);
                        Debug.DrawRay(position, (Vector3.forward + Vector3.left) * obstacle.radius);
                        Debug.DrawRay(position, (Vector3.back + Vector3.right) * obstacle.radius);
                        Debug.DrawRay(position, (Vector3.back + Vector3.left) * obstacle.radius);
                    }

                    RVOCone cone = coneNullable.Value;
                    obstacles.Add(ref cone);
                }

                // Cones live in position-plus-velocity space, so position (1,1) with goal velocity
                // (2,0) is tested as the point (3,1).
                Vector2 goalBiasPoint = requestingAgent.position + requestingAgent.goalVelocity;
                // The flag starts true and is ANDed with "not contained", so it ends true only
                // when no cone holds the goal point; with no cones it stays true and the avoidance
                // block below is skipped.
                bool isInAnyConeGoal = true;
                for (int j = 0; j < obstacles.Length; j++)
                {
                    var checkCone = obstacles[j];
                    isInAnyConeGoal &= !RVO.ConeContains(in checkCone, in goalBiasPoint);
                }

                // Same test for the current velocity; its result decides whether that velocity
                // joins the candidates later.
                Vector2 forwardBiasPoint = requestingAgent.position + requestingAgent.velocity;
                bool isInAnyConeForward = true;
                for (int j = 0; j < obstacles.Length; j++)
                {
                    var checkCone = obstacles[j];
                    isInAnyConeForward &= !RVO.ConeContains(in checkCone, in forwardBiasPoint);
                }

                if (showDebug && agent.m_ShowAllVelocityObstacles)
                {
                    for (int j = 0; j < obstacles.Length; j++)
                    {
                        var cone = obstacles[j];
                        var start = cone.apex.X0Z().WithY(agent.transform.position.y + 0.2f);
                        UnityEngine.Debug.DrawRay(start, cone.left.X0Z() * 20, ColorUtils.FromHEX(0xffa500).WithAlpha(0.4f));
                        UnityEngine.Debug.DrawRay(start, cone.right.X0Z() * 20, ColorUtils.FromHEX(0xffa500).WithAlpha(0.4f));
                    }
                }

                // Avoidance runs only when the goal point lies inside at least one cone; otherwise
                // PerfectVelocity is left as it was.
                if (!isInAnyConeGoal)
                {
                    NativeList<Line> lines = new NativeList<Line>(64, Allocator.Temp);
                    NativeList<float> intersections = new NativeList<float>(64, Allocator.Temp);

                    // Counts midpoints across both edges of every cone, so m_DebugPoint picks the
                    // Nth sampled midpoint overall; index 0 is never drawn because of the
                    // greater-than-zero check.
                    int debugCount = 0;
                    for (int j = 0; j < obstacles.Length; j++)
                    {
                        var cone = obstacles[j];
                        intersections.Clear();
                        // Consecutive entries bound intervals along the left edge; the midpoint of
                        // each is tested, e.g. entries 2 and 5 test the point 3.5 along cone.left.
                        RVO.FindAllIntersections(cone.LeftRay, 20, obstacles.AsSpan(), j, ref intersections);

                        // This very unoptimized but this shows how to find the black segments of the border for the avoidance velocity sampling space
                        for (int k = 0; k < intersections.Length - 1; k++)
                        {
                            var candidate = (cone.apex + cone.left * ((intersections[k] + intersections[k + 1]) * 0.5f));
                            int isInAnyCone = RVO.IsInAnyCone(candidate, obstacles.AsSpan(), j);

                            // A result of -1 means the midpoint lies in no other cone, so the
                            // whole interval is kept as a border segment; with fewer than two
                            // entries this edge yields none.
                            if (isInAnyCone == -1)
                            {
                                var start = cone.apex + cone.left * intersections[k];
                                var end = cone.apex + cone.left * intersections[k + 1];
                                var l = new Line(start, end);
                                lines.Add(ref l);
                            }

                            if (showDebug && agent.m_DebugPoint > 0)
                            {
                                if (debugCount == agent.m_DebugPoint)
                                {
                                    UnityEngine.Debug.DrawRay(candidate.X0Z().WithY(agent.transform.position.y), Vector3.up, isInAnyCone >= 0 ? Color.red : Color.green);
                                    if (isInAnyCone >= 0)
                                    {
                                        var t = obstacles[isInAnyCone];
                                        var conestart = t.apex.X0Z().WithY(agent.transform.position.y + 0.1f);
                                        UnityEngine.Debug.DrawRay(conestart, obstacles[isInAnyCone].left.X0Z() * 20, Color.red.WithAlpha(0.4f));
                                        UnityEngine.Debug.DrawRay(conestart, obstacles[isInAnyCone].right.X0Z() * 20, Color.red.WithAlpha(0.4f));
                                    }
                                }
                                debugCount++;
                            }
                        }

                        // Cleared again so right-edge results do not mix with the left-edge ones.
                        intersections.Clear();
                        RVO.FindAllIntersections(cone.RightRay, 20, obstacles.AsSpan(), j, ref intersections);
                        
                        // This very unoptimized but this shows how to find the black segments of the border for the avoidance velocity sampling space
                        for (int k = 0; k < intersections.Length - 1; k++)
                        {
                            var candidate = (cone.apex + cone.right * ((intersections[k] + intersections[k + 1]) * 0.5f));
                            int isInAnyCone = RVO.IsInAnyCone(candidate, obstacles.AsSpan(), j);

                            if (isInAnyCone == -1)
                            {
                                var start = cone.apex + cone.right * intersections[k];
                                var end = cone.apex + cone.right * intersections[k + 1];
                                var l = new Line(start, end);
                                lines.Add(ref l);
                            }

                            if (showDebug && agent.m_DebugPoint > 0)
                            {
                                if (debugCount == agent.m_DebugPoint)
                                {
                                    UnityEngine.Debug.DrawRay(candidate.X0Z().WithY(agent.transform.position.y), Vector3.up, isInAnyCone >= 0 ? Color.red : Color.green);
                                    if (isInAnyCone >= 0)
                                    {
                                        var t = obstacles[isInAnyCone];
                                        var conestart = t.apex.X0Z().WithY(agent.transform.position.y + 0.1f);
                                        UnityEngine.Debug.DrawRay(conestart, obstacles[isInAnyCone].left.X0Z() * 20, Color.red.WithAlpha(0.4f));
                                        UnityEngine.Debug.DrawRay(conestart, obstacles[isInAnyCone].right.X0Z() * 20, Color.red.WithAlpha(0.4f));
                                    }
                                }
                                debugCount++;
                            }
                        }
                    }

                    // Candidates are relative velocities: every point is taken relative to the
                    // agent's position before it is added.
                    NativeList<Vector2> candidates = new NativeList<Vector2>(64, Allocator.Temp);
                    for (int j = 0; j < lines.Length; j++)
                    {
                        var line = lines[j];
                        candidates.Add(line.p0 - requestingAgent.position);
                        candidates.Add(line.p1 - requestingAgent.position);

                        // Adds where the goal direction ray meets this segment.
                        if (RVO.IntersectRayLine(new Ray2D(requestingAgent.position, requestingAgent.goalVelocity), line, out float t0))
                        {
                            // t0 is a distance along the ray, whose direction is normalized, so
                            // direction·t0 is a relative velocity.
                            Vector2 candidate = requestingAgent.goalVelocity.normalized * t0;
                            candidates.Add(candidate);
                        }

                        if (RVO.IntersectRayLine(new Ray2D(requestingAgent.position, requestingAgent.velocity), line, out t0))
                        {
                            Vector2 candidate = requestingAgent.velocity.normalized * t0;
                            candidates.Add(candidate);
                        }

                        // Closest points on the segment to the current and goal velocity tips,
                        // added at the end of this iteration.
                        Vector2 candidate2 = RVO.FindClosestPointOnLine(line, requestingAgent.position + requestingAgent.velocity);
                        Vector2 candidate3 = RVO.FindClosestPointOnLine(line, requestingAgent.position + requestingAgent.goalVelocity);

                        // tt0 and tt1 are parameters along p0 to p1 where the segment meets the
                        // max-speed circle; NaN means no such point, and on segment (0,0)-(4,0) a
                        // tt0 of 0.25 gives (1,0).
                        RVO.IntersectLineCircle(in line, requestingAgent.position, requestingAgent.maxSpeed, out float tt0, out float tt1);

                        if (!float.IsNaN(tt0))
                        {
                            var candidate = line.p0 + (line.p1 - line.p0) * tt0;
                            candidates.Add(candidate - requestingAgent.position);
                        }

                        if (!float.IsNaN(tt1))
                        {
                            var candidate = line.p0 + (line.p1 - line.p0) * tt1;
                            candidates.Add(candidate - requestingAgent.position);
                        }

                        candidates.Add(candidate2 - requestingAgent.position);
                        candidates.Add(candidate3 - requestingAgent.position);
                    }

                    // The current velocity is offered only when it lies in no cone.
                    if (isInAnyConeForward)
                        candidates.Add(requestingAgent.velocity);

                    // If no candidate passes the filters, bestSample stays zero and the agent is
                    // given a zero PerfectVelocity.
                    float score = -1000;
                    Vector2 bestSample = Vector2.zero;
                    // The two vectors are the matrix columns, so multiplying a row vector by it
                    // gives its dot products with the perpendicular and with the goal velocity.
                    float2x2 prefmat = new float2x2(Vector2.Perpendicular(requestingAgent.goalVelocity), requestingAgent.goalVelocity);

                    for (int j = 0; j < candidates.Length; j++)
                    {
                        var candidate = candidates[j];

                        // Allows 5% over max speed: with maxSpeed 4 the limit is 4.2.
                        if (candidate.magnitude > requestingAgent.maxSpeed + requestingAgent.maxSpeed * 0.05f)
                            continue;

                        // Very slow candidates are dropped outright.
                        if (candidate.magnitude < 0.5f)
                            continue;

                        // Only the y component, the dot product with the goal velocity, is used
                        // below.
                        Vector2 sampleVelocityTransposed = math.mul(candidate, prefmat);
                        float squashiness = candidate.magnitude / requestingAgent.goalVelocity.magnitude;

                        // All constant factors omitted, here.
                        float linearTerm = 0;
                        {
                            float huh = 2 * requestingAgent.goalVelocity.magnitude;
                            float streamlines = math.dot(sampleVelocityTransposed, new float2(0, 1));
                            float squashinessInv = -(squashiness * squashiness);
                            // Rewards speed along the goal direction and penalises size relative
                            // to the goal: with goal (2,0), candidate (2,0) scores 4·4−1=15 while
                            // (0,2) scores −1.
                            linearTerm = huh * streamlines + squashinessInv;
                        }

                        if (linearTerm > score)
                        {
                            bestSample = candidate;
                            score = linearTerm;
                        }

                        if (showDebug && agent.m_ShowBestVelocities)
                        {
                            var position = agents[i].transform.position;
                            var candidateXZ = candidates[j];
                            Debug.DrawRay(position + candidateXZ.X0Z(), Vector3.up * linearTerm, agentColor);
                        }
                    }

                    if (showDebug && agent.m_ShowBestVelocities)
                    {
                        var position = (agents[i].transform.position + bestSample.X0Z());
                        Debug.DrawRay(position, Vector3.up * 0.5f, agentColorHighlight.WithAlpha(1f));
                    }

                    if (showDebug)
                    {
                        Debug.DrawRay(((Component)agents[i]).transform.position + Vector3.up * 0.1f, requestingAgent.velocity.X0Z(), agentColorHighlight.WithAlpha(1f));
                        Debug.DrawRay(((Component)agents[i]).transform.position + Vector3.up * 0.5f, requestingAgent.goalVelocity.X0Z(), agentColorHighlight.WithAlpha(0.5f));
                    }

                    if (showDebug && agent.m_ShowCombinedVO)
                    {
                        for (int k = 0; k < lines.Length; k++)
                        {
                            var t = lines[k];
                            var start = ((Vector2)t.p0).X0Z().WithY(agents[i].transform.position.y);
                            t = lines[k];
                            var end = ((Vector2)t.p1).X0Z().WithY(agents[i].transform.position.y);
                            Debug.DrawLine(start, end, Color.grey);
                        }
                    }

                    // Written after every snapshot was taken, so other agents' avoidance this
                    // frame does not see it.
                    agent.PerfectVelocity = bestSample.X0Z();

                    candidates.Dispose();
                    lines.Dispose();
                    intersections.Dispose();
                }

                obstacles.Dispose();
            }

            // Steering runs only after every agent's avoidance result is written.
            for (int i = 0; i < agentCount; i++)
            {
                var debugAgents = agents[i];

                agents[i].UpdateSteeringVelocity(dt);

                if (debugAgents.m_ShowVelocities)
                {
                    Debug.DrawRay(debugAgents.transform.position, debugAgents.PerfectVelocity, Color.magenta);
                    Debug.DrawRay(debugAgents.transform.position, debugAgents.SteeringVelocity, Color.red);
                }
            }
        }
    }

    public struct PathRequest
    {
        public int clientID;
        public int agentTypeID;
        public int areasMask;
        public Vector3 startingPosition;
        public Vector3 endingPosition;
        public Vector3 mappingExtents;

        /// <summary>
        /// areasMask −1 sets every bit; agent type and extents get fixed defaults.
        /// </summary>
        public PathRequest(int clientID, Vector3 start, Vector3 end)
        {
            this.clientID = clientID;
            startingPosition = start;
            endingPosition = end;
            areasMask = -1;
            agentTypeID = 0;
            mappingExtents = new Vector3(0.5f, 1.5f, 0.5f);
        }
    }

    // From https://github.com/Unity-Technologies/NavMeshComponents/blob/master/Runtime/NavMeshQuery.cs.
    public static class NavQueryStatusExt
    {
        public static bool IsValid(this NavQueryStatus status)
        {
            // Zero and positive statuses count as valid.
            return (int)status >= 0;
        }

        public static bool IsError(this NavQueryStatus status)
        {
            // Only values below −1 are errors, so −1 is neither valid nor an error: 0 is valid, −1
            // neither, −2 an error.
            return (int)status < -1;
        }
    }

    // Simple helper. This is used when a navigation result is requested but not immediately available.
    // Since navigation is ultimately done on a separate thread, this is the thing the main thread can
    // communicate a request through.
    //
    // Perhaps it could be described as a primitive, stripped down, one-shot channel :)
    internal struct AtomicNavigationToken
    {
        /// <summary>
        /// Held as long so the Interlocked calls can use it; int arguments are widened.
        /// </summary>
        long status;

        // Set status atomically for communicating over different threads. An atomic exchange is used
        // instead of a plain write because on ARM64 stores may be reordered.
        public void SetAtomic(int status)
        {
            System.Threading.Interlocked.Exchange(ref this.status, status);
        }

        // Decrements the status. Returns true if the navigation token has been fully consumed.
        public bool Decrement()
        {
            // Pre-decrements before comparing: from 2 the first call gives 1 and false, the second
            // gives 0 and true.
            return --status <= 0;
        }

        public void Reset()
        {
            this.status = 0;
        }

        /// <summary>
        /// Both readers report true for any non-zero value; this one goes through Interlocked.Read,
        /// Read below is a plain field read.
        /// </summary>
        public bool ReadAtomic() => System.Threading.Interlocked.Read(ref status) != 0;
        public bool Read() => status != 0;
    }
}
