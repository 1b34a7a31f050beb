/*
 * Feeds Tinky's AI each frame and runs the actions its schedules call. UpdateEnvironment samples
 * the player's position and mutual visibility, raises interrupts or picks the next state, ticks
 * timers and effect volumes, and rebuilds a debug summary. StateUpdate is called with an action
 * and an event. Exit and Suspend restore path following; otherwise each case returns Continue to
 * run again next frame, Complete to move on, EndFrame or CancelSchedule, and unknown actions go to
 * the base class. Attacks take two steps that share attackSelectedIndex: AttackSelect chooses a
 * descriptor, then Attack or FakeAttack plays it.
 */
using FMODUnity;
using STR;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SysaNex.CoreAI
{
    /// <summary>
    /// The actions of Tinky's schedules and the sensing that feeds its state machine each frame.
    /// </summary>
    public partial class Tinky
    {
        /// <summary>
        /// AttackSelect ANDs its argument with this mask, so only these usage bits decide which
        /// attack descriptors qualify.
        /// </summary>
        const AttackArgument UsageMask = AttackArgument.UsageStationary | AttackArgument.UsageForced | AttackArgument.UsageRunning |
                                         AttackArgument.UsageAngry | AttackArgument.UsageRage | AttackArgument.UsageFake;

        /// <summary>
        /// Wait counts this timer down from its argument, and BeginRage counts it up from 0. Each
        /// resets it when it starts.
        /// </summary>
        float actionTimer;

        protected override void UpdateEnvironment()
        {
            // Cleared first, so if there is no player the debug text stays empty for this frame.
            debug_builder.Clear();
            var player = Player.Instance;
            // Without a player nothing below runs: no sensing, no timers, no animator updates.
            if (!player)
                return;

            float dt = GameTime.deltaTime;
            playerPosition = player.transform.position;
            playerCameraPosition = player.Camera.transform.position;
            // A chase target half a second ahead. For example, a velocity of (4, 0, 0) puts it 2 m
            // in front of the player.
            playerPredictedPosition = playerPosition + player.Motor.BaseVelocity * 0.5f;
            playerClosestPosition = playerPosition;
            playerDistance = transform.position.DistanceTo(playerPosition);
            // Horizontal distance only, so the player standing above or below Tinky can still
            // count as within attack range.
            playerClosestDistance = transform.position.X0Z().DistanceTo(playerPosition.X0Z());
            playerVerticalDistance = Mathf.Abs(playerPosition.y - transform.position.y);

            lineOfSight_MeToPlayer = CanSee(_head.position, playerCameraPosition);
            lineOfSight_PlayerToMe = false;
            lineOfSight_PlayerToMeFrustum = false;
            var camera = player.Camera.transform;
            foreach (var point in _myVisibilityPoints)
            {
                // The point counts as on screen when its angle from the camera's forward is under
                // half the field of view plus a 10° margin. With a field of view of 60, that limit
                // is 40°.
                if (Vector3.Angle(camera.forward, point.position - camera.position) < player.Camera.fieldOfView * 0.5f + 10f)
                {
                    lineOfSight_PlayerToMeFrustum = true;
                    // The frustum flag is set even if the point is hidden, while PlayerToMe also
                    // needs an unblocked ray to at least one point.
                    lineOfSight_PlayerToMe |= CanSee(camera.position, point.position);
                }
            }

            // The stationary attack needs all four conditions: Tinky is awake, within range on the
            // ground plane, able to see the player's camera, and off cooldown.
            if (state != TinkyState.AFK && playerClosestDistance <= _stationaryAttackDistance && lineOfSight_MeToPlayer && attackCooldownTimer <= 0)
                interrupts.Add(AIInterrupt.InStationaryAttackRange);

            // SelectSchedule answers the interrupt with sched_Trapped; its GetTrapped action enters the state.
            if (trapCurrent && state != TinkyState.Trapped && state != TinkyState.Rage)
            {
                interrupts.Add(AIInterrupt.GotTrapped);
            }
            else
            {
                // A new state is picked only on frames without a trap interrupt, so the trap
                // schedule is not overridden.
                SelectNextTinkyState();
            }

            attackCooldownTimer -= dt;
            effectScreenshakeTime -= dt;
            effectRageTime -= dt;
            // Each effect volume turns off once its timer runs out. The rage volume also stays on
            // for as long as the state is Rage.
            if (_teleportEffectVolume && effectScreenshakeTime <= 0) _teleportEffectVolume.enabled = false;
            if (_rageEffectVolume && effectRageTime <= 0 && state != TinkyState.Rage) _rageEffectVolume.enabled = false;

            // The axe can only hurt while an attack window is open.
            armAxe = _attackController.AttackActive;
            if (_attackController._axeHead) _attackController._axeHead.SetActive(armAxe);

            _animator.SetFloat(_isAwareParameter, state == TinkyState.AFK ? 0f : 1f);
            _animator.SetFloat(_characterSpeed, _motion.Agent.SteeringVelocity.magnitude);
            // The weight is applied and then reset, so the layer stays visible only while
            // something sets twitchingAnimation again every frame.
            _animator.SetLayerWeight(_animator.GetLayerIndex(_twitchingLayerName), twitchingAnimation);
            twitchingAnimation = 0;

            debug_builder.Append("State: ").Append(state).Append('\n');
            debug_builder.Append("Schedule: ").Append(schedule ? schedule.name : "-").Append('\n');
            debug_builder.Append("AFK: ").Append(afkTimer.ToString("0.0")).Append(" Dipsy: ").Append(dipsyAfkTimer.ToString("0.0")).Append('\n');
            debug_builder.Append("Player Distance: ").Append(playerDistance.ToString("0.00")).Append('\n');
            debug_builder.Append("Path: ").Append(_motion.Agent.MovementState).Append(", ")
                .Append(((INavigationServerUser)_motion.Agent).turns.Length).Append(" corners, ")
                .Append(_motion.Agent.DistanceToEndOfPath.ToString("0.00")).Append(" m left\n");
        }

        /// <summary>
        /// A target farther than _maxVisibilityDistance is never seen. Within range, every hit
        /// along the ray is checked: Tinky's own colliders and the player's collider are ignored,
        /// and any other collider blocks the view.
        /// </summary>
        bool CanSee(Vector3 from, Vector3 to)
        {
            var direction = to - from;
            float distance = direction.magnitude;
            if (distance > _maxVisibilityDistance)
                return false;
            foreach (var hit in Physics.RaycastAll(from, direction / distance, distance, _playerVisbilityMask, QueryTriggerInteraction.Ignore))
            {
                if (System.Array.IndexOf(myColliders, hit.collider.GetInstanceID()) < 0 && hit.collider != Player.Instance.Collider)
                    return false;
            }
            return true;
        }

        protected override ActionResult StateUpdate(AIAction action, ActionEvent evt)
        {
            // UpdateAttack turns path following off, so leaving an attack turns it back on. The
            // teleport retry count is reset so it does not carry over into the next use.
            if (evt == ActionEvent.Exit || evt == ActionEvent.Suspend)
            {
                if (action == AIAction.Attack || action == AIAction.FakeAttack)
                    _motion.SetPathFollowing(true);
                teleportAttempts = 0;
                return ActionResult.Continue;
            }

            // Exit and Suspend were handled above, so any remaining event other than Update marks
            // the action's first call.
            bool start = evt != ActionEvent.Update;
            float dt = GameTime.deltaTime;
            switch (action)
            {
                case AIAction.Teleport:
                {
                    var id = ActionArgument<TeleportID>();
                    var info = GetTeleportInfo(id);
                    // teleportDirectionRandom is passed by ref, so its state carries over between
                    // samplings.
                    if (SelectTeleportPoint(ref teleportDirectionRandom, TeleportPivot(info.destination), 8, info.minDistance, info.maxDistance, info.flags, out var point))
                    {
                        _motion.SetDestinationNull();
                        _motion.Teleport(point);
                        // Looking "randomly" means aiming at a point 1 m from the landing point,
                        // in a direction rotated by a random yaw.
                        var look = info.flags.HasSafeFlags(TeleportFlags.LookInRandomDirectionAfterTeleport)
                            ? point + Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward
                            : playerPosition;
                        _motion.SetHeadingImmediate(look);
                        PlayTeleportEffect(info, point);
                        Debug.Log($"Tinky teleport {id} to {point}");
                        teleportAttempts = 0;
                        return ActionResult.Complete;
                    }
                    // Sampling failed: try again next frame, and give the schedule up after a few tries.
                    if (++teleportAttempts > 10)
                    {
                        teleportAttempts = 0;
                        if (info.flags.HasSafeFlags(TeleportFlags.EffectOnFailure))
                            PlayTeleportEffect(info, transform.position);
                        return ActionResult.CancelSchedule;
                    }
                    // A failure on the starting call ends the frame; a failure on a later call
                    // returns Continue. The eleventh failed call cancels the schedule.
                    return start ? ActionResult.EndFrame : ActionResult.Continue;
                }

                case AIAction.PlaySpawnGrunt:
                    RuntimeManager.PlayOneShot(_gruntOnSpawnRef, transform.position);
                    return ActionResult.Complete;

                case AIAction.AFK_Wait:
                case AIAction.Stalker_AfkWait:
                    if (start) _motion.SetDestinationNull();
                    return ActionResult.Continue;

                case AIAction.Stalker_StandStill:
                    if (start) _motion.SetDestinationNull();
                    _motion.SetHeading(playerPosition);
                    return ActionResult.Continue;

                case AIAction.Wait:
                    if (start) actionTimer = ActionArgument<float>();
                    actionTimer -= dt;
                    // Completes on the first frame where the elapsed time reaches the argument.
                    // With 2, that is the first frame at or past 2 s.
                    return actionTimer <= 0 ? ActionResult.Complete : ActionResult.Continue;

                case AIAction.RechargeStamina:
                    // Random includes both ends, so a range of (5, 8) gives a whole number of
                    // seconds from 5 to 8.
                    chaseStamina = Difficulty._chaseStamina.Random();
                    chaseStaminaLastUsed = Time.time;
                    return ActionResult.Complete;

                case AIAction.AttackSelect:
                    // If no descriptor matches the usage, nothing is selected and the whole
                    // schedule is cancelled.
                    return SelectAttack(ActionArgument<AttackArgument>() & UsageMask) ? ActionResult.Complete : ActionResult.CancelSchedule;

                case AIAction.RunningAttack_Chase:
                {
                    if (start) StartWalking();
                    _motion.SetSpeed(_runSpeed);
                    _motion.SetDestination(playerPredictedPosition);
                    chaseStamina -= dt;
                    // Stamina drains one unit per second, so 5 units allow a 5 s chase. Reaching
                    // the scaled attack distance first completes the action; running out of
                    // stamina first cancels the schedule.
                    if (playerClosestDistance <= _runningAttackDistance * AttackDistanceMultiplier(ActionArgument<AttackArgument>()))
                        return ActionResult.Complete;
                    return chaseStamina <= 0 ? ActionResult.CancelSchedule : ActionResult.Continue;
                }

                case AIAction.Attack:
                case AIAction.FakeAttack:
                    // Both share UpdateAttack; the flag only adds the fake wait and lets the
                    // action end before the animation has started.
                    return UpdateAttack(action == AIAction.FakeAttack, start);

                case AIAction.MaybeDoSpookyTeleport:
                {
                    // Only when the player is not looking: reappear right behind them, half of the time.
                    if (lineOfSight_PlayerToMeFrustum || Random.value < 0.5f)
                        return ActionResult.Complete;
                    // Aims 1.5 to 2.5 m from the player at a point they cannot see. The action
                    // completes whether or not a point is found.
                    var info = new TeleportInfo { destination = TeleportDestination.Player, distanceRange = (1.5f, 2.5f), flags = TeleportFlags.OutView };
                    if (SelectTeleportPoint(ref teleportDirectionRandom, playerPosition, 4, info.minDistance, info.maxDistance, info.flags, out var point))
                    {
                        _motion.Teleport(point);
                        _motion.SetHeadingImmediate(playerPosition);
                        _motion.PlayState(_spookyTeleportBack);
                        RuntimeManager.PlayOneShot(_spookyTeleportSoundRef, point);
                    }
                    return ActionResult.Complete;
                }

                case AIAction.WalkToPlayer:
                case AIAction.WalkAndTeleportToPlayer:
                {
                    if (start)
                    {
                        StartWalking();
                        // The first skip waits a random interval, drawn again after every skip.
                        stalkWarpTimer = Random.Range(_stalkerPathSkipIntervalRange.x, _stalkerPathSkipIntervalRange.y);
                    }
                    _motion.SetSpeed(_walkingSpeed);
                    _motion.SetDestination(playerPosition);
                    if (action == AIAction.WalkAndTeleportToPlayer)
                    {
                        // Out of the player's sight, Tinky skips ahead along its path now and then.
                        stalkWarpTimer -= dt;
                        // A skip happens only while Tinky is off screen and still farther away
                        // than the running-attack start distance, so it is never seen jumping
                        // closer.
                        if (stalkWarpTimer <= 0 && !lineOfSight_PlayerToMeFrustum && playerDistance > _beginRunningAttackDistance)
                        {
                            stalkWarpTimer = Random.Range(_stalkerPathSkipIntervalRange.x, _stalkerPathSkipIntervalRange.y);
                            SkipPath(playerPosition, Random.Range(_stalkerPathSkipDistanceRange.x, _stalkerPathSkipDistanceRange.y), _stationaryAttackDistance);
                        }
                    }
                    return ActionResult.Continue;
                }

                case AIAction.IncreaseActionScore:
                    chaseActionScore += ActionArgument<int>();
                    return ActionResult.Complete;

                case AIAction.DecreaseAnger:
                    chaseAnger = 0;
                    return ActionResult.Complete;

                case AIAction.ForceSlowdownPlayer:
                    Player.Instance.MotorController.UseStamina(1f);
                    return ActionResult.Complete;

                case AIAction.GetTrapped:
                {
                    if (start)
                    {
                        // On the first call, Tinky enters Trapped, stops moving and picks a leg at
                        // random; the animation played matches that leg.
                        SetState(TinkyState.Trapped);
                        _motion.SetDestinationNull();
                        trapLeg = Random.value < 0.5f ? _trapLeftLeg : _trapRightLeg;
                        _motion.PlayState(trapLeg == _trapLeftLeg ? _trapCoughtLeftState : _trapCoughtRightState);
                        trapDelayTimer = _trapDelay;
                        GameAnalytics.RecordEvent(GameAnalyticEvent.TrappedTinky);
                        OnGotTrapped?.Invoke();
                    }
                    trapDelayTimer -= dt;
                    if (trapDelayTimer > 0)
                        return ActionResult.Continue;
                    // Tinky tears its leg out: the trap lets go and stays shut.
                    if (trapCurrent) trapCurrent.BreakFree(null);
                    // Clearing trapCurrent stops UpdateEnvironment from raising GotTrapped again.
                    trapCurrent = null;
                    return ActionResult.Complete;
                }

                case AIAction.BeginRage:
                {
                    if (start) actionTimer = 0;
                    actionTimer += dt;
                    // rageActivation ramps from 0 to 1 over _rageBeginDuration; the 0.01 floor
                    // avoids dividing by zero. With a duration of 2, it is 0.5 after 1 s.
                    rageActivation = Mathf.Clamp01(actionTimer / Mathf.Max(_rageBeginDuration, 0.01f));
                    return rageActivation >= 1 ? ActionResult.Complete : ActionResult.Continue;
                }

                default:
                    return base.StateUpdate(action, evt);
            }
        }

        // Walking needs the locomotion state back after an attack, trap or teleport animation.
        void StartWalking()
        {
            _motion.SetPathFollowing(true);
            _motion.PlayState(_defaultState);
        }

        bool SelectAttack(AttackArgument usage)
        {
            // Weighted random pick among the matching descriptors. With chances 1 and 3, the total
            // is 4. A roll of 2.5 minus 1 leaves 1.5, and minus 3 leaves -1.5, so the second
            // descriptor is picked.
            float total = 0;
            foreach (var a in _attackDescriptors)
                if (((int)a.usageFlags & (int)usage) != 0) total += a.chance;
            float roll = Random.Range(0f, total);
            attackSelectedIndex = -1;
            // A total of 0 skips the loop and leaves -1, so nothing is picked. If rounding keeps
            // the roll above zero, the last matching descriptor is kept.
            for (int i = 0; i < _attackDescriptors.Length && total > 0; i++)
            {
                var a = _attackDescriptors[i];
                if (((int)a.usageFlags & (int)usage) == 0)
                    continue;
                attackSelectedIndex = i;
                roll -= a.chance;
                if (roll <= 0)
                    break;
            }
            if (attackSelectedIndex < 0)
                return false;

            var attack = _attackDescriptors[attackSelectedIndex];
            // Stored for later teleport actions, using the chosen attack's distance range. The
            // effect is played even if the teleport fails.
            teleportCustomInfo = new TeleportInfo
            {
                destination = TeleportDestination.Player, effect = TeleportEffect.Ripple,
                distanceRange = attack.teleportDistanceRange, flags = TeleportFlags.OutView | TeleportFlags.EffectOnFailure
            };
            if (!attack.cueSoundRef.IsNull)
                RuntimeManager.PlayOneShot(attack.cueSoundRef, transform.position);
            return true;
        }

        /// <summary>
        /// The first call faces the player and starts the attack animation. Later calls first wait
        /// out the fake delay. attackStage becomes 1 once the animator enters the attack state. The
        /// action ends when that state finishes (normalizedTime reaches 1) or has been left. A real
        /// attack also waits at stage 0 until the state has been entered, while a fake attack may
        /// end without it.
        /// </summary>
        ActionResult UpdateAttack(bool fake, bool start)
        {
            if (attackSelectedIndex < 0)
                return ActionResult.Complete;
            var attack = _attackDescriptors[attackSelectedIndex];
            if (start)
            {
                _motion.SetDestinationNull();
                _motion.StopPathFollow();
                _motion.SetHeadingImmediate(playerPosition);
                _animator.SetFloat(_attackSpeedParameter, Difficulty._attackSpeedMultiplier);
                _motion.PlayState(attack.attackAnimationState, 0.1f, attack.animationOffset);
                attackStage = 0;
                fakeAttackTimer = fake ? Difficulty._fakeAttackWaitTime : 0;
                return ActionResult.Continue;
            }

            if (fake && (fakeAttackTimer -= GameTime.deltaTime) > 0)
                return ActionResult.Continue;

            var info = _animator.GetCurrentAnimatorStateInfo(0);
            bool inAttack = info.shortNameHash == attack.attackAnimationState;
            if (inAttack)
                attackStage = 1;
            // For example, a normalizedTime of 0.6 inside the attack state keeps the action
            // running.
            if ((inAttack && info.normalizedTime < 1) || (attackStage == 0 && !fake))
                return ActionResult.Continue;

            didFirstAttack = true;
            attackCooldownTimer = attack.cooldown;
            _motion.PlayState(_defaultState);
            Debug.Log($"Tinky attack '{attack.name}' ended, hit: {_attackController.lastAttackLandedHit}");
            // Reset after logging, so the next attack's result starts out false.
            _attackController.lastAttackLandedHit = false;
            return ActionResult.Complete;
        }

        void PlayTeleportEffect(in TeleportInfo info, Vector3 point)
        {
            // No effect at all: no sound and no screen shake.
            if (info.effect == TeleportEffect.None)
                return;
            // With PlayEffectIfInView, nothing plays while Tinky is outside the player's view
            // cone.
            if (info.flags.HasSafeFlags(TeleportFlags.PlayEffectIfInView) && !lineOfSight_PlayerToMeFrustum)
                return;
            RuntimeManager.PlayOneShot(_rippleTeleportRef, point);
            EnableEffect(EffectKind.ScreenShake, 0.5f);
        }
    }
}
