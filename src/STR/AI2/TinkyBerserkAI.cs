/*
 * Drives a boss enemy that runs scheduled actions on a NavMesh agent. Each frame Update may pick a
 * schedule from the tag bits, then starts or ticks the current action through StartAction and
 * UpdateAction, which call CompleteAction to advance. Damage raises tags that move SelectSchedule
 * from evading to a teleport transition and then to hiding, and later to death. Both teleports run
 * from a screen effect's fade-out event, and the handler is subscribed only when the trigger
 * distance is reached.
 */
using System.Collections.Generic;
using STR.Sessions;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Animations.Rigging;

namespace STR.AI2
{
    /// <summary>
    /// Also takes hits through IDamageable; Start keeps a single static Instance.
    /// </summary>
    [DisallowMultipleComponent]
    public class TinkyBerserkAI : CoreAI, IDamageable
    {
        [Header("Movement")]
        public float                    m_TurnSpeed = 8f;
        public float                    m_AngularSpeed = 420f;
        public float                    m_Acceleration = 10f;
        
        [Space(10)]
        public float                    m_MaxDistanceFromPlayer = 8f;
        /// <summary>
        /// Used by EvadePlayer and by MoveToPoint, which heads for the one furthest from the
        /// player.
        /// </summary>
        public List<Transform>          m_Checkpoints           = new();
        
        [Header("Attack")]
        public float                    m_AttackAngularSpeed = 600f;
        public float                    m_AttackAcceleration = 13f;
        
        [Space(10)]
        public float                    m_AttackDistance = 3f;
        public float                    m_AttackStopDistance = 0.5f;
        /// <summary>
        /// Seconds at the start of DoAttack during which the agent aims at a predicted player
        /// position; afterwards it targets its own position.
        /// </summary>
        public float                    m_AttackBoostDuration = 0.5f;
        
        [Space(10)]
        public float                    m_StallDuration = 1f;
        
        [Header("Hiding")]
        public List<CoverPoint>         m_CoverPoints = new();
        
        /// <summary>
        /// FindValidCoverPoint accepts only covers whose distance from the player lies strictly
        /// between these two values.
        /// </summary>
        public float                    m_MinCoverDistance = 8f;
        public float                    m_MaxCoverDistance = 12f;
        /// <summary>
        /// Seconds the renderer must stay unseen before MoveToHidingSpot completes; any visible
        /// frame restarts the count.
        /// </summary>
        public float                    m_OutOfViewDuration = 0.4f;
        /// <summary>
        /// Cosine limits for the WaitOnPoint corner switch; 0.5 is 60 degrees.
        /// </summary>
        public float                    m_ChangeCornerThreshold = 0.5f;
        public float                    m_ChangeCornerDifference = 0.2f;
        
        [Header("Phases")]
        public int                      m_HitsForTransition = 3;
        public int                      m_HitsForDeath = 2;
        /// <summary>
        /// Distance to the player at which Teleport fires.
        /// </summary>
        public float                    m_TeleportDistance = 2f;
        public float                    m_DatamoshDuration = 1f;
        
        [Header("Transition")]
        public Transform                m_PlayerPhase2TeleportPoint;
        public Transform                m_TinkyPhase2TeleportPoint;
        public Transform                m_EndingTeleportPoint;
        
        [Header("Animations")]
        public string                   m_SpeedAnimatorParameter = "Speed";
        public string                   m_BerserkAttackStateName = "Berserk_ATTACK";
        public string                   m_DeathAnimationStateName = "TINKY_KNOCKED";
        
        public static TinkyBerserkAI    Instance;

        private                         AnimatorStateInfo currentAnimatorState;
        private                         float currentAttackDistance;
        /// <summary>
        /// Counts down from m_AttackBoostDuration during DoAttack.
        /// </summary>
        private                         float currentAttackBoost;
        private                         string attackStateName;
        /// <summary>
        /// Smoothed rig weight carried between frames.
        /// </summary>
        private                         float currentWeight;
        /// <summary>
        /// Set to 0 until Teleport succeeds and 1 afterwards; SelectSchedule and Damage branch on
        /// it.
        /// </summary>
        private                         int currentPhase;
        /// <summary>
        /// Target checkpoint for evading and MoveToPoint; currentCover is the target for hiding and
        /// waiting.
        /// </summary>
        private                         Transform currentPoint;
        private                         CoverPoint currentCover;
        
        private                         float datamoshTimer;
        private                         float stallTimer;
        private                         float outOfViewTimer;
        
        private                         int speedAnimatorHash;
        
        // References
        private                         Rig            _rig;
        private                         NavMeshAgent   _agent;
        private                         Animator       _animator;
        private                         RendererVisibility _visibility;
        
        // Hits
        private                         int currentHits;
        /// <summary>
        /// Hit count saved when DoAttack starts; AttackWindow ends early once currentHits differs
        /// from it.
        /// </summary>
        private                         int oldHits;
        
        // Schedules
        private static ScheduleDescription SecondPhaseTransitionSchedule = new ScheduleDescription("Transition To Phase 2",
            new []
            {
                AIAction.MoveToPoint,
                AIAction.Teleport
            }, AITags.None, AITags.None);
        
        /// <summary>
        /// Any set tag interrupts this schedule, so InitiateTeleport from Damage takes over at the
        /// next interruptible frame.
        /// </summary>
        private static ScheduleDescription EvadePlayerSchedule = new ScheduleDescription("Evade",
            new[]
            {
	            AIAction.EvadePlayer,
                AIAction.DoAttack,
                AIAction.AttackWindow,
                AIAction.MoveToPoint
            }, AITags.None, AITags.Everything);
        
        /// <summary>
        /// Adopting it clears every tag, and only Die can interrupt it.
        /// </summary>
        private static ScheduleDescription HideSchedule = new ScheduleDescription("Hide",
            new[]
            {
                AIAction.MoveToHidingSpot,
                AIAction.WaitOnPoint,
                AIAction.DoAttack,
                AIAction.AttackWindow
            }, AITags.Everything, AITags.Die);

        /// <summary>
        /// Has a single action and no interruption sources.
        /// </summary>
        private static ScheduleDescription DeathSchedule = new ScheduleDescription("Death",
            new[]
            {
                AIAction.Death
            }, AITags.None, AITags.None);

        /// <summary>
        /// Caches components from this object and its children, and hashes the speed parameter once
        /// so Update sets it without string lookups.
        /// </summary>
        private void Start()
        {
	        if (Instance != null && Instance != this)
		        Destroy(this);
	        else
		        Instance = this;

	        _rig           = GetComponentInChildren<Rig>();
	        _agent         = GetComponent<NavMeshAgent>();
	        _animator      = GetComponentInChildren<Animator>();
	        _visibility    = GetComponentInChildren<RendererVisibility>();
	        speedAnimatorHash = Animator.StringToHash(m_SpeedAnimatorParameter);

	        // Lets the first Update select a schedule, since none is running yet.
	        isActionInterruptible = true;
        }

        private void Update()
        {
	        // A schedule is reconsidered only while the action allows it, and only when none is
	        // running or a current tag is one of the schedule's interruption sources.
	        if (isActionInterruptible
	            && (ScheduleDescriptionExt.IsActuallyNull(currentSchedule)
	            || ScheduleDescriptionExt.Contains(currentSchedule.InterruptionsSources, aiTags)))
	        {
		        ScheduleDescription newSchedule = SelectSchedule();
		        
		        // Reselecting the running schedule keeps its progress. Only a different one
		        // restarts at action 0 and strips its TagsToClear bits from aiTags.
		        if (newSchedule != currentSchedule)
		        {
			        currentSchedule = newSchedule;
			        shouldStartAction = true;
			        actionIndex = 0;
			        
			        ScheduleDescriptionExt.Remove(ref aiTags, currentSchedule.TagsToClear);
		        }
	        }

	        // CompleteAction sets isActionInterruptible before it nulls the schedule, and
	        // SelectSchedule never returns null. So the block above has always refilled the
	        // schedule before this index is read.
	        var action = currentSchedule.ActionList[actionIndex];

	        // An action gets StartAction on its first frame and UpdateAction on later ones, never
	        // both in one frame.
	        if (shouldStartAction)
	        {
		        StartAction(action);
		        shouldStartAction = false;
	        }
	        else
		        UpdateAction(action);

	        // Positive when the player is ahead of the facing direction.
	        var dot = Vector3.Dot((Player.Instance.transform.position - transform.position).normalized, transform.forward);
	        
	        // The rig aims fully while the player is in front and not at all behind; a lerp rate
	        // of 5 eases it by about 8% per frame at 60 fps.
	        var weight = dot < 0f ? 0 : 1;
	        currentWeight = Mathf.Lerp(currentWeight, weight, 5f * Time.deltaTime);
	        
	        _rig.weight = currentWeight;
	        _animator.SetFloat(speedAnimatorHash, _agent.velocity.magnitude);
        }

        /// <summary>
        /// The teleport tag outranks Die, and otherwise the phase picks the default schedule.
        /// </summary>
        private ScheduleDescription SelectSchedule()
        {
	        if (ScheduleDescriptionExt.Contains(aiTags, AITags.InitiateTeleport))
		        return SecondPhaseTransitionSchedule;
	        if (ScheduleDescriptionExt.Contains(aiTags, AITags.Die))
		        return DeathSchedule;
	        return currentPhase == 0 ? EvadePlayerSchedule : HideSchedule;
        }

        /// <summary>
        /// Sets agent speed, turning and stopping for the action, with speeds taken from the
        /// session's current speed set, and decides whether the action may be interrupted.
        /// </summary>
        protected override void StartAction(AIAction action)
        {
	        switch (action)
	        {
		        case AIAction.ChasePlayer:
			        _agent.speed            = GameSession.Instance.GetCurrentSpeed().RunSpeed;
			        _agent.angularSpeed     = m_AngularSpeed;
			        _agent.acceleration     = m_Acceleration;
					
			        isActionInterruptible   = true;
			        break;
		        case AIAction.EvadePlayer:
			        _agent.speed = GameSession.Instance.GetCurrentSpeed().WalkSpeed;
			        _agent.angularSpeed = m_AngularSpeed;
			        _agent.acceleration = m_Acceleration;
			        _agent.stoppingDistance = 0.01f;
			        
			        isActionInterruptible = true;
			        break;
		        case AIAction.MoveToPoint:
			        _agent.speed        = GameSession.Instance.GetCurrentSpeed().RunSpeed;
			        _agent.angularSpeed = m_AngularSpeed;
			        _agent.acceleration = m_Acceleration;
			        _agent.stoppingDistance = 0.01f;
			        
			        isActionInterruptible = true;

			        // Leaves currentPoint at the checkpoint furthest from the player.
			        FindFurthestPoint(m_Checkpoints);
			        _agent.SetDestination(currentPoint.position);

			        break;
		        case AIAction.MoveToHidingSpot:
			        _agent.speed = GameSession.Instance.GetCurrentSpeed().RunSpeed;
			        _agent.angularSpeed = m_AngularSpeed;
			        _agent.acceleration = m_Acceleration;
			        _agent.stoppingDistance = 0.1f;

			        isActionInterruptible   = true;

			        // Cover points carry a CoverPoint, so this fills currentCover rather than
			        // currentPoint.
			        FindFurthestPoint(m_CoverPoints);
			        _agent.SetDestination(currentCover.transform.position);
					
			        outOfViewTimer = m_OutOfViewDuration;
			        break;
		        case AIAction.WaitOnPoint:
			        _agent.speed        = GameSession.Instance.GetCurrentSpeed().WalkSpeed;
			        _agent.angularSpeed = m_AngularSpeed;
			        _agent.acceleration = m_Acceleration;

			        isActionInterruptible = true;

			        // Places the agent at a random in-range cover at once; if none qualifies,
			        // currentCover keeps its earlier value.
			        FindValidCoverPoint();
			        _agent.Warp(currentCover.transform.position);
			        break;
		        case AIAction.DoAttack:
			        _agent.speed        = GameSession.Instance.GetCurrentSpeed().RunningAttackSpeed;
			        _agent.angularSpeed = m_AttackAngularSpeed;
			        _agent.acceleration = m_AttackAcceleration;

			        // Cannot be interrupted, so the attack animation plays out.
			        isActionInterruptible = false;
			        
			        _animator.CrossFade(m_BerserkAttackStateName, 0.1f);

			        attackStateName     = m_BerserkAttackStateName;
			        currentAttackBoost  = m_AttackBoostDuration;
					
			        _agent.stoppingDistance = m_AttackStopDistance;
			        oldHits = currentHits;
			        break;
		        case AIAction.Teleport:
			        _agent.speed            = GameSession.Instance.GetCurrentSpeed().RunSpeed;
			        _agent.angularSpeed     = m_AngularSpeed;
			        _agent.acceleration     = m_Acceleration;

			        isActionInterruptible   = false;
			        break;
		        case AIAction.AttackWindow:
			        isActionInterruptible = false;
			        // Targeting its own position halts the agent.
			        _agent.SetDestination(transform.position);
					
			        stallTimer = m_StallDuration;
			        break;
		        case AIAction.Death:
			        isActionInterruptible   =   false;
			        _agent.SetDestination(transform.position);
			        _animator.CrossFade(m_DeathAnimationStateName, 0.1f);
			        break;
	        }
        }

        
        /// <summary>
        /// Runs on every frame of an action after its first, and each case decides when to call
        /// CompleteAction.
        /// </summary>
        protected override void UpdateAction(AIAction action)
        {
	        float dist;
			  
	        switch (action)
	        {
		        case AIAction.ChasePlayer:
			        _agent.SetDestination(Player.Instance.transform.position);

			        dist = Vector3.Distance(transform.position, Player.Instance.transform.position);
			        
			        if (dist <= currentAttackDistance)
				        CompleteAction();
			        break;
		        case AIAction.EvadePlayer:
					dist = Vector3.Distance(transform.position, Player.Instance.transform.position);
			        
			        // The distance test runs before the attack check, so both can act in one
			        // frame.
			        if (dist >= m_MaxDistanceFromPlayer)
			        {
				        FindClosestPointInView();
			        }
			        
			        if (dist <= m_AttackDistance)
				        CompleteAction();
			        
			        if (currentPoint != null)
				        _agent.SetDestination(currentPoint.position);

			        LookAtPlayer();
			        break;
		        case AIAction.MoveToPoint:
			        // Completes once the path has under 0.1 units left.
			        if (_agent.remainingDistance <= 0.1f)
				        CompleteAction();
			        break;
		        case AIAction.MoveToHidingSpot:
			        _agent.SetDestination(currentCover.transform.position);

			        // The countdown only advances while no renderer is visible.
			        if (_visibility.IsVisible())
				        outOfViewTimer = m_OutOfViewDuration;
			        else
				        outOfViewTimer -= Time.deltaTime;
					
			        if (outOfViewTimer <= 0f)
				        CompleteAction();
			        break;
		        case AIAction.WaitOnPoint:
			        LookAtPlayer();
			        
					dist = Vector3.Distance(transform.position, Player.Instance.transform.position);
			        if (dist <= m_AttackDistance)
				        CompleteAction();
			        
			        // The corner switch needs the player not nearly side-on to the cover, meaning
			        // an absolute cosine above 0.2, outside roughly 78 to 102 degrees. It also
			        // needs the cover to face the same way as the player within 60 degrees. Then
			        // it walks to the first neighbour facing away from the player's direction.
			        if (Mathf.Abs(Vector3.Dot(currentCover.transform.forward, (currentCover.transform.position - Player.Instance.transform.position).normalized)) > m_ChangeCornerDifference)
			        {
				        if (Vector3.Dot(currentCover.transform.forward, Player.Instance.transform.forward) > m_ChangeCornerThreshold)
				        {
					        for (int i = 0; i < currentCover.m_Neighbours.Length; i++)
					        {
						        if (Vector3.Dot(currentCover.m_Neighbours[i].transform.forward, Player.Instance.transform.forward) < m_ChangeCornerThreshold)
						        {
							        currentCover = currentCover.m_Neighbours[i];
							        _agent.SetDestination(currentCover.transform.position);
							        // Returning leaves WaitOnPoint running, now at the neighbour.
							        return;
						        }
					        }
				        }
			        }
			        break;
		        case AIAction.DoAttack:
			        currentAnimatorState = _animator.GetCurrentAnimatorStateInfo(0);
					
			        // The transition check stops the frames right after CrossFade, before the
			        // attack state is entered, from ending the attack early.
			        if (!_animator.IsInTransition(0) && !currentAnimatorState.IsName(attackStateName))
				        CompleteAction();

			        dist = Vector3.Distance(transform.position, Player.Instance.transform.position);
			        _agent.SetDestination(currentAttackBoost > 0f
				        ? GetPredictedPosition(dist)
				        : transform.position);

			        currentAttackBoost -= Time.deltaTime;
			        break;
		        case AIAction.Teleport:
			        _agent.SetDestination(Player.Instance.transform.position);
			        
			        dist = Vector3.Distance(transform.position, Player.Instance.transform.position);
			        
			        // In range, the effect starts and the phase-2 teleport is hooked to its
			        // fade-out. The phase becomes 1 and all tags clear, so the next selection
			        // returns HideSchedule.
			        if (dist < m_TeleportDistance)
			        { 
				        DatamoshCoroutine.Instance.PlayDatamosh(m_DatamoshDuration);
				        DatamoshCoroutine.Instance.DatamoshFadeOut += TeleportPlayerAndTinky;
				        currentPhase = 1;
				        
				        ScheduleDescriptionExt.Remove(ref aiTags, AITags.Everything);
				        
				        CompleteAction();
			        }
					else
						DatamoshCoroutine.Instance.DatamoshFadeOut -= TeleportPlayerAndTinky;
			        break;
		        case AIAction.AttackWindow:
			        // A hit taken since DoAttack began ends the window at once.
			        if (oldHits != currentHits)
			        {
				        CompleteAction();
				        break;
			        }
				  
			        stallTimer -= Time.deltaTime;
					
			        if (stallTimer <= 0f)
				        CompleteAction();
			        break;
		        case AIAction.Death:
			        dist = Vector3.Distance(transform.position, Player.Instance.transform.position);
			        
			        // Finishes when the animator is not transitioning, the stored state is not the
			        // death state and the player is within m_AttackDistance; the ending teleport
			        // then waits on the fade-out.
			        if (!_animator.IsInTransition(0) && !currentAnimatorState.IsName(m_DeathAnimationStateName) 
			            && dist <= m_AttackDistance)
			        {
				        DatamoshCoroutine.Instance.PlayDatamosh(m_DatamoshDuration);
				        DatamoshCoroutine.Instance.DatamoshFadeOut += TeleportPlayer;
			 
				        CompleteAction();
			        }
			        else
			        {
				        DatamoshCoroutine.Instance.DatamoshFadeOut -= TeleportPlayer;
			        }
			        break;
	        }
        }
        
        /// <summary>
        /// Turns toward the player, including any height difference, by part of the remaining angle
        /// each frame.
        /// </summary>
        private void LookAtPlayer()
        {
	        var lookRot = Quaternion.LookRotation(Player.Instance.transform.position - transform.position);
	        transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, m_TurnSpeed * Time.deltaTime);
        }

        /// <summary>
        /// Checks checkpoints ahead of the player's facing (positive dot) and keeps the one nearest
        /// the player by squared distance. If none lies ahead, currentPoint stays unchanged.
        /// </summary>
        private void FindClosestPointInView()
        {
	        var minDist = Mathf.Infinity;

	        for (int i = 0; i < m_Checkpoints.Count; i++)
	        {
		        if (Vector3.Dot((m_Checkpoints[i].position - Player.Instance.transform.position).normalized, Player.Instance.transform.forward) > 0f)
		        {
			        var dist = (Player.Instance.transform.position - m_Checkpoints[i].position).sqrMagnitude;
			        if (dist < minDist)
			        {
				        minDist = dist;
				        currentPoint = m_Checkpoints[i];
			        }
		        }
	        }
        }

        /// <summary>
        /// Generic so the Transform and CoverPoint lists share one search. A winner carrying
        /// CoverPoint updates currentCover, and any other winner updates currentPoint. Because
        /// maxDist starts at 0, a point exactly at the player never wins.
        /// </summary>
        private void FindFurthestPoint<T>(List<T> points) where T : Component
        {
	        var maxDist = 0f;
	        
			for (int i = 0; i < points.Count; i++)
			{
				var dist = (Player.Instance.transform.position - points[i].transform.position).sqrMagnitude;
				if (dist > maxDist)
				{
					maxDist = dist;
					
					if (points[i].TryGetComponent(out CoverPoint cover))
						currentCover = cover;
					else
						currentPoint = points[i].transform;
				}
			}
        }

        private void FindValidCoverPoint()
        {
	        // Copies the list so that drawing random entries without repeats leaves m_CoverPoints
	        // intact. For example, with limits 8 and 12, covers at 5 and 15 are discarded and the
	        // loop ends with none chosen.
	        var cloneList = new List<CoverPoint>(m_CoverPoints);
	        while (cloneList.Count > 0)
	        {
		        var randIndex = Random.Range(0, cloneList.Count);

		        var dist = Vector3.Distance(Player.Instance.transform.position, cloneList[randIndex].transform.position);
		        if (dist > m_MinCoverDistance && dist < m_MaxCoverDistance)
		        {
			        currentCover = cloneList[randIndex];
			        break;
		        }
		        
		        cloneList.RemoveAt(randIndex);
	        }
        }
        
        /// <summary>
        /// Leads the player by its velocity times the time the agent needs to cover the distance.
        /// The lead is scaled by sqrt(1 - |cos|), so motion along the line to the agent adds none
        /// and sideways motion adds all of it. For example, at distance 6 and agent speed 6, a
        /// player sidestepping at 4 gets a lead of 4 units.
        /// </summary>
        private Vector3 GetPredictedPosition(float distance)
        {
	        var playerDir = Player.Instance.Motor.Velocity;
	        
	        var dirToPlayer = Player.Instance.transform.position - transform.position;
	        
	        var speedMult = Mathf.Sqrt(1 - Mathf.Abs(Vector3.Dot(dirToPlayer.normalized, playerDir.normalized)));
			  
	        return Player.Instance.transform.position + playerDir * speedMult * (distance / _agent.speed);
        }
        
        /// <summary>
        /// Fade-out handler for the ending; moves and orients the player.
        /// </summary>
        private void TeleportPlayer()
        {
	        Player.Instance.Motor.SetPosition(m_EndingTeleportPoint.position, true);
	        Player.Instance.transform.rotation = m_EndingTeleportPoint.rotation;
        }
        
        /// <summary>
        /// Fade-out handler for phase 2. Warp places the agent without pathing there.
        /// </summary>
        private void TeleportPlayerAndTinky()
        {
	        Player.Instance.Motor.SetPosition(m_PlayerPhase2TeleportPoint.position, true);
	        Player.Instance.transform.rotation = m_PlayerPhase2TeleportPoint.rotation;
	        _agent.Warp(m_TinkyPhase2TeleportPoint.position);
        }
        
        /// <summary>
        /// Tags set here only take effect once Update finds the action interruptible and the
        /// schedule lists the tag as an interruption source.
        /// </summary>
        public void Damage(DamageSource source, int amount)
        {
            currentHits += amount;
			
			// Hits accumulate across phases. With defaults, the third hit starts the transition
			// and the fifth or a later one, in phase 1, sets Die.
			if (currentHits == m_HitsForTransition && currentPhase == 0)
				ScheduleDescriptionExt.Add(ref aiTags, AITags.InitiateTeleport);
			
			if (currentHits >= m_HitsForTransition + m_HitsForDeath && currentPhase > 0)
				ScheduleDescriptionExt.Add(ref aiTags, AITags.Die);
        }
    }
}
