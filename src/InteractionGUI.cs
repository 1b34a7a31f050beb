/*
 * Draws the interaction prompt: hint text revealed like a typewriter, a hold-progress slider, and
 * a crosshair that grows and fades in while something is targeted. Callers must call
 * ShowInteraction on every frame a target is aimed at. Each call pushes lastFrameCalled one frame
 * ahead, and when Update finds that no call came in time it resets the prompt to its hidden state.
 * The static methods reach the registered instance and do nothing before one is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SysaNex;

public class InteractionGUI : MonoBehaviour
{
    static InteractionGUI instance;
    public float WordAppearTime = 0.3f;
    public TMP_Text InteractionTMP;
    [Space(10)]
    public Slider HoldSlider;

    public Image Crosshair;
    public Vector2 InteractCrossSize = new Vector2(18, 20);
    [Range(0, 1)]
    public float ActiveCrosshairAlpha = 1f;
    public float AlphaFadeTime = 0.1f;

    public Color TextNormalColor = Color.white;
    public Color TextUnusableColor = new Color(1, 1, 1, 0.5f);
    string keyHint;
    float elapsedTime;
    int charAmount;
    bool isTyping;

    float targetCrossAlpha;
    Vector2 targetCrossSize;

    int lastFrameCalled;
    const string KEY_HINT = "[E] ";

    void OnEnable()
    {
        // An already registered instance that hasn't been destroyed keeps the slot; this one stays
        // enabled, but static calls never reach it.
        if (instance && instance != this)
        {
            Debug.LogWarning("Interation GUI already exists");
            return;
        }
        instance = this;
        HoldSlider.value = 0;
    }

    void OnDisable()
    {
    }

    public static void ShowInteraction(string text, IconStatus status)
    {
        if (!instance) return;
        instance.UpdateInteractionGUI(text, true, status);
    }

    public static void ShowInteractionHold(float progress)
    {
        if (!instance) return;
        instance.HoldSlider.gameObject.SetActive(true);
        instance.UpdateHoldGUI(progress);
    }

    void UpdateInteractionGUI(string newText, bool successfulHit, IconStatus status)
    {
        // A call on frame 10 stores 11, so if no call arrives on frame 11, Update hides the prompt
        // on frame 12.
        lastFrameCalled = GameTime.FrameCount + 1;

        if (successfulHit)
        {
            keyHint = status == IconStatus.Interactable ? KEY_HINT : "";
            targetCrossSize = InteractCrossSize;
            targetCrossAlpha = ActiveCrosshairAlpha;
            HoldSlider.gameObject.SetActive(true);
            InteractionTMP.color = (status == IconStatus.NonInteractable) ? TextUnusableColor : TextNormalColor;
            isTyping = true;
        }
        else
        {
            keyHint = "";
            InteractionTMP.color = TextNormalColor;
            elapsedTime = 0;
            isTyping = false;
            targetCrossSize = Vector2.zero;
            targetCrossAlpha = 0;
            HoldSlider.value = 0;
            HoldSlider.gameObject.SetActive(false);
            InteractionTMP.maxVisibleCharacters = 0;
        }

        InteractionTMP.text = keyHint + newText;
        charAmount = InteractionTMP.textInfo.characterCount;
    }

    void UpdateHoldGUI(float progress)
    {
        HoldSlider.maxValue = 1f;
        HoldSlider.value = progress;
    }

    void Update()
    {
        // The hide path stamps lastFrameCalled again, so while nothing is targeted the reset runs
        // every second frame.
        if(GameTime.FrameCount > lastFrameCalled) UpdateInteractionGUI("", false, IconStatus.None);

        LerpCrosshairToTarget();
        TextAppearAnimation();
    }

    void TextAppearAnimation()
    {
        if (isTyping)
        {
            elapsedTime += Time.deltaTime;
            // The whole string appears over WordAppearTime seconds whatever its length: with 0.3 s
            // and 20 characters, after 0.15 s floor(0.5 × 20) = 10 characters show.
            int amountChars = Mathf.Clamp(Mathf.FloorToInt(elapsedTime / WordAppearTime * charAmount), 0, charAmount);
            InteractionTMP.maxVisibleCharacters = amountChars;
            if (amountChars >= charAmount)
            {
                isTyping = false;
            }
        }
    }

    void LerpCrosshairToTarget()
    {
        Vector2 crossSize = Crosshair.rectTransform.sizeDelta;
        // Alpha and normalized size both move at 1/AlphaFadeTime per second, so with 0.1 a full
        // change from 0 to 1 takes about 0.1 s.
        float delta = Time.deltaTime * (1f / AlphaFadeTime);

        Color crossColor = Crosshair.color;
        float currAlpha = crossColor.a;
        float targetAlpha = targetCrossAlpha;
        if (targetAlpha != currAlpha)
        {
            float sgn = Mathf.Sign(targetAlpha - currAlpha);
            crossColor.a += sgn * delta;
            crossColor.a = Mathf.Clamp01(crossColor.a);
        }

        // Sizes are compared as 0–1 fractions of InteractCrossSize, so both axes change at the
        // same rate as the alpha.
        float crossSizeX = Mathf.InverseLerp(0f, InteractCrossSize.x, crossSize.x);
        float targetSizeX = Mathf.InverseLerp(0f, InteractCrossSize.x, targetCrossSize.x);

        if (targetSizeX != crossSizeX)
        {
            float sgn = Mathf.Sign(targetSizeX - crossSizeX);
            crossSizeX += sgn * delta;
            crossSize.x = Mathf.Lerp(0f, InteractCrossSize.x, crossSizeX);
        }

        float crossSizeY = Mathf.InverseLerp(0f, InteractCrossSize.y, crossSize.y);
        float targetSizeY = Mathf.InverseLerp(0f, InteractCrossSize.y, targetCrossSize.y);

        if (targetSizeY != crossSizeY)
        {
            float sgn = Mathf.Sign(targetSizeY - crossSizeY);
            crossSizeY += sgn * delta;
            crossSize.y = Mathf.Lerp(0f, InteractCrossSize.y, crossSizeY);
        }

        Crosshair.rectTransform.sizeDelta = crossSize;
        Crosshair.color = crossColor;
    }

}
