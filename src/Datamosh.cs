/*
 * Camera image effect that blends each frame into a persistent texture through the Hidden/Datamosh
 * shader, with an FMOD snapshot playing while it is on. Enabling starts the snapshot at full
 * strength. Update then moves effectTransparency toward 1 when FadeOut is set, or toward 0
 * otherwise, and turns the component off once it is fully transparent unless fadeIn is set.
 * OnRenderImage keeps moshTexture alive across frames as the accumulated image and copies it to
 * the screen.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
public class Datamosh : MonoBehaviour
{
    private enum State
    {
        NotStarted,
        InProgress,
        End
    }

    private float effectTime;
    private EventInstance datamoshSnapshot;
    private CommandBuffer cmd;
    private bool start;
    private RenderTexture moshTexture;
    private RenderTexture moshIFrame;
    private Shader moshShader;
    private Material moshMaterial;
    /// <summary>
    /// 0 means full effect and 1 means gone; Opacity exposes the inverse.
    /// </summary>
    private float effectTransparency;
    private bool fadeOut;

    [System.NonSerialized]
    public bool fadeIn;
    [System.NonSerialized]
    public bool fastFade;

    public EventReference _datamoshSnapshotRef;
    public float noUpdateTime;
    public float _fadeOutTime;
    public float _fadeOutTimeFast;
    [Range(0f, 1f)]
    public float _speedTolerance;

    public bool FadeOut
    {
        get => fadeOut;
        set => fadeOut = value;
    }

    /// <summary>
    /// Effect strength, 1 at full and 0 faded out: the inverse of effectTransparency.
    /// </summary>
    public float Opacity
    {
        get => 1f - effectTransparency;
        // Clamped, so setting Opacity to 0.3 stores 0.7, and out-of-range values stop at 0 or 1.
        set => effectTransparency = Mathf.Clamp01(1f - value);
    }

    private void Awake()
    {
        cmd = new CommandBuffer { name = "Datamosh" };
        moshShader = Shader.Find("Hidden/Datamosh");
        moshMaterial = new Material(moshShader) { name = ".DataMoshMaterial", hideFlags = HideFlags.DontSave };
    }

    private void Update()
    {
        // When fully transparent with no fade-in pending, the component switches off, which runs
        // OnDisable and stops the snapshot.
        if (effectTransparency == 1f && !fadeIn)
        {
            enabled = false;
            return;
        }

        float fadeTime = fastFade ? _fadeOutTimeFast : _fadeOutTime;

        if (fadeOut)
        {
            if (datamoshSnapshot.isValid())
            {
                // The snapshot is stopped with its fade once fading out starts; later frames see
                // it as invalid and skip this block.
                datamoshSnapshot.stop(STOP_MODE.ALLOWFADEOUT);
                datamoshSnapshot.release();
                datamoshSnapshot = default;
            }
            // The rate is 1/fadeTime per second, so a fade time of 2 clears the effect in 2
            // seconds.
            effectTransparency += GameTime.deltaTime * (1f / fadeTime);
        }
        else
        {
            effectTransparency -= GameTime.deltaTime * (1f / fadeTime);
            if (effectTransparency <= 0f)
            {
                // Reaching full strength ends the fade-in request.
                fadeIn = false;
            }
        }

        effectTransparency = Mathf.Clamp01(effectTransparency);
    }

    private void OnDestroy()
    {
        Destroy(moshMaterial);
    }

    private void OnEnable()
    {
        Debug.Log("Enable datamosh");
        // Each enable restarts at full strength, with all fade flags reset and a new snapshot
        // instance.
        effectTransparency = 0f;
        fadeOut = false;
        fastFade = false;
        fadeIn = false;
        datamoshSnapshot = RuntimeManager.CreateInstance(_datamoshSnapshotRef);
        datamoshSnapshot.start();
    }

    private void OnDisable()
    {
        if (moshTexture)
        {
            // Destroying moshTexture makes the next render rebuild and reseed it.
            Destroy(moshTexture);
        }

        if (datamoshSnapshot.isValid())
        {
            datamoshSnapshot.stop(STOP_MODE.IMMEDIATE);
            datamoshSnapshot.release();
            datamoshSnapshot = default;
        }
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (GameTime.IsPaused)
        {
            return;
        }

        // Textures are created on first use or when the source size changes, and moshTexture is
        // seeded with the current frame.
        if (!moshTexture || moshTexture.width != source.width || moshTexture.height != source.height)
        {
            if (moshIFrame)
            {
                Destroy(moshIFrame);
            }
            if (moshTexture)
            {
                Destroy(moshTexture);
            }

            moshTexture = new RenderTexture(source.width, source.height, source.graphicsFormat, GraphicsFormat.None);
            moshIFrame = new RenderTexture(source.width, source.height, source.graphicsFormat, GraphicsFormat.None);
            Graphics.Blit(source, moshTexture);
        }

        cmd.Clear();

        // Until Time.time passes noUpdateTime, the accumulated image is not updated and the last
        // one is shown.
        if (Time.time > noUpdateTime)
        {
            int backgroundId = Shader.PropertyToID("_DatamoshBackground");

            // Keeps this frame in moshIFrame, which the shader reads as _I_FrameTexture.
            cmd.Blit(source, moshIFrame);
            cmd.GetTemporaryRT(backgroundId, moshTexture.descriptor);
            // The shader reads the last result from a temporary copy while writing moshTexture, so
            // the same texture is never both read and written in one blit.
            cmd.Blit(moshTexture, backgroundId);
            cmd.SetGlobalTexture("_FrameTexture", source);
            cmd.SetGlobalTexture("_I_FrameTexture", moshIFrame);
            // x runs from 0.45 to 1.45 with transparency (0.5 gives 0.95); z is the transparency
            // itself and w is the speed tolerance.
            cmd.SetGlobalVector("_Fade", new Vector4(Mathf.Lerp(0.45f, 1.45f, effectTransparency), effectTime, effectTransparency, _speedTolerance));
            cmd.Blit(backgroundId, moshTexture, moshMaterial, 0);
            cmd.ReleaseTemporaryRT(backgroundId);
        }

        // Always outputs the accumulated texture, whether or not it was updated this frame.
        cmd.Blit(moshTexture, destination);
        Graphics.ExecuteCommandBuffer(cmd);
    }
}
