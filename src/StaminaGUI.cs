/*
 * Draws a stamina bar whose width follows the last pinged stamina value through an easing curve.
 * The bar fades in while stamina is below full, fades out at full, and drops away quickly during
 * cutscenes. PingStamina only stores the value, and Update does all of the drawing.
 */
using SysaNex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StaminaGUI : MonoBehaviour
{
    public static StaminaGUI instance;

    private float displayedStamina;
    private float indicatorMaxWidth;
    [SerializeField] private CanvasGroup group;
    [SerializeField] private Image indicator;
    public EaseCurve _indicatorEase;

    private void Awake()
    {
        displayedStamina = 1.0f;
        // The bar's width as laid out in the editor is taken as the width for full stamina.
        indicatorMaxWidth = indicator.rectTransform.sizeDelta.x;
    }

    private void Update()
    {
        if (Cutscene.AreAnyPlaying())
        {
            // Cutscene is happening / was happening.

            // Fade away.
            group.alpha -= Time.deltaTime * 5.0f;
        }
        else
        {
            // Evaluate and display displayed stamina.
            float evaluatedStamina = _indicatorEase.Evaluate(displayedStamina);
            var indicatorSize = indicator.rectTransform.sizeDelta;
            // If the curve returns 0.5, the bar is half of the stored full width.
            indicatorSize.x = indicatorMaxWidth * evaluatedStamina;
            indicator.rectTransform.sizeDelta = indicatorSize;

            // Handle stamina indicator fade-in/out.
            if (displayedStamina >= 1.0f)
            {
                // Hide indicator when player has full stamina.
                group.alpha = Mathf.Lerp(group.alpha, 0.0f, Time.deltaTime * 2);
            }
            else
            {
                // Show stamina indicator as player is missing stamina.
                group.alpha = Mathf.Lerp(group.alpha, 1.0f, Time.deltaTime * 3);
            }
        }
    }

    public static void PingStamina(float amount)
    {
        // Does nothing when no instance is set, so pings before setup are lost.
        if (instance)
        {
            instance.displayedStamina = amount;
        }
    }
}
