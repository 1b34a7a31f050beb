/*
 * Shows one on-screen prompt that stays up only while gameplay code keeps asking for it through
 * the static Show. Update turns the latest request into a blinking CanvasGroup alpha. It also adds
 * a periodic random jitter and font growth, both scaled by the shake amount, and refreshes the
 * localized label.
 */
using TMPro;
using UnityEngine;
using STR;

public class ButtonPressGUI : MonoBehaviour
{
    public static ButtonPressGUI instance;
    TMP_Text text;
    public enum Promt
    {
        Space,
        Ctrl,
        GetAway,
        TurnAround
    }
    /// <summary>
    /// Show stores the next frame number here, so the prompt stays visible for the requesting frame
    /// and the one after, then hides unless Show is called again.
    /// </summary>
    int lastFrameRequestedGUI;
    float showAlpha;
    float breakoutProgress;
    Promt lastPromt;
    float fontSize;
    [Space]
    public float _animationSpeed = 1;
    public FloatRange _alphaRange = (FloatRange)(0.5f, 1f);
    /// <summary>
    /// Show overrides this, and Update puts it back to 1 after each use, so a custom speed lasts
    /// only while callers keep passing it.
    /// </summary>
    float blinkingSpeed = 1;
    [Space]
    public float _fontMultiplier = 2;

    void Awake()
    {
        // A second instance only logs and keeps its fields unset, so only the first one reacts to
        // Show.
        if (instance)
        {
            Debug.LogWarning("Fix the damn execution order, Trap GUI already exists!");
        }
        else
        {
            instance = this;
            text = GetComponent<TMP_Text>();
            fontSize = text.fontSize;
        }
    }

    public CanvasGroup _group;

    public float _appearSpeed;
    [Space]
    public float _jumpingInterval;
    public Vector2 _jumpingRange;
    public AnimationCurve _jumpingProgressCurve;

    float nextJump;

    private void Update()
    {
        if (GameTime.IsPaused)
            return;

        if (GameTime.FrameCount <= lastFrameRequestedGUI)
        {
            showAlpha = 1;
        }
        else
        {
            showAlpha = 0;
        }
        showAlpha = Mathf.Clamp01(showAlpha);

        // This is a sine wave mapped to 0..1 with a period of 2 / (_animationSpeed *
        // blinkingSpeed) seconds; with both at 1, one cycle takes 2 seconds.
        float blinking = Mathf.Sin(Time.time * _animationSpeed * Mathf.PI * blinkingSpeed) * 0.5f + 0.5f;
        // A speed of zero or below holds the prompt at the top of the alpha range instead of
        // pulsing.
        if (blinkingSpeed <= 0)
            blinking = 1;

        blinkingSpeed = 1;
        float alpha = _alphaRange.Lerp(blinking);
        alpha *= showAlpha;
        _group.alpha = alpha;

        if(alpha > 0)
        {
            // The shake amount from Show passes through this curve; the result scales both the
            // jitter distance and the font growth.
            float progress = _jumpingProgressCurve.Evaluate(breakoutProgress);
            
            if (Time.time > nextJump)
            {
                nextJump = Time.time + _jumpingInterval;
                
                Vector2 offset = new Vector3();
                offset.x = Random.Range(-_jumpingRange.x, _jumpingRange.x);
                offset.y = Random.Range(-_jumpingRange.y, _jumpingRange.y);
                offset *= progress;

                Vector3 move = Vector3.zero;
                move.x += offset.x;
                move.y += offset.y;

                transform.localPosition = move;

                // Example: with _fontMultiplier 2 and progress 0.5, the text is drawn at 1.5 times
                // its starting size.
                text.fontSize = fontSize * Mathf.Lerp(1, _fontMultiplier, progress);
            }
            else
            {
                if(showAlpha == 0)
                {
                    transform.localPosition = Vector3.zero;
                }
            }

            text.text = PromtText(lastPromt);
        }
    }

    [Space]
    public ExcelElement _spaceLabel;
    public ExcelElement _ctrlLabel;
    public ExcelElement _getAwayLabel;
    public ExcelElement _runLabel;
    /// <summary>
    /// Ctrl and Space appear as bracketed key names and the other prompts as plain text; any other
    /// value gives an empty string.
    /// </summary>
    string PromtText(Promt p)
    {
        if (p == Promt.Ctrl)
        {
            return "[" + _ctrlLabel.ReadLocalized() + "]";
        }
        if (p == Promt.Space)
        {
            return "[" + _spaceLabel.ReadLocalized() + "]";
        }
        if (p == Promt.GetAway)
        {
            return _getAwayLabel.ReadLocalized();
        }
        if (p == Promt.TurnAround)
        {
            return _runLabel.ReadLocalized();
        }
        return "";
    }
    public static void Show(Promt promt, float shakeAmount, float blinkingSpeed = 1)
    {
        if (instance)
        {
            instance.lastPromt = promt;
            instance.breakoutProgress = shakeAmount;
            instance.lastFrameRequestedGUI = GameTime.FrameCount + 1;
            instance.blinkingSpeed = blinkingSpeed;
        }
    }
}
