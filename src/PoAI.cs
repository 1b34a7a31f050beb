/*
 * Drives a single hidden figure whose agro rises while the player stays inside a threat trigger
 * and decays after a delay once they leave. Update feeds agro into two modes. While Calm,
 * PoEffects layers footsteps, stalking eyes and laughs as agro passes a quarter, a half and three
 * quarters of m_MaxAgro. At the maximum it screams once, switches to Angry, shows its full body
 * and teleports. While Angry it jumps beside the edge of the player's view when they turn toward
 * it or touch it, and once agro drains back to zero it is hidden and returns to Calm.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using FMODUnity;
using FMOD.Studio;

public class PoAi : MonoBehaviour
{
    /// <summary>
    /// Used as bit flags in currentPhase, so several effects can run at once; Everything has every
    /// bit set.
    /// </summary>
    [Flags]
    public enum PoPhases
    {
        None = 0,
        Everything = -1,
        Footsteps = 1,
        Eyes = 2,
        Laughs = 4
    }

    public enum PoStates
    {
        Calm,
        Angry
    }

    public static PoAi Instance;

    /* --PARAMETERS-- */

    [Header("Agression")]
    public float m_MaxAgro = 10.0f;
    /// <summary>
    /// Agro lost per second once the player is out of the trigger and the unwind delay has passed;
    /// with a max of 10 and a rate of 3, a full bar drains in about 3.3 s.
    /// </summary>
    public float m_UnAgroRate = 3.0f;
    /// <summary>
    /// Seconds after the last frame at maximum agro before decay may start.
    /// </summary>
    public float m_UnwindDelay = 3.0f;
    /// <summary>
    /// Agro gained per second while isAgro is set, and PoThreatTrigger overwrites it on entry; with
    /// a max of 10 and a value of 1.0, the bar fills in 10 s.
    /// </summary>
    public float m_AgroModifier = 1.0f;
    public AnimationClip[] m_RegularPoses;
    public AnimationClip m_SpecialPose;

    [Header("Angry")]
    public float m_TeleportDistance = 2.0f;
    /// <summary>
    /// Distance at which touching the body while Angry plays the screamer and forces a teleport.
    /// </summary>
    public float m_TouchDistance = 1.0f;
    /// <summary>
    /// Extra degrees added past the horizontal field of view when choosing a teleport direction.
    /// </summary>
    public float m_TeleportAngleDelta = 5.0f;
    /// <summary>
    /// Half-angle in degrees of the cone around the player's forward inside which Po counts as
    /// looked at while Angry.
    /// </summary>
    public float m_TeleportAngle = 43.0f;

    [Header("Stalking")]
    [Range(0, 360)]
    public float m_StalkAngle = 120.0f;
    [Tooltip("X - min, Y - max")]
    public Vector2 m_StalkDistance = new Vector2(3.0f, 10.0f);
    public float m_DistanceDelta = 3.0f;
    public float m_TurnSpeed = 3.0f;

    [Space(10.0f)]

    public Vector2 m_TimeBetweenLaughs = new Vector2(1.0f, 4.0f);
    public Vector2 m_TimeBetweenSteps = new Vector2(1.7f, 2.3f);

    [Header("Sounds")]
    public EventReference m_FootstepSounds;
    public EventReference m_LaughingSounds;

    [Header("Materials")]
    public Material EyesMaterial;
    public Material FullMaterial;
    public UnityEngine.Rendering.PostProcessing.PostProcessVolume PostProcessingVolume;

    [Space(10.0f)]

    /* --VARIABLES-- */
    public bool isAgro;
    PoStates currentState;
    PoPhases currentPhase;
    EventInstance currentInstance;
    float distanceToPlayer;
    /// <summary>
    /// Time.time value before which agro may not decay.
    /// </summary>
    float unwindDelay;
    float currentAgro;
    /// <summary>
    /// Guards the one-off scream and Angry switch at max agro; it is cleared when agro returns to
    /// zero.
    /// </summary>
    bool hasScreamed;
    float stepTimer;
    float laughTimer;

    private Renderer meshRenderer;
    private Animator animator;


    void Start()
    {
        // Makes PoAi a singleton
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;

        animator = GetComponent<Animator>();
        meshRenderer = GetComponentInChildren<Renderer>();

        // Po starts invisible with no post-processing and is shown only by the Eyes phase or by
        // turning Angry.
        meshRenderer.enabled = false;
        PostProcessingVolume.weight = 0.0f;
    }

    void Update()
    {
        if (currentState == PoStates.Calm)
            PoEffects();
        else
        {
            // The dot of the unit direction from player to Po with the player's forward reaches
            // the cosine of m_TeleportAngle when Po lies inside that cone; at 43 degrees the
            // threshold is about 0.73. The mouse check makes it jump only while the player is
            // turning, not while they stand still facing it.
            if (Vector3.Dot((transform.position - Player.Instance.transform.position).normalized,
                Player.Instance.transform.forward) >= Mathf.Cos(m_TeleportAngle * Mathf.Deg2Rad))
            {
                if (InputManager.Instance.GetMouseData().magnitude >= 0.1f)
                    PoTeleport();
            }

            // Touching the body plays the agro screamer and moves it away again.
            if (Vector3.Distance(Player.Instance.transform.position, transform.position) <= m_TouchDistance)
            {
                ScreamerManager.Instance.PlaySpecialScreamer(Screamer.PoAgro, false, 0);
                PoTeleport();
            }
        }

        // Decay runs only outside the trigger, past the unwind delay and above zero. Outside the
        // trigger but still within the delay, agro holds steady because neither branch runs.
        if (!isAgro && Time.time > unwindDelay && currentAgro > 0.0f)
        {
            currentAgro -= Time.deltaTime * m_UnAgroRate;

            if (currentAgro <= 0.0f)
            {
                // The closing screamer variant plays only if the Angry scream happened in this
                // cycle.
                if (hasScreamed)
                    ScreamerManager.Instance.PlaySpecialScreamer(Screamer.PoAgro, false, 2);

                meshRenderer.enabled = false;
                PostProcessingVolume.weight = 0.0f;

                currentPhase = PoPhases.None;
                currentState = PoStates.Calm;
                hasScreamed = false;
            }
        }
        else if (isAgro)
            currentAgro += Time.deltaTime * m_AgroModifier;

        // This block runs on every frame agro stays at maximum, so the unwind delay keeps being
        // pushed forward and the noise event can fire each frame; only the scream part is guarded
        // by hasScreamed.
        if (currentAgro >= m_MaxAgro)
        {
            currentAgro = m_MaxAgro;
            // unwindDelay gets Time.time plus the delay.
            unwindDelay = Time.time + m_UnwindDelay;
            // Noise is reported only when the player is within 8 units of the CollectAI instance.
            if (Vector3.Distance(Player.Instance.transform.position, CollectAI.Instance.transform.position) <= 8.0f)
                AudioActions.PlayerMadeNoise?.Invoke(1);

            if (!hasScreamed)
            {
                ScreamerManager.Instance.PlaySpecialScreamer(Screamer.PoAgro, false, 1);

                // Phase flags are cleared so the Calm effects start again from nothing if agro
                // later drains.
                currentPhase = PoPhases.None;
                currentState = PoStates.Angry;

                PostProcessingVolume.weight = 1.0f;
                meshRenderer.material = FullMaterial;
                meshRenderer.enabled = true;

                hasScreamed = true;
                PoTeleport();
            }
        }
    }

    /// <summary>
    /// Picks a spot just outside the player's view on the side they are turning toward, or straight
    /// ahead when the mouse is still. Example: a vertical FOV of 60 at 16:9 gives about 91.5
    /// degrees horizontal; adding a delta of 5 rotates forward 96.5 degrees right for a positive
    /// mouse x, and the point sits m_TeleportDistance out. The point snaps to the nearest NavMesh
    /// position within 10 units if one exists; otherwise the raw point is returned.
    /// </summary>
    Vector3 GetOutOfViewPosition()
    {
        Vector2 mousePosition = InputManager.Instance.GetMouseData();
        float FOV = Camera.VerticalToHorizontalFieldOfView(Player.Instance.Camera.fieldOfView, Player.Instance.Camera.aspect);

        Vector3 direction;

        if (mousePosition.magnitude > 0.01f)
            direction = Quaternion.AngleAxis((FOV + m_TeleportAngleDelta) * Mathf.Sign(mousePosition.x), Vector3.up) * Player.Instance.transform.forward;
        else
            direction = Player.Instance.transform.forward;

        Vector3 retVal = Player.Instance.transform.position + direction * m_TeleportDistance;

        NavMeshHit hit;
        if (NavMesh.SamplePosition(retVal, out hit, 10.0f, NavMesh.AllAreas))
            retVal = hit.position;

        return retVal;
    }
    /// <summary>
    /// Also caches distanceToPlayer, which the stalking check in PoEffects reads right after, so
    /// this must run before that check.
    /// </summary>
    void PoTransparency()
    {
        Color newMat = meshRenderer.material.color;
        distanceToPlayer = Vector3.Distance(transform.position, Player.Instance.transform.position);
        newMat.a = Mathf.Clamp01(distanceToPlayer - m_StalkDistance.x / (m_StalkDistance.y - 5.0f) - m_StalkDistance.x);
        meshRenderer.material.color = newMat;
    }
    void PoTeleport()
    {
        // The int Range excludes its upper bound, so this is one chance in 9999 per teleport.
        if (UnityEngine.Random.Range(1, 10000) == 3) // Should be extremely rare
            animator.Play(m_SpecialPose.name);
        else
        {
            // Needs at least one regular pose, because an empty array leaves no valid index.
            int animID = UnityEngine.Random.Range(0, m_RegularPoses.Length);
            animator.Play(m_RegularPoses[animID].name);
        }

        transform.position = GetOutOfViewPosition();
        transform.rotation = Quaternion.LookRotation(Player.Instance.transform.position - transform.position);
    }

    // Effects to make you feel creepy!
    void PoEffects()
    {
        if (hasScreamed)
        {
            // Calm effects stay off for the rest of an agro cycle once Po has screamed.
            currentPhase = PoPhases.None;
            return;
        }

        // Thresholds
        if (currentAgro >= m_MaxAgro * 0.25f && (currentPhase & PoPhases.Footsteps) == 0)
        {
            // Each flag is set once per cycle when its threshold is crossed and stays set if agro
            // falls back below it; with a max of 10 the thresholds are 2.5, 5 and 7.5. Entering a
            // phase primes its timer, so the first sound waits a random interval.
            currentPhase |= PoPhases.Footsteps;
            stepTimer = UnityEngine.Random.Range(m_TimeBetweenSteps.x, m_TimeBetweenSteps.y);
        }

        if (currentAgro >= m_MaxAgro * 0.5f && (currentPhase & PoPhases.Eyes) == 0)
        {
            currentPhase |= PoPhases.Eyes;
            // Swaps to the eyes-only material and shows the mesh.
            meshRenderer.material = EyesMaterial;
            meshRenderer.enabled = true;
        }

        if (currentAgro >= m_MaxAgro * 0.75f && (currentPhase & PoPhases.Laughs) == 0)
        {
            currentPhase |= PoPhases.Laughs;
            laughTimer = UnityEngine.Random.Range(m_TimeBetweenLaughs.x, m_TimeBetweenLaughs.y);
        }

        // Effect updates
        if ((currentPhase & PoPhases.Footsteps) != 0)
        {
            stepTimer -= Time.deltaTime;
            if (stepTimer <= 0.0f)
            {
                PlaySound(m_FootstepSounds, GetRandomPointAroundPlayer());
                stepTimer = UnityEngine.Random.Range(m_TimeBetweenSteps.x, m_TimeBetweenSteps.y);
            }
        }

        if ((currentPhase & PoPhases.Eyes) != 0)
        {
            Quaternion lookRotation = Quaternion.LookRotation(Player.Instance.transform.position - transform.position);
            // Slerp by m_TurnSpeed times frame time eases the rotation toward the player instead
            // of snapping it.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, m_TurnSpeed * Time.deltaTime);

            PoTransparency();

            // Outside the band, the eyes move to a NavMesh point m_StalkDistance.y away, opposite
            // a direction rotated up to m_StalkAngle either side of the player's forward. A
            // 0-degree draw puts them directly behind the player at 10 units, and if sampling
            // fails the position is left as is.
            if (distanceToPlayer <= m_StalkDistance.x ||
                distanceToPlayer > m_StalkDistance.y + m_DistanceDelta)
            {
                Vector3 direction = Quaternion.AngleAxis(UnityEngine.Random.Range(-m_StalkAngle, m_StalkAngle), Vector3.up) * Player.Instance.transform.forward;
                NavMeshHit hit;
                if (NavMesh.SamplePosition(Player.Instance.transform.position - direction * m_StalkDistance.y, out hit, 10.0f, NavMesh.AllAreas))
                    transform.position = hit.position;
            }
        }

        if ((currentPhase & PoPhases.Laughs) != 0)
        {
            laughTimer -= Time.deltaTime;
            if(laughTimer <= 0.0f)
            {
                PlaySound(m_LaughingSounds, GetRandomPointAroundPlayer());
                laughTimer = UnityEngine.Random.Range(m_TimeBetweenLaughs.x, m_TimeBetweenLaughs.y);
            }
        }
    }
    Vector3 GetRandomPointAroundPlayer()
    {
        // Both Range calls use the int overload, so angles are whole degrees from 0 to 358 and
        // distances are whole units from 3 to 7; the point is not snapped to the NavMesh.
        float angle = UnityEngine.Random.Range(0, 359);
        float distance = UnityEngine.Random.Range(3, 8);

        Vector3 direction = Quaternion.AngleAxis(angle, Vector3.up) * Player.Instance.transform.forward;
        Vector3 retVal = Player.Instance.transform.position - direction * distance;

        return retVal;
    }
    void PlaySound(EventReference soundToPlay, Vector3 soundOrigin)
    {
        // Sample data is unloaded and loaded again before each play.
        RuntimeManager.GetEventDescription(soundToPlay).unloadSampleData();
        RuntimeManager.GetEventDescription(soundToPlay).loadSampleData();

        EventInstance soundInstance = RuntimeManager.CreateInstance(soundToPlay);
        // Only the last instance is kept. Each instance is released once started and frees itself when it stops.
        currentInstance = soundInstance;
        soundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(soundOrigin));
        soundInstance.start();
        soundInstance.release();
    }
}
