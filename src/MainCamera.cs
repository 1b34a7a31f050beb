/*
 * Keeps one persistent main camera and rebuilds its culling mask and clear flags every LateUpdate
 * from mode flags that other scripts raise through EnableMode. The flags are cleared at the end of
 * each LateUpdate, so a mode stays on only while some caller keeps requesting it every frame.
 */
using cherrydev;
using Drawing;
using STR;
using UnityEngine;
using UnityEngine.Serialization;

public class MainCamera : MonoBehaviour
{
    public static MainCamera instance;
    public static Transform Transform => instance.transform;

    public static Camera Camera => instance.camera;

    public static Datamosh Datamosh;

    private CameraCullingFlag currentFlags;
    private CameraClearFlags normalClear;
    private LayerMask normalMask;

    public LayerMask _nvCameraLayers;
    public LayerMask _nvCameraExcludeLayers;

    [Space] public LayerMask _versusAbilityOverride;

    [Space] public LayerMask _tinkyTeleportOverride;
    public CameraClearFlags _tinkyTeleportClear = CameraClearFlags.Color;

    private Camera camera;
    private void Awake()
    {
        // A second instance disables its own object and returns before touching the static fields,
        // so the first camera stays in use.
        if (instance && this != instance)
        {
            Debug.LogWarning("Main camera already exists, disabling " + this, this);
            gameObject.SetActive(false);
            return;
        }

        instance = this;

        Datamosh = instance.GetComponentInChildren<Datamosh>();
        camera = instance.GetComponentInChildren<Camera>();
        normalMask = (LayerMask) camera.cullingMask;
        normalClear = camera.clearFlags;
        // DontDestroyOnLoad applies only to root objects, hence the detach.
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
    }

    void LateUpdate()
    {
        camera.depthTextureMode |= DepthTextureMode.MotionVectors;

        // Each frame starts from the mask and clear flags captured in Awake. Later checks
        // overwrite earlier ones, so with NVCamera and TinkySpookyTeleport both set, the teleport
        // mask wins.
        LayerMask mask = normalMask;
        CameraClearFlags clear = normalClear;

        if ((currentFlags & CameraCullingFlag.NVCamera) != 0)
        {
            mask |= _nvCameraLayers;
            mask &= ~_nvCameraExcludeLayers;
        }

        if ((currentFlags & CameraCullingFlag.VersusAbilityEnabled) != 0)
        {
            mask = _versusAbilityOverride;
            clear = CameraClearFlags.Color;
        }

        if ((currentFlags & CameraCullingFlag.TinkySpookyTeleport) != 0)
        {
            mask = _tinkyTeleportOverride;
            clear = _tinkyTeleportClear;
        }

        camera.cullingMask = mask;
        camera.clearFlags = clear;
        
        // Flags raised after this point in a frame carry over to the next LateUpdate.
        currentFlags = CameraCullingFlag.Normal;
    }

    public static void EnableMode(CameraCullingFlag flags)
    {
        if (instance)
        {
            instance.currentFlags |= flags;
        }
    }
}
