/*
 * Plays footstep sounds through FMOD for either the player or an AI character, chosen at Start by
 * whether a NavMeshAgent is present. Each frame the matching step routine accumulates distance
 * from the current speed. Once that distance passes m_DistanceBetweenSteps, it resets and picks a
 * surface: a fixed value in water, otherwise a downward raycast mapped through the surface table,
 * or through the dominant terrain layer when the ray hits terrain. PlaySound then starts a new
 * event instance with that surface and a 2D flag, replacing the previous instance. Player steps
 * also alert nearby enemies.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using FMOD;
using UnityEngine.AI;
using SysaNex.CoreAI;

public class FootstepSystem : MonoBehaviour
{
    /// <summary>
    /// Surface value returned when a hit collider's material or terrain layer matches no entry in
    /// m_SurfacesObject.
    /// </summary>
    public Sounds            m_DefaultSoundID;

    public FootstepSurfaces   m_SurfacesObject;
    public EventReference     m_FootstepSounds;

    public float              m_DistanceBetweenSteps;

    public LayerMask          m_LayerMask;

    [Space(10)]
    public bool               IsInWater;

    /// <summary>
    /// The most recent step's event, released when the next step replaces it and stopped on
    /// destroy.
    /// </summary>
    EventInstance             currentInstance;

    TerrainChecker            terrainChecker;
    PlayerAudioModule         audioEmitter;
    
    NavMeshAgent              navMeshAgent;
    NavigationAgent           agent;

    string                    currentLayer;

    float                     stepProgress;
    /// <summary>
    /// Last surface matched from the table, reused when the raycast hits nothing; a default result
    /// is not stored here.
    /// </summary>
    int                       oldSurface;
    public bool               isAi;
    public int                lastFrameDidStep;
    public bool               isSilent;

    void Start()
    {
        // Unity objects convert to bool, so this assigns and tests in one step; any NavMeshAgent
        // makes this an AI.
        if (navMeshAgent = GetComponent<NavMeshAgent>())
        {
            isAi = true;
        }
        agent = GetComponent<NavigationAgent>();

        terrainChecker = new TerrainChecker();

        if (!isAi)
        {
            audioEmitter = GetComponent<PlayerAudioModule>();
        }
    }

    void OnDestroy()
    {
        currentInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        currentInstance.release();
    }

    void Update()
    {
        if (isAi) { AiFootsteps(); return; }

        PlayerFootsteps();
    }

    int CheckSurface()
    {
        // Casts 3 units down against m_LayerMask; on a miss the previous surface is returned.
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 3f, m_LayerMask))
        {
            if (hit.collider.sharedMaterial != m_SurfacesObject.m_TerrainMaterial)
            {
                for (int i = 0; i < m_SurfacesObject.m_Surfaces.Length; i++)
                {
                    if (hit.collider.sharedMaterial == m_SurfacesObject.m_Surfaces[i].m_SurfaceMaterial)
                    {
                        oldSurface = (int)m_SurfacesObject.m_Surfaces[i].m_Sound;
                        return (int)m_SurfacesObject.m_Surfaces[i].m_Sound;
                    }
                }

                return (int)m_DefaultSoundID;
            }
            else
            {
                Terrain t = hit.transform.GetComponent<Terrain>();

                if (terrainChecker != null && currentLayer != terrainChecker.GetLayerName(transform.position, t))
                {
                    currentLayer = terrainChecker.GetLayerName(transform.position, t);
                }

                for (int i = 0; i < m_SurfacesObject.m_TerrainSurfaces.Length; i++)
                {
                    if (currentLayer == m_SurfacesObject.m_TerrainSurfaces[i].m_LayerName)
                    {
                        oldSurface = (int)m_SurfacesObject.m_TerrainSurfaces[i].m_Sound;
                        return (int)m_SurfacesObject.m_TerrainSurfaces[i].m_Sound;
                    }
                }

                return (int)m_DefaultSoundID;
            }
        }

        return oldSurface;
    }
    void PlaySound(int soundID, bool is2D)
    {
        EventDescription eventDescription = RuntimeManager.GetEventDescription(m_FootstepSounds);
        eventDescription.unloadSampleData();
        eventDescription.loadSampleData();

        EventInstance instance = RuntimeManager.CreateInstance(m_FootstepSounds);

        // The previous instance is released before its handle is overwritten, so FMOD can free it
        // once it finishes playing.
        currentInstance.release();
        currentInstance = instance;

        currentInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));

        currentInstance.setParameterByName("Is2D", is2D ? 1 : 0);
        currentInstance.setParameterByName("Surface", soundID);

        currentInstance.start();

        lastFrameDidStep = Time.frameCount;
    }

    void PlayerFootsteps()
    {
        float velocity = Player.Instance.Motor.Velocity.magnitude;
        if (velocity == 0)
            stepProgress = 0;
        if (Player.Instance.Motor.GroundingStatus.HasAnyGround)
        {
            // stepProgress counts distance: at 4 units/s and a step distance of 2, a step fires
            // every 0.5 seconds, and only while grounded.
            stepProgress += velocity * Time.deltaTime;

            if (stepProgress >= m_DistanceBetweenSteps)
            {
                stepProgress = 0;

                if (!isSilent)
                {
                    audioEmitter.EmitAudio();
                }

                if (IsInWater)
                {
                    PlaySound(1, true);
                }
                else
                {
                    if (CheckSurface() >= 0)
                        PlaySound(CheckSurface(), true);
                }
            }
        }
    }

    void AiFootsteps()
    {
        // Prefers the NavigationAgent motor's velocity and falls back to the NavMeshAgent's when
        // no NavigationAgent exists.
        float velocity = agent ? agent.Motor.BaseVelocity.magnitude : navMeshAgent.velocity.magnitude;
        if (velocity == 0)
            stepProgress = 0;
        // Unlike the player, the AI accumulates distance without a grounding check, and its steps
        // play with Is2D set to 0.
        stepProgress += velocity * Time.deltaTime;

        if (stepProgress >= m_DistanceBetweenSteps)
        {
            stepProgress = 0;

            if (IsInWater)
            {
                PlaySound(1, false);
            }
            else
            {
                if (CheckSurface() >= 0)
                    PlaySound(CheckSurface(), false);
            }
        }

    }

    
}
