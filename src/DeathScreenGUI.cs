/*
 * Runs the death screen: a death sound whose timeline markers decide when the screen appears, a
 * background video, a jittering and restyled death text, a context-picked hint, and restart or
 * quit buttons. Show starts the sound and an async wait. The FMOD callback moves a shared stage
 * value as markers play; the wait then activates the object and plays the video, and Update
 * restyles the text after the later marker. init must run first, since it creates the sound
 * instance and the stage object that the callback, Update and the wait all share.
 */
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using FMODUnity;
using SysaNex;
using SysaNex.CoreAI;
using STR;
using System;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using AOT;

public class DeathScreenGUI : MonoBehaviour
{
    public static DeathScreenGUI instance;

    #region Animation

    [SerializeField] private float m_AnimDelay;
    [SerializeField] private float m_AnimTime;

    [Space]
    [SerializeField] private Graphic m_BackgroundImage;
    [SerializeField] private float m_ImageFadeStart;

    [Space]
    [SerializeField] private TMP_Text m_DeadText;
    [SerializeField] private Color m_DeadTextBegin;
    [SerializeField] private Color m_DeadTextEnd;

    [SerializeField] private float m_JumpAnimationTime;
    [SerializeField] private AnimationCurve m_JumpAnimationCurve;

    [Space]
    [SerializeField] private AnimationCurve m_CharacterSpacingEasing;
    [SerializeField] private float m_CharacterSpacingStart;
    [SerializeField] private float m_CharacterSpacing;
    [SerializeField] private float m_CharacterSpacingTarget;

    [SerializeField] private float m_JumpInterval;
    [SerializeField] private Vector2 m_JumpRadius;
    [SerializeField] private Vector2 m_JumpFontSizeRadius;

    [SerializeField] private TMP_Text[] m_AnimatedTextPieces;

    #endregion

    #region Audio

    [Space]
    [SerializeField] private EventReference m_DeathSound;

    #endregion

    #region Video

    [Space]
    [SerializeField] private VideoPlayer _player;
    [SerializeField] private VideoClip[] _clips;

    #endregion

    /// <summary>
    /// This object is shared with the static FMOD callback through a GCHandle passed as the event's
    /// user data.
    /// </summary>
    private class SoundInfo
	{
        public AnimStage stage;
    }

    /// <summary>
    /// The stage is Waiting until the BeginAnimation marker, ImageOn after it, and ImageOff after
    /// the ImageOff marker.
    /// </summary>
    private enum AnimStage
	{
        Waiting,
        ImageOn,
        ImageOff
    }

    /// <summary>
    /// The counter is static, so it counts across instances; init resets it so the first death
    /// after init gets a Damage hint.
    /// </summary>
    private static int firstHintCounter;

    private SoundInfo animInfo;
    private GCHandle infoHandle;
    private Vector3 deadTextDefaultPosition;
    private float deadTextDefaultSize;
    private EventInstance deathSound;
    private FMOD.Studio.EVENT_CALLBACK deathSoundCallback;
    private float animTime;
    private float imageTime;
    private float jumpingTime;
    private float nextJump;
    private float buttonsTime;
    private float spacingTime;
    private float normalSpacing;

    public void init()
	{
        animInfo = new SoundInfo();
        infoHandle = GCHandle.Alloc(animInfo, GCHandleType.Pinned);

        deathSound = RuntimeManager.CreateInstance(m_DeathSound);

        deathSound.setUserData((IntPtr)infoHandle);
        // The delegate is kept in a field so it stays reachable for as long as FMOD may call it.
        deathSoundCallback = new FMOD.Studio.EVENT_CALLBACK(DeathSoundEventCallback);
        deathSound.setCallback(deathSoundCallback, FMOD.Studio.EVENT_CALLBACK_TYPE.ALL);


        // This overwrites the serialized begin colour with the text's current colour, which
        // EnableAndPlayAnim restores on each showing.
        m_DeadTextBegin = m_DeadText.color;
        normalSpacing = m_DeadText.characterSpacing;

        firstHintCounter = 0;
    }

    /// <summary>
    /// The callback is static and marked for AOT so FMOD can call it natively; it acts only on
    /// timeline markers and returns OK for every callback type.
    /// </summary>
    [MonoPInvokeCallback(typeof(FMOD.Studio.EVENT_CALLBACK))]
    static FMOD.RESULT DeathSoundEventCallback(FMOD.Studio.EVENT_CALLBACK_TYPE type, IntPtr instancePtr, IntPtr parameterPtr)
    {
        FMOD.Studio.EventInstance instance = new FMOD.Studio.EventInstance(instancePtr);

        instance.getUserData(out IntPtr p);
        if (p != IntPtr.Zero)
        {
            if (type == FMOD.Studio.EVENT_CALLBACK_TYPE.TIMELINE_MARKER)
            { 
                var marker = (FMOD.Studio.TIMELINE_MARKER_PROPERTIES)Marshal.PtrToStructure(parameterPtr, typeof(FMOD.Studio.TIMELINE_MARKER_PROPERTIES));
                try
                {
                    GCHandle handle = GCHandle.FromIntPtr(p);
                    SoundInfo sound = (SoundInfo)handle.Target;

                    // BeginAnimation lets the screen appear, and ImageOff hides the background and
                    // starts the text restyling; any other marker name is ignored.
                    if ((string)marker.name == "BeginAnimation")
                    { 
                        sound.stage = AnimStage.ImageOn;
                    }
                    else if ((string)marker.name == "ImageOff")
                    {
                        sound.stage = AnimStage.ImageOff;
                    }
                }
                catch (System.Exception e)
                {
                    // Exceptions are logged here instead of passing back into FMOD's native code.
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        return FMOD.RESULT.OK;
    }

    private void Start()
    {
        deadTextDefaultPosition = m_DeadText.rectTransform.position;
        deadTextDefaultSize = m_DeadText.fontSize;
    }

	private void OnEnable()
	{
        // Pausing is blocked while the screen is active; OnDisable removes the same block.
        GameTime.AddPauseBlock();
    }
    
    private void OnDisable()
	{
        GameTime.RemovePauseBlock();
    }

	private void OnDestroy()
    {
        deathSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        deathSound.release();
        if (infoHandle.IsAllocated)
            infoHandle.Free();
    }

    static float easeOutCirc(float x)
    {
        return Mathf.Sqrt(1 - Mathf.Pow(x - 1, 2));
    }

    private void Update()
    {
        // These are applied every frame, so ambience and music stay silent while the screen is up.
        AudioSystem.environmentVolume *= 0;
        AudioSystem.MuteMusic();

        animTime += Time.deltaTime;

        if (animInfo.stage == AnimStage.ImageOff)
        {
            Color backgroundCol = m_BackgroundImage.color;
            backgroundCol.a = 0;
            m_BackgroundImage.color = backgroundCol;

            buttonsTime += Time.deltaTime;
            spacingTime += Time.deltaTime;

            // m_CharacterSpacing acts as a duration here; for example, start 0.5, duration 2 and
            // 1.5 s after ImageOff give 0.5 before easing.
            float tSpacing = Mathf.Clamp01((spacingTime - m_CharacterSpacingStart) / m_CharacterSpacing);
            tSpacing = m_CharacterSpacingEasing.Evaluate(tSpacing);

            m_DeadText.characterSpacing = Mathf.Lerp(normalSpacing, m_CharacterSpacingTarget, tSpacing);

            // This starts one second after ImageOff and completes two seconds later, eased by 1 -
            // (1 - t)^4, so t 0.5 becomes 0.9375.
            float t = Mathf.Clamp01((buttonsTime - 1) / 2);
            t = 1 - Mathf.Pow(1 - t, 4);

            SetDilation(t);
            m_DeadText.color = Color.Lerp(m_DeadTextBegin, m_DeadTextEnd, t);
        }

        jumpingTime += Time.deltaTime;

        if (Time.time > nextJump)
        {
            // Jitter strength follows the curve over m_JumpAnimationTime seconds counted from
            // EnableAndPlayAnim.
            float progress = jumpingTime / m_JumpAnimationTime;
            progress = Mathf.Clamp01(m_JumpAnimationCurve.Evaluate(progress));

            if (progress <= 0)
            {
                // Once the curve reaches zero, jumpingTime is pushed far past the animation
                // length, so later samples come from well beyond the curve's last key.
                jumpingTime += 100000000000.0f;
            }

            nextJump = Time.time + m_JumpInterval;

            Vector2 fontSizeRadii = m_JumpFontSizeRadius * progress;
            // Example: default size 40, radius (-4, 4) and progress 0.5 pick a size between 38 and
            // 42, then floor it.
            int fontSize = Mathf.FloorToInt(UnityEngine.Random.Range(deadTextDefaultSize + fontSizeRadii.x,
                                                                     deadTextDefaultSize + fontSizeRadii.y));

            m_DeadText.fontSize = fontSize;

            Vector3 newPosition = Vector3.zero;
            Vector2 radiusXY = m_JumpRadius * progress;
            newPosition.x += UnityEngine.Random.Range(-radiusXY.x, radiusXY.x);
            newPosition.y += UnityEngine.Random.Range(-radiusXY.y, radiusXY.y);
            m_DeadText.rectTransform.localPosition = newPosition;
        }
    }

    public void StopDeathSound()
    {
        if (deathSound.isValid())
        {
            deathSound.stop(STOP_MODE.ALLOWFADEOUT);
        }
    }

	public void SelectNextDeathClip()
	{
        _player.clip = _clips[UnityEngine.Random.Range(0, _clips.Length)];
        // Prepare loads the clip ahead of time for the later Play in WaitForShowAnimation.
        _player.Prepare();
    }

    private void EnableAndPlayAnim()
    {
        jumpingTime = 0;
        // Setting nextJump to 0 makes the first Update after showing jitter at once.
        nextJump = 0;
        animTime = 0;
        spacingTime = 0;
        buttonsTime = 0;

        animInfo.stage = AnimStage.Waiting;
        deathSound.start();

        SetDilation(0);
        m_DeadText.color = m_DeadTextBegin;
        m_DeadText.characterSpacing = normalSpacing;

        WaitForShowAnimation().Forget();
    }

    #region Hint logic

    [Serializable]
    public struct HintInfo
    {
        public ExcelElement element;
        public HintConditionFlags flags;
        public float probability;
        public bool nightmareOnly;
    }

    [Space]
    [SerializeField] private TMP_Text _hintText;

    //Warning: This could break if added casually in the inspector. It's not intented to be modified manually.
    [SerializeField] private HintInfo[] _hints;

    /// <summary>
    /// This collects, in array order, the indices of hints sharing at least one flag bit with
    /// flags; indices are stored as bytes, and the span needs room for every hint.
    /// </summary>
    void GetHintsWithFlags(Span<byte> selectedHintIndices, out int numSelectedIndices, HintConditionFlags flags)
    {
        numSelectedIndices = 0;
        for (int i = 0; i < _hints.Length; ++i)
        {
            if ((_hints[i].flags & flags) != 0)
            {
                selectedHintIndices[numSelectedIndices] = (byte)i;
                ++numSelectedIndices;
            }
        }
    }

    void SetBestHint()
    {
        GameLevel ineedtogohomeandmaybetestthisinbuild = GameState.gameplay.level;
        
        bool isNightmare = (GameLevelUtility.IsArcade(ineedtogohomeandmaybetestthisinbuild) ||
            ineedtogohomeandmaybetestthisinbuild == GameLevel.MainlandNightCollect);

        HintConditionFlags conditionFlags = 0;

        Span<byte> selectedHintIndices = stackalloc byte[_hints.Length];
        int numSelectedHints = 0;

        var events = GameAnalytics.AllEvents;
        // The scan runs newest to oldest: aggro events add LaaLaa or Po, and a death tagged Trap
        // replaces everything gathered so far with Trap and stops the scan. For example, events
        // [trap death, Po aggro] give Trap only.
        for (int i = events.Length - 1; i >= 0; --i)
        {
            ref GameAnalytics.GameEvent evt = ref events[i];

            if (evt.type == GameAnalyticEvent.PlayerDied && evt.CompareTag("Trap"))
            {
                conditionFlags = HintConditionFlags.Trap;
                break;
            }
            else if (evt.type == GameAnalyticEvent.AgroedLaaLaa)
            {
                conditionFlags |= HintConditionFlags.LaaLaa;
            }
            else if (evt.type == GameAnalyticEvent.AgroedPo)
            {
                conditionFlags |= HintConditionFlags.Po;
            }
        }

        {
            // Anger is added on top of any other flags when Tinky's chase anger is above 0.8 or it
            // is raging.
            if (Tinky.instance)
            {
                if (Tinky.instance.chaseAnger > 0.8f || Tinky.instance.state == TinkyState.Rage)
                {
                    conditionFlags |= HintConditionFlags.Anger;
                }
            }
        }

        // With no context, the first death since init asks for Damage hints; later deaths ask for
        // Normal, plus NightmareOnly on arcade levels and MainlandNightCollect.
        if (conditionFlags == 0)
        {
            conditionFlags = HintConditionFlags.Normal;

            if (firstHintCounter < 1)
            {
                conditionFlags = HintConditionFlags.Damage;
                ++firstHintCounter;
            }
            else if (GameLevelUtility.IsArcade(GameState.gameplay.level) || GameState.gameplay.level == GameLevel.MainlandNightCollect)
			{
                conditionFlags |= HintConditionFlags.NightmareOnly;
            }
        }

        GetHintsWithFlags(selectedHintIndices, out numSelectedHints, conditionFlags);

        // One matching hint is picked uniformly at random.
        int selectedElementIndex = UnityEngine.Random.Range(0, numSelectedHints);
        int hintIndex = selectedHintIndices[selectedElementIndex];
        _hintText.text = _hints[hintIndex].element.ReadLocalized();
    }

    #endregion

    private void SetDilation(float t)
    {
        // Had to go somee all this because otherwise the
        // material's instance would fail to set the value
        for (int i = 0; i < m_AnimatedTextPieces.Length; ++i)
        {
            m_AnimatedTextPieces[i].ForceMeshUpdate();

            Material mat = m_AnimatedTextPieces[i].fontMaterial;
            Color color = mat.GetColor("_UnderlayColor");

            color.a = t;
            mat.SetColor("_UnderlayColor", color);

            // Underlay alpha and face dilation move together: t 0 gives dilation -2, t 0.5 gives
            // -1, and t 1 gives 0.
            mat.SetFloat("_FaceDilate", t * 2 - 2);
        }
    }

    #region Scene Calls

    public static void Hide()
    {
        if (instance)
        {
            instance.gameObject.SetActive(false);
            // This sets the DeathScreen input layer to Invalid, the counterpart of the UI layout
            // set in Show.
            InputManager.Instance.SetLayout(InputLayoutLayer.DeathScreen, PlayerInputLayout.Invalid);
        }
    }

    public static void Show()
    {
        // Show does not activate the object; WaitForShowAnimation does that once the
        // BeginAnimation marker arrives, so the screen appears in step with the sound.
        if (instance)
        {
            foreach (var button in instance.GetComponentsInChildren<Button>())
            {
                button.interactable = true;
            }

            InputManager.Instance.SetLayout(InputLayoutLayer.DeathScreen, PlayerInputLayout.UI);
            instance.EnableAndPlayAnim();
        }
        else
        {
            Debug.LogError("Death screen insteance is missing!");
        }
    }

    #region Scene buttons

    public void evt_Restart()
    {
        RestartRoutine().Forget();
    }

    private async UniTask RestartRoutine()
    {
        // The currently open scenes reload with a fade, and the screen is hidden one second later.
        GameSceneManager.LoadScenesWithFade(GameSceneManager.GetOpenedScenes(), SceneLoadFlags.None).Forget();
        await UniTask.Delay(TimeSpan.FromSeconds(1.0));
        Hide();
    }

    public void evt_Quit()
    {
        QuitRoutine().Forget();
    }

    private async UniTask QuitRoutine()
    {
        // In arcade runs, the quest's report is saved and the menu is set to open score counting
        // before the menu loads.
        var quest = FindObjectOfType<ArcadeQuest>();
        if (quest)
        {
            GameState.lastArcadeReport = quest.FillOutReport();
            GameState.menuDestination = MenuDestination.ArcadeScoreCounting;
        }
        GameSceneManager.LoadScenesWithFade(GameLevel.Menu).Forget();
        await UniTask.Delay(TimeSpan.FromSeconds(1.0));
        Hide();
    }

    #endregion

    private async UniTask WaitForShowAnimation()
    {
        SetBestHint();

        // This polls once per frame until the callback moves the stage off Waiting.
        while (animInfo.stage == AnimStage.Waiting)
        {
            await UniTask.Yield();
        }

        AudioSystem.environmentVolume *= 0;
        AudioSystem.MuteMusic();

        gameObject.SetActive(true);
        _player.Play();

        // Background should show
        Color bColor = m_BackgroundImage.color;
        bColor.a = 1;
        m_BackgroundImage.color = bColor;
    }

    #endregion
}
