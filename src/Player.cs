/*
 * Holds the single active player and caches the components and camera that other scripts reach
 * through Player.Instance. Awake registers the instance and disables any earlier one. It then
 * finds the CinemachineBrain on the main camera, or spawns m_CameraPrefab if there is none, and
 * gathers components from this object and its children. Finally it resets the spawn timer,
 * restarts the health bar if one exists, begins analytics recording and selects a death clip.
 * FreezePlayer toggles movement, look and body visibility together.
 */
using UnityEngine;
using NaughtyAttributes;
using KinematicCharacterController;
using Cinemachine;

public class Player : MonoBehaviour
{
    public static Player Instance { get; private set; }
    /// <summary>
    /// Both shortcuts read Instance without a check, so they need a registered player.
    /// </summary>
    public static Vector3 CameraPosition => Instance.Camera.transform.position;
    public static Transform CameraTransform => Instance.Camera.transform;

    // .:: Constants ::.
    public const float PLAYER_CAM_HEIGHT = 1.66f;

    // .:: Serialized Fields ::.
    public GameObject m_CameraPrefab;

    /// <summary>
    /// Seconds since the last Awake, advanced with GameTime rather than Time.
    /// </summary>
    public static float timeSinceSpawn = 0;
    
    // .:: Properties ::.
    public GameObject gameObject { get; private set; }
    public Transform transform { get; private set; }
    public CapsuleCollider Capsule { get; private set; }
    public Collider Collider { get; private set; }
    public Rigidbody Rigidbody { get; private set; }
    public CinemachineBrain Brain { get; private set; }
    public Camera Camera { get; private set; }
    public Transform CameraHolder { get; private set; }
    public Animator Animator { get; private set; }
    public KinematicCharacterMotor Motor { get; private set; }
    public PlayerController MotorController { get; private set; }
    public PlayerLook Look { get; private set; }
    public PlayerBody Body { get; private set; }
    public PlayerHealth Health { get; private set; }
    public Inventory Inventory {get; private set; }
    public SysaNex.InteractionSystem Interaction {get; private set; }
    public ViewModifier ViewModifier {get; private set; }
    public CameraShaker CameraShaker {get; private set; }
    public LayerMask CameraOriginalLayers {get; private set; }

    public SysaNex.MoveModifierReciever MoveMods {get; private set;}
    
    private void Awake()
    {
        // Singleton handoff: the newer player wins and the previous player's object is
        // deactivated.
        if (Instance && Instance != this)
        {
            Debug.LogError("Another player already exists on scene, disabling previous!");
            Instance.gameObject.SetActive(false);
        }
        Instance = this;

        Brain = MainCamera.instance.GetComponent<CinemachineBrain>();

        if (Brain == null)
        {
            // A fallback camera is spawned at the player's position when the main camera has no
            // brain.
            GameObject camera = Instantiate(m_CameraPrefab, base.transform.position, Quaternion.identity);
            Brain = camera.GetComponent<CinemachineBrain>();
        }

        Camera = Brain.GetComponentInChildren<Camera>();
        gameObject = base.gameObject;
        transform = base.transform;
        Look = GetComponent<PlayerLook>();
        Body = GetComponent<PlayerBody>();
        Motor = GetComponent<KinematicCharacterMotor>();
        Health = GetComponent<PlayerHealth>();
        // Needs Look assigned first, since the holder comes from PlayerLook.
        CameraHolder = Look.m_CameraHolder;
        Capsule = GetComponent<CapsuleCollider>();
        Collider = GetComponent<Collider>();
        Animator = GetComponentInChildren<Animator>();
        Rigidbody = GetComponent<Rigidbody>();
        Inventory = GetComponent<Inventory>();
        ViewModifier = GetComponentInChildren<ViewModifier>();
        MotorController = GetComponent<PlayerController>();
        CameraShaker = GetComponent<CameraShaker>();
        Interaction = GetComponent<SysaNex.InteractionSystem>();
        MoveMods = GetComponent<SysaNex.MoveModifierReciever>();
        // Captures the camera's culling mask as it was at spawn.
        CameraOriginalLayers = Camera.cullingMask;

        timeSinceSpawn = 0;

        var htl = FindObjectOfType<HealthBarGUI>(false);
        if (htl)
        {
            htl.Restart();
        }
        GameAnalytics.BeginRecordingEvents();

        DeathScreenGUI.instance.SelectNextDeathClip();
    }
    private void OnEnable() 
    {
        InputManager.Instance.SetLayout(InputLayoutLayer.Gameplay, PlayerInputLayout.Gameplay);
    }

    private void Update() {
        timeSinceSpawn += GameTime.deltaTime;
    }

    private void OnDisable() 
    {
        
    }

    public void FreezePlayer(bool isFrozen, bool blockLook = true, bool hideBody = true)
    {
        MotorController.IsFreezed = isFrozen;
        // Unfreezing always shows the camera holder and bodies again; hideBody only matters when
        // freezing.
        if (hideBody || !isFrozen)
        {
            CameraHolder.gameObject.SetActive(!isFrozen);
            Body.m_BodyFirstPerson?.SetActive(!isFrozen);
            if (Body.m_BodyShadow != null)
                Body.m_BodyShadow.SetActive(!isFrozen);
        }

        // With blockLook false, look input stays enabled while frozen.
        if (blockLook)
        {
            Look.enabled = !isFrozen;
        }
    }

}
