/*
 * Drives a NavMesh chaser that walks toward the player until it is close enough and passes the
 * in-view angle test. It then switches to an attack state, in which it warps around the player on
 * a short cooldown while screaming and draining stamina. Once stamina is empty a kill timer runs,
 * and the player dies when it exceeds _timeToKill, unless they first get _attackRadius away from
 * where the attack began; that drops the AI back to following and warps it behind them. Two
 * post-process volumes are faded between states by StaminaDrainEffect and by the kill timer, and
 * each collected custard raises the agent's speed.
 */
using STR;
using FMODUnity;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Timeline;
using UnityEngine.Rendering.PostProcessing;

public class ClassicAI : MonoBehaviour
{
    public enum AIStates
    {
        Follow,
        Attack,
    }

    [Header("Effects")]
    public EventReference _screamReference;
    public PostProcessVolume _healthDrainVolume;
    public PostProcessVolume _staminaDrainVolume;

    public float _speed = 3;
    public float _speedUpPerCustard = 0.25f;

    [Space(10)]
    public float _attackDelay = 0.5f;
    public float _attackDistance = 6;
    public float _attackRadius = 10;
    public float _timeToKill = 5;
    public float _staminaDrainTime = 2;
    /// <summary>
    /// In degrees; turned into radians for Mathf.Cos.
    /// </summary>
    public float _inViewAngle = 43;

    [Space(10)]
    public float _teleportDistance = 4;
    public float _onEscapeDistance = 10;
    /// <summary>
    /// Bounds in degrees for the random yaw applied to the player's forward direction when picking
    /// each teleport point; left or right is chosen with equal odds.
    /// </summary>
    public float _minTeleportAngle = 5;
    public float _maxTeleportAngle = 50;
    public float _teleportCooldown = 0.1f;

    private NavMeshAgent agent;
    private FMOD.Studio.EventInstance screamInstance;
    private AIStates currentState;

    /// <summary>
    /// Player position when the attack began; escaping means getting _attackRadius away from this
    /// point, not from the AI.
    /// </summary>
    private Vector3 attackOriginPoint;
    private float teleportTimer;
    private float killTimer;

    private bool startAttack;
    private float attackDelayTime;

    /// <summary>
    /// Elapsed time of the current stamina-volume fade; it and startWeightStamina are reset at each
    /// state switch so the new fade starts from whatever weight the volume has then.
    /// </summary>
    private float drainEffectTime;
    private float startWeightStamina;

    private bool isDrainingHP;
    private float startWeightHP;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        agent.speed = _speed;

        // The scream instance is created once and reused: started on each attack, stopped on
        // escape or disable, and released in OnDestroy.
        screamInstance = RuntimeManager.CreateInstance(_screamReference);
    }

    void OnEnable()
    {
        Custard.OnCollected += SpeedUp;
    }

    void OnDisable()
    {
        Custard.OnCollected -= SpeedUp;
        screamInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    void OnDestroy()
    {
        screamInstance.release();
    }

    void Update()
    {
        if (currentState == AIStates.Follow)
		{
            // The destination is reset every frame, so the path keeps up with a moving player.
            agent.SetDestination(Player.Instance.transform.position);
            StaminaDrainEffect(0, 1);

            Vector3 directionToPlayer = (Player.Instance.transform.position - transform.position).normalized;
            // directionToPlayer points from the AI to the player, so this dot is about -1 when the
            // player looks straight at the AI and about 1 when the player faces directly away;
            // with 43 degrees the threshold below is cos 43 ≈ 0.73.
            float dotProduct = Vector3.Dot(directionToPlayer, Player.Instance.transform.forward);

            // Attack distance and angle checks.
            if (Vector3.Distance(transform.position, Player.Instance.transform.position) <= _attackDistance && dotProduct <= Mathf.Cos(_inViewAngle * Mathf.Deg2Rad))
            {
                // The delay countdown only advances on frames where both checks pass; with the
                // default 0.5 s the attack begins after half a second of such frames.
                if (!startAttack)
                {
                    attackDelayTime = _attackDelay;
                    startAttack = true;
                }

                if (attackDelayTime > 0)
                {
                    attackDelayTime -= Time.deltaTime;
                }
                else
                {
                    // Targeting its own position halts path-following before the teleport loop
                    // takes over.
                    agent.SetDestination(transform.position);
                    // Zeroing the timer makes the first warp wait a full _teleportCooldown.
                    teleportTimer = 0;
                    attackOriginPoint = Player.Instance.transform.position;
                    currentState = AIStates.Attack;
                    screamInstance.start();

                    drainEffectTime = 0;
                    startWeightStamina = _staminaDrainVolume.weight;
                }
            }

        }
        else
        {
            Teleport();
            StaminaDrainEffect(1, _staminaDrainTime);

            // Drain stamina and try to kill player.
            Player.Instance.MotorController.UseStamina(GameTime.deltaTime / _staminaDrainTime);
            // Stamina is reduced above by 1 / _staminaDrainTime per second of GameTime (0.5 with
            // the default 2); only once it reaches zero does the kill timer run.
            if (Player.Instance.MotorController.Stamina <= 0)
            {
                killTimer += Time.deltaTime;

                if (killTimer > _timeToKill)
                {
                    Player.Instance.Health.Damage(DamageSource.Anything, 999);
                    // Disabling the component runs OnDisable, which unsubscribes from custard
                    // events and fades out the scream.
                    this.enabled = false;
                }

                if (!isDrainingHP)
                {
                    // The start weight is captured once per attack, so the lerp below runs from
                    // the weight the volume had when stamina ran out; e.g. start 0.2, _timeToKill
                    // 5, killTimer 2.5 gives 0.6.
                    startWeightHP = _healthDrainVolume.weight;
                    isDrainingHP = true;
                }

                _healthDrainVolume.weight = Mathf.Lerp(startWeightHP, 1, killTimer / _timeToKill);
            }


            // Change back to follow state.
            if (Vector3.Distance(Player.Instance.transform.position, attackOriginPoint) >= _attackRadius)
            {
                currentState = AIStates.Follow;

                screamInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

                drainEffectTime = 0;
                startWeightStamina = _staminaDrainVolume.weight;
                // The kill timer starts over for the next attack.
                killTimer = 0;
                isDrainingHP = false;

                // Looks for a NavMesh point within 10 units of a spot _onEscapeDistance behind the
                // player (area mask -1 takes all areas); if none is found the AI stays where it
                // is.
                if (NavMesh.SamplePosition(Player.Instance.transform.position - Player.Instance.transform.forward * _onEscapeDistance, out NavMeshHit navMeshHit, 10f, -1))
                {
                    agent.Warp(navMeshHit.position);
                }
            }
        }

        // Runs in both states, so the AI always faces the player, pitching with any height
        // difference.
        transform.rotation = Quaternion.LookRotation(Player.Instance.transform.position - transform.position);
    }

    private void Teleport()
	{
        teleportTimer += Time.deltaTime;

        // Moves the scream's 3D position to the AI every frame so the sound follows each warp.
        screamInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));

        // With the default 0.1 s cooldown the AI jumps about ten times a second.
        if (teleportTimer >= _teleportCooldown)
		{
            agent.Warp(GetTeleportPosition());
            teleportTimer = 0;
        }
    }

    private void SpeedUp(Custard custard)
	{
        // Adds to the agent's current speed, so gains stack: three custards at 0.25 each raise the
        // default 3 to 3.75, while _speed itself is unchanged.
        agent.speed += _speedUpPerCustard;
    }

    private void StaminaDrainEffect(float target, float duration)
	{
        // Once drainEffectTime reaches duration the weight is left alone until a state switch
        // resets it; e.g. start weight 1, target 0, duration 1, after 0.25 s the weight is 0.75.
        if (drainEffectTime < duration)
		{
            drainEffectTime += Time.deltaTime;
            float t = Mathf.Clamp01(drainEffectTime / duration);

            _staminaDrainVolume.weight = Mathf.Lerp(startWeightStamina, target, t);
		}
    }

    private Vector3 GetTeleportPosition()
	{
        // The integer Random.Range excludes its upper bound, so it returns -1 or 0, and
        // Mathf.Sign(0) is 1; the yaw therefore lands left or right of the player's facing with
        // equal odds, between 5 and 50 degrees by default.
        float randomValue = Random.Range(_minTeleportAngle, _maxTeleportAngle) * Mathf.Sign(Random.Range(-1, 1));
        Vector3 dir = Quaternion.AngleAxis(randomValue, Vector3.up) * Player.Instance.transform.forward;

        // The target lies _teleportDistance ahead of the player along the rotated direction, so
        // the AI reappears in front of the player rather than behind.
        Vector3 finalPosition = Player.Instance.transform.position + dir * _teleportDistance;

        // Make sure it's on the NavMesh.
        if (NavMesh.SamplePosition(finalPosition, out NavMeshHit navMeshHit, 10f, -1))
        {
            finalPosition = navMeshHit.position;
        }

        return finalPosition;
    }
}
