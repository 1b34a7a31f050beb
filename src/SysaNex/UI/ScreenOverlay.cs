/*
 * Fades one shared CanvasGroup between fully hidden and fully shown. The static FadeIn, FadeOut
 * and Switch calls act on the instance registered in Awake. A fade only stores a target, a
 * duration and a time mode. Update then moves a 0–1 progress value each frame and writes its eased
 * value to the group's alpha.
 */
using UnityEngine;

namespace SysaNex.UI
{
    public class ScreenOverlay : MonoBehaviour
    {
        /// <summary>
        /// Set by the most recent Awake; the static calls do nothing while it is unset.
        /// </summary>
        public static ScreenOverlay instance;

        [SerializeField] private EaseCurveType m_EaseCurve = EaseCurveType.EaseInOutSin;
        [SerializeField] private CanvasGroup canvasGroup;

        private float targetAlpha;
        private float animationT;
        private float animationLength;
        private bool useScaledTime;

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            if (canvasGroup.alpha == targetAlpha)
                return;

            var time = useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            // Progress runs backwards when fading out, so animationT falls toward 0 and otherwise
            // rises toward 1.
            time *= targetAlpha == 0f ? -1 : 1;

            // Progress grows by the frame time over the duration: a 0.5 s fade with 0.1 s frames
            // moves 0.2 per frame and finishes in five frames.
            animationT += time * (1f / animationLength);
            animationT.ClampThis(0f, 1f);
            // Curve

            var val = m_EaseCurve.Evaluate(animationT);
            
            canvasGroup.alpha = val;
        }

        public static void FadeIn(float realTime, bool useScaledTime = false)
        {
            // A zero or negative duration snaps straight to the end state.
            if (realTime <= 0)
            {
                Switch(true);
                return;
            }

            if (!instance)
                return;
            
            instance.DoAnimation(1, realTime, useScaledTime);
        }

        public static void FadeOut(float realTime, bool useScaledTime = false)
        {
            if (realTime <= 0)
            {
                Switch(false);
                return;
            }

            if (!instance)
                return;
            
            instance.DoAnimation(0, realTime, useScaledTime);
        }

        public static void Switch(bool enabled)
        {
            if (!instance)
                return;
            
            instance.targetAlpha = enabled ? 1 : 0;
            // Setting animationT as well makes a later fade start from this end instead of from an
            // older progress value.
            instance.animationT = instance.targetAlpha;
            instance.canvasGroup.alpha = instance.targetAlpha;
        }

        private void DoAnimation(float targetAlpha, float time, bool useScaledTime)
        {
            // animationT is left as it is, so reversing a fade midway carries on from its current
            // progress rather than restarting.
            this.targetAlpha = targetAlpha;
            animationLength = time;
            this.useScaledTime = useScaledTime;
        }
    }
}
