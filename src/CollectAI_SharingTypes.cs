/*
 * Runs a singleton creature on the CoreAI schedule system: each frame it picks one of three fixed
 * schedules from its AI tags and either starts or updates the current action. By default it walks
 * to the nearest custard and picks it up, and after a random delay it stops to look around. A
 * detection meter is raised by seeing the player through a raycast and by player noise events, and
 * it decays otherwise. At 1 the meter adds the NoticedPlayer tag, which switches the creature to
 * flashing the player with a screamer and then warping to a distant checkpoint. Damage lowers its
 * health and interrupts the current action, and at zero health the quest line is notified; when no
 * custards remain, an ending screamer plays and the scene reloads.
 */
using System;
using System.Linq;
using FMODUnity;
using STR;
using STR.AI2;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.Timeline;
using Cysharp.Threading.Tasks;
using UnityEngine.Animations.Rigging;
using UnityEngine.Rendering.PostProcessing;

public class CollectAI : CoreAI, IDamageable
{
    public static CollectAI Instance;

    // General variables
    [Header("Sensing")]
    public Transform m_Eyes;     
    public LayerMask m_DetectionMask;

    [Header("Flashing")]
    public PostProcessVolume m_InViewVolume;
    public string m_StartPickUpStateName;
    public string m_EndPickUpStateName;

    [Header("Sounds")]
    public EventReference m_CollectSound;
    public EventReference m_FlashSound;

    [Header("Animations")]
    public string m_SpeedAnimatorParameter = "Speed";

    public bool disable;

    // Components
    private Rig _rig;
    private NavMeshAgent _agent;
    private Animator _animator;
    private Image _whiteScreen;

    // Animation
    private AnimatorStateInfo _currentAnimatorState;
    private int _speedAnimatorHash;

    // Health
    [NonSerialized] public int _currentHealth;

    // Value variables
    private float _currentWeight;
    /// <summary>
    /// Number of hits that reached a screamer; passed to the hit screamer and to the quest line
    /// when health runs out.
    /// </summary>
    private int _timesWasHit;

    // Look-around variables
    private Vector3 _lookAroundTarget;

    // Flashing variables
    private bool _hasFlashed;
    private float _flashTime;

    // Screamer variables
    private bool _playedScreamer;
    /// <summary>
    /// Set to infinity when an attack starts, so the screamer cannot fire until the flash schedules
    /// it 0.1 s later.
    /// </summary>
    private float _playScreamerTime;

    // Whitescreen variables
    private float _beginAlpha;
    private float _fadeTime;
    private float _targetAlpha;
    private float _fadeDuration;

    // Pick-up variables
    private bool _endPickUp;

    // Time-relating variables.
    private float _actionTime;

    // Calculations variables
    public float m_TurnSpeed = 8;
    public float m_WalkSpeed = 5;

    public float m_PickingUpTime = 3f;
    public float m_PickingUpDistance = 1.2f;

    public int m_MaxHealth = 3;

    [Range(0,360)]
    public float m_DetectionAngle = 70;
    [Min(0)]
    public float m_DetectionDistance = 10;
    /// <summary>
    /// Applied per second of sight, since UpdateDetection multiplies it by Time.deltaTime.
    /// </summary>
    public float m_DetectionPerFrame = 1.2f;

    public float m_HearingDecay = 0.2f;

    public float m_ForgetTime = 5;

    private float _hearingMeter;
    private float _playerDetection;
    private float _outOfViewTimer;
    private float _distanceToCustard;
    private float _distanceToPlayer;
    private float _angleToPlayer;
    private Custard[] _custards;
    private Custard _currentCustard;

    [Space]
    public float m_LookAroundTimeMin = 10f;
    public float m_LookAroundTimeMax = 10f;
    /// <summary>
    /// Infinity means no look-around is pending; MoveToPoint schedules one and Update resets this
    /// after it fires.
    /// </summary>
    private float _nextLookAroundTime = float.PositiveInfinity;
    [Range(0, 1)]
    public float m_LookAroundHearingLimit = .7f;

    /// <summary>
    /// Default schedule: walk to the nearest custard, then pick it up.
    /// </summary>
    private static ScheduleDescription CollectCustardsSchedule = new ScheduleDescription(
        "Collect Custards", 
        new AIAction[]
        {
            AIAction.MoveToPoint,
            AIAction.WaitOnPoint,
        },
        AITags.None, AITags.Everything);

    /// <summary>
    /// Chosen ahead of the other schedules whenever the WantToLookAround tag is set.
    /// </summary>
    private static ScheduleDescription LookAroundSchedule = new ScheduleDescription(
        "Collect Custards", 
        new AIAction[]
        {
            AIAction.LookAround,
        },
        AITags.WantToLookAround, AITags.Everything);

    /// <summary>
    /// Selected by the NoticedPlayer tag: flash the player, then warp away; the Teleport action
    /// removes the tag when it ends.
    /// </summary>
    private static ScheduleDescription FlashPlayerSchedule = new ScheduleDescription(
        "Flash Player", 
        new AIAction[]
        {
            AIAction.DoAttack,
            AIAction.Teleport,
        },
        AITags.NoticedPlayer, AITags.None);

    private AICheckpoint[] _checkpoints;
    public float m_MinTeleportDistance = 40;

    // Difficulty variables
    public float m_FlashDuration = 0.5f;
    public float m_FadeOutDuration = 1;

    private void Awake()
    {
        // A second instance destroys only this component, leaving its GameObject in place, so
        // Instance keeps pointing at the first.
        if (Instance != null && Instance != this) 
        { 
            Destroy(this); 
        } 
        else 
        { 
            Instance = this; 
        }
    }

    void Start()
    {
        _timesWasHit = 0;

        _rig = GetComponentInChildren<Rig>();
        _agent = GetComponent<NavMeshAgent>();
        _animator = GetComponent<Animator>();
        _whiteScreen = WhiteScreen.instance._whiteScreen;

        // Every MultiAimConstraint under the rig aims at the player's camera holder with full
        // weight; RigBuilder.Build rebuilds the rig so the replaced source objects take effect.
        WeightedTransform targetTransform = new WeightedTransform(Player.Instance.CameraHolder, 1);
        WeightedTransformArray targetsArray = new WeightedTransformArray() { targetTransform };
        var rigs = _rig.GetComponentsInChildren<MultiAimConstraint>();
        foreach (var rig in rigs)
        {
            rig.data.sourceObjects = targetsArray;
        }
        GetComponent<RigBuilder>().Build();

        // Collected once here; TeleportAway later reassigns this array sorted for each warp.
        _checkpoints = FindObjectsOfType<AICheckpoint>();

        _speedAnimatorHash = Animator.StringToHash(m_SpeedAnimatorParameter);

        // Starts interruptible so the first Update can assign a schedule while currentSchedule is
        // still unset.
        isActionInterruptible = true;
        _currentHealth = m_MaxHealth;

        // Resumes the sound and music buses that FindClosestCustard pauses when no custards are
        // left.
        AudioSystem.soundBus.setPaused(false);
        AudioSystem.musicBus.setPaused(false);
    }

    void OnEnable()
    {
        AudioActions.PlayerMadeNoise += UpdateHearing;
    }

    void OnDisable()
    {
        AudioActions.PlayerMadeNoise -= UpdateHearing;
        
        // Hides the white screen so it does not stay up after the component is disabled, for
        // example by a fatal Damage.
        _whiteScreen.gameObject.SetActive(false);
    }

    // Updates calculations.
    private void UpdateCalculations()
    {
        // _distanceToCustard keeps its last value while no custard is set.
        if (_currentCustard != null)
        {
            _distanceToCustard = Vector3.Distance(transform.position, _currentCustard.transform.position);
        }
        _distanceToPlayer = Vector3.Distance(transform.position, Player.Instance.transform.position);
        // Angle between the eyes' forward axis and the line to the player's camera holder,
        // compared in UpdateDetection against m_DetectionAngle.
        _angleToPlayer = Vector3.Angle(m_Eyes.forward, Player.Instance.CameraHolder.position - m_Eyes.position);
    }

    // Updates the script's Update.
    private void Update()
    {
        // Freezes all schedule, detection, rig and animation updates but, unlike disabling the
        // component, keeps the noise subscription.
        if (disable)
        {
            return;
        }

        UpdateCalculations();

        // With both look-around bounds at 10, the tag is added 10 s after the last MoveToPoint
        // started; resetting to infinity makes it fire once per scheduling.
        if (Time.time > _nextLookAroundTime)
        {
            _nextLookAroundTime = float.PositiveInfinity;
            aiTags.Add(AITags.WantToLookAround);
        }

        // A new schedule is only considered while the action allows interruption and either no
        // schedule is set or the current one lists the present tags as interruption sources;
        // WantToLookAround beats NoticedPlayer, which beats the default.
        if (isActionInterruptible && (currentSchedule.IsActuallyNull() || currentSchedule.InterruptionsSources.Contains(aiTags)))
        {
            ScheduleDescription newSchedule;
            if (aiTags.Contains(AITags.WantToLookAround))
            {
                newSchedule = LookAroundSchedule;
            }
            else
            {
                newSchedule = aiTags.Contains(AITags.NoticedPlayer) ? FlashPlayerSchedule : CollectCustardsSchedule;
            }
            // Re-selecting the running schedule changes nothing, so its action index is not reset.
            if (newSchedule != currentSchedule)
            {
                Debug.Log($"SCHED CHANGE: {currentSchedule?.Name}->{newSchedule.Name}, reason: isnull: {currentSchedule.IsActuallyNull()}, tags: {currentSchedule?.InterruptionsSources.Contains(aiTags)}, AI Tags: {aiTags.ToString()}, sources: {currentSchedule?.InterruptionsSources.ToString()}");

                currentSchedule = newSchedule;
                shouldStartAction = true;
                actionIndex = 0;
                aiTags.Remove(currentSchedule.TagsToClear);
            }
        }

        // StartAction runs on the first frame of an action and UpdateAction on later frames, so an
        // action's update logic never runs in the frame it starts.
        AIAction currentAction = currentSchedule.ActionList[actionIndex];
		if (shouldStartAction)
		{
            StartAction(currentAction);
            shouldStartAction = false;
		}
		else
		{
            UpdateAction(currentAction);
		}


        UpdateDetection();

        if (_hearingMeter > 0)
        {
            _hearingMeter -= Time.deltaTime * m_HearingDecay;
        }

        // The rig's aim weight targets 0 while the player is behind the AI and the detection level
        // otherwise; the lerp with 5 * deltaTime closes about 8% of the gap per frame at 60 fps.
        float targetWeight = Vector3.Dot((Player.Instance.transform.position - transform.position).normalized, transform.forward) < 0 ? 0 : _playerDetection;

        _currentWeight = Mathf.Lerp(_currentWeight, targetWeight, 5 * Time.deltaTime);
        _rig.weight = _currentWeight;

        // While the action is interruptible the in-view volume mirrors detection; during
        // uninterruptible actions it falls at 3 per second, from 1 to 0 in about a third of a
        // second.
        if (isActionInterruptible)
        {
            m_InViewVolume.weight = _playerDetection;
        }
		else if (!isActionInterruptible && m_InViewVolume.weight > 0)
		{
            m_InViewVolume.weight -= Time.deltaTime * 3;
		}

        
        // Drives locomotion from the agent's actual velocity rather than its set speed.
        _animator.SetFloat(_speedAnimatorHash, _agent.velocity.magnitude);
    }

    // Starts certain actions.
    protected override void StartAction(AIAction action)
    {
        switch (action)
        {
            case AIAction.MoveToPoint:
                isActionInterruptible = true;
                _endPickUp = false;

                _agent.speed = m_WalkSpeed;
                // Clears the stop that LookAround sets.
                _agent.isStopped = false;
                // If no custard exists, FindClosestCustard starts the ending instead and the
                // destination is left unchanged.
                FindClosestCustard();

                // To target.
                if (_currentCustard != null)
				{
                    _agent.SetDestination(_currentCustard.transform.position);
                }
                // Every new walk reschedules the look-around after a random delay between the two
                // bounds.
                _nextLookAroundTime = Time.time + UnityEngine.Random.Range(m_LookAroundTimeMin, m_LookAroundTimeMax);
                break;

            case AIAction.WaitOnPoint:
                // A noticed player or a look-around waits until the pick-up finishes, though
                // Damage still calls CompleteAction directly.
                isActionInterruptible = false;

                // Targeting its own position halts the agent without setting isStopped.
                _agent.SetDestination(transform.position);

                // Play animation.
                _animator.CrossFade(m_StartPickUpStateName, 0.1f);

                // Picking up time.
                _actionTime = Time.time + m_PickingUpTime;
                break;

            case AIAction.DoAttack:
                // Stop moving.
                _agent.SetDestination(transform.position);

                // Set think variables.
                _actionTime = Time.time + m_FlashDuration;
                // The flash comes halfway through: with the default 0.5 it is 0.25 s after the
                // attack starts.
                _flashTime = Time.time + m_FlashDuration / 2;
                _hasFlashed = false;

                _playScreamerTime = Mathf.Infinity;
                _playedScreamer = false;

                Debug.Log("Begin Attack");
                break;

            case AIAction.Teleport:
                TeleportAway();
                // The Teleport update waits 0.2 s after the warp before finishing.
                _actionTime = Time.time + 0.2f;
                _playerDetection = 0;
                break;

            case AIAction.LookAround:
                _agent.isStopped = true;

                _actionTime = Time.time + 5f;
                // Above the limit (0.7 by default) it looks toward where the player stood when the
                // action started; otherwise it turns toward a point 10 units behind itself.
                if (_hearingMeter > m_LookAroundHearingLimit)
                {
                    _lookAroundTarget = Player.Instance.transform.position;
                }
                else
                {
                    _lookAroundTarget = transform.position - transform.forward * 10;
                }
                break;
            case AIAction.StopMoving:
                break;
            case AIAction.SetupTrap:
                break;
        }
    }

    // Updates certain actions.
    protected override void UpdateAction(AIAction action)
    {
        switch (action)
        {
            case AIAction.MoveToPoint:
                // The pick-up starts once within m_PickingUpDistance (1.2 by default) of the
                // custard.
                if (_distanceToCustard <= m_PickingUpDistance)
                {
                    CompleteAction();
                }
                break;

            case AIAction.WaitOnPoint:
                if (_currentCustard != null)
                {
                    LookAtTarget(_currentCustard.transform);
                }

                _currentAnimatorState = _animator.GetCurrentAnimatorStateInfo(0);

                // Completion waits until the end animation has been requested below, the animator
                // is not in a transition, and it has left the end state; this check sits before
                // the timer check, so it cannot pass in the frame the end animation is requested.
                if (_endPickUp && (!_animator.IsInTransition(0)) && !_currentAnimatorState.IsName(m_EndPickUpStateName))
                {
                    RuntimeManager.PlayOneShotAttached(m_CollectSound, gameObject);
                    CompleteAction();
                }

                if (Time.time >= _actionTime && !_endPickUp)
                {
                    _endPickUp = true;
                    _animator.CrossFade(m_EndPickUpStateName, 0.1f);
                    if (_currentCustard != null)
                    {
                        // The custard is collected when the end animation begins, not when it
                        // finishes, and the reference is cleared so later look-at and Damage code
                        // skip it.
                        _currentCustard.Collect();
                    }
                    _currentCustard = null;
                }

                break;

            case AIAction.DoAttack:
                // Look at player.
                LookAtTarget(Player.Instance.transform);

                // Flash player.
                if (Time.time >= _flashTime && !_hasFlashed)
                {
                    _hasFlashed = true;
                    _playScreamerTime = Time.time + 0.1f;

                    // An attack triggered by a hit skips the flash sound and uses the hit screamer
                    // below.
                    if (!aiTags.Contains(AITags.GotDamaged))
                    {
                        RuntimeManager.PlayOneShot(m_FlashSound, transform.position);
                    }
                }

                if (Time.time >= _playScreamerTime && !_playedScreamer)
                {
                    _playedScreamer = true;

                    if (aiTags.Contains(AITags.GotDamaged))
                    {
                        // Passes the hit count before incrementing, so the first hit screamer
                        // receives 0; removing GotDamaged makes later attacks use the normal
                        // flash.
                        ScreamerManager.Instance.PlaySpecialScreamer(Screamer.VersusSlides, false, _timesWasHit);
                        _timesWasHit++;
                        aiTags.Remove(AITags.GotDamaged);
                    }
                    else
                    {
                        ScreamerManager.Instance.PlaySpecialScreamer(Screamer.TinkyFlash, false);
                    }
                }

                // The attack ends only once the screamer has been triggered and the manager
                // reports it has stopped playing.
                if (_playedScreamer && !ScreamerManager.Instance.isPlaying)
                {
                    CompleteAction();
                }
                break;

            case AIAction.Teleport:
                // Detection is held at 0 for the whole wait, so nothing gathered during it carries
                // over.
                _playerDetection = 0;
                if (Time.time > _actionTime)
                {
                    _playerDetection = 0;
                    _hearingMeter = 0;
                    // Removing NoticedPlayer lets the next schedule choice fall back to collecting
                    // custards.
                    aiTags.Remove(AITags.NoticedPlayer);
                    CompleteAction();
                }
                break;

            case AIAction.LookAround:
                // Ends after the fixed 5 s set in StartAction and lets the agent move again.
                LookAtTarget(_lookAroundTarget);

                if (Time.time > _actionTime)
                {
                    _agent.isStopped = false;
                    CompleteAction();
                }
                break;
            case AIAction.StopMoving:
                break;
            case AIAction.SetupTrap:
                break;
        }
    }

    // Finds and sets the closest custard to the AI.
    void FindClosestCustard()
    {
        // Get all custards
        _custards = FindObjectsOfType<Custard>();

        // If there are no custards, do screamer.
        if (_custards.Length == 0)
        {
            // With no custards left the audio buses are paused, an ending screamer plays (which
            // one depends on whether the language setting equals "dg"), and the scene reload waits
            // for the screamer's end; _currentCustard is left unchanged.
            AudioSystem.soundBus.setPaused(true);
            AudioSystem.musicBus.setPaused(true);

            if (GameState.userSettings.language == "dg")
            {
                ScreamerManager.Instance.PlaySpecialScreamer(Screamer.SuperSecretEnding, false);
            }
            else
            {
                ScreamerManager.Instance.PlaySpecialScreamer(Screamer.TinkyFlash, false);
            }
            // Unsubscribed first, so that repeated calls leave one subscription and one scene load.
            ScreamerManager.Instance.ScreamerEnded -= Restart;
            ScreamerManager.Instance.ScreamerEnded += Restart;
            return;
        }

        // Sorting by squared distance gives the same order as by distance without square roots;
        // the nearest custard is taken.
        _custards = _custards.OrderBy(d => (d.transform.position - transform.position).sqrMagnitude).ToArray();
        _currentCustard = _custards[0];
    }

    // Restart the game.
    void Restart()
    {
        // Forget starts the async load without awaiting it; unsubscribing stops Restart from
        // running on later screamer ends.
        GameSceneManager.LoadScenesWithFade(GameLevel.MainlandVersus).Forget();
        ScreamerManager.Instance.ScreamerEnded -= Restart;
    }

    // Teleport the AI away
    void TeleportAway()
    {
        // Checkpoints are ordered by distance from the AI, not the player, and the nearest one at
        // least m_MinTeleportDistance away (40 by default) is used; if every checkpoint is closer,
        // the AI does not move.
        _checkpoints = _checkpoints.OrderBy(d => (d.transform.position - transform.position).sqrMagnitude).ToArray();

        for (int i = 0; i < _checkpoints.Length; i++)
        {
            if (Vector3.Distance(_checkpoints[i].transform.position, transform.position) >= m_MinTeleportDistance)
            {
                _agent.Warp(_checkpoints[i].transform.position);
                return;
            }
        }
    }

    // Returns the furthest checkpoint from the player.
    AICheckpoint FindFurthestCheckpoint()
    {
        // Picks the checkpoint with the largest squared distance from the player; the strict
        // comparison keeps the earlier of equal ones, and the initial value is returned when the
        // array is empty.
        AICheckpoint furthestCheckpoint = new AICheckpoint();
        float furthestDistance = 0;

        for (int i = 0; i < _checkpoints.Length; i++)
        {
            float sqrDistance = (Player.Instance.transform.position - _checkpoints[i].transform.position).sqrMagnitude;
            if (sqrDistance > furthestDistance)
            {
                furthestDistance = sqrDistance;
                furthestCheckpoint = _checkpoints[i];
            }
        }

        return furthestCheckpoint;
    }

    private void UpdateDetection()
    {
        float detectionPerFrame = 0;

        // The angle is measured off the eyes' forward axis, so 70 allows up to 70 degrees to each
        // side.
        if (_angleToPlayer <= m_DetectionAngle)
        {
            if (Physics.Raycast(m_Eyes.position, Player.Instance.CameraHolder.position - m_Eyes.position, out RaycastHit hit, m_DetectionDistance, m_DetectionMask))
            {
                // Sight counts only when the first collider hit on the detection mask within
                // m_DetectionDistance is the player's, so anything else on the mask blocks it.
                if (hit.collider == Player.Instance.Collider)
                {
                    // The default 1.2 fills the meter from 0 to 1 in about 0.83 s of unbroken
                    // sight.
                    detectionPerFrame += m_DetectionPerFrame * Time.deltaTime;
                }
            }
        }

        _playerDetection += detectionPerFrame;

        if (detectionPerFrame == 0)
        {
            // Without sight it decays at 1 / m_ForgetTime per second, so the default 5 empties a
            // full meter in 5 s.
            _playerDetection -= Time.deltaTime * (1 / m_ForgetTime);
        }

        _playerDetection = Mathf.Clamp01(_playerDetection);

        // The tag stays set until the Teleport action removes it, even if detection falls
        // afterward.
        if (_playerDetection >= 1 && !aiTags.HasFlag(AITags.NoticedPlayer))
        {
            aiTags.Add(AITags.NoticedPlayer);
        }
    }

    private void LookAtTarget(Transform target)
    {
        LookAtTarget(target.position);
    }

    private void LookAtTarget(Vector3 target)
    {
        Quaternion targetRotation = Quaternion.LookRotation(target - transform.position);
        // Slerp by m_TurnSpeed * deltaTime closes a fraction of the remaining turn each frame,
        // about 13% at 60 fps with the default 8, so turning slows as it nears the target.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, m_TurnSpeed * Time.deltaTime);
    }

    private void UpdateHearing(float importance)
    {
        // Noise importance goes straight into the detection meter; values above 1 are clamped in
        // the next UpdateDetection, which may then add NoticedPlayer.
        _playerDetection += importance;
    }

    public void Damage(DamageSource source, int amount = 1)
    {
        // With m_MaxHealth 3, the first two hits interrupt and mark the next attack as a hit, and
        // the third notifies the quest line with the hit count and disables the component.
        _currentHealth -= amount;

        if (_currentHealth <= 0)
        {
            FindObjectOfType<VersusQuestLine>().TinkyDied(_timesWasHit).Forget();
            enabled = false;
            return;
        }

        aiTags.Add(AITags.NoticedPlayer | AITags.GotDamaged);
        // Cross-fading to Movement cancels a pick-up animation in progress.
        _animator.CrossFade("Movement", 0.1f);

        // A hit while walking to a custard collects that custard and clears the reference.
        if (currentSchedule.ActionList[actionIndex] == AIAction.MoveToPoint && _currentCustard != null)
        {
            _currentCustard.Collect();
            _currentCustard = null;
        }

        Player.Instance.MotorController.RegenStamina();
        // Called whatever the action, so a hit ends even an action marked uninterruptible.
        CompleteAction();
    }
}
/// <summary>
/// Console command that applies one point of Player-sourced damage to the first CollectAI found in
/// the scene.
/// </summary>
internal static class VersusCommmands
{
    [SysaNex.Debugging.ConsoleMethod("damwhin", "")]
    public static void DamageWhinky()
    {
        GameObject.FindObjectOfType<CollectAI>().Damage(DamageSource.Player);
    }
}
