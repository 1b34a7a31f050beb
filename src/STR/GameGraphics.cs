/*
 * Pushes the user's graphics settings into Unity's quality settings, the post-processing globals
 * and the global shader state. ApplyAllSettings runs a one-time setup, which records the engine's
 * original vsync and LOD bias, checks for an AMD GPU and creates the fog keyword. It then calls
 * RefreshGraphics and raises OnGraphicsSettingsApplied.
 */
using System;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace STR
{

    [CreateAssetMenu( menuName = "STR/Game Graphics")]
    public class GameGraphics : ScriptableObject
    {
        public static GameGraphics instance;

        private static bool isAMD;
        
        public float _lodBiasLow;

        private static bool initialized = false;

        private static int originalVsync;
        private static float originalLodDistance;

        private static readonly int  zero_Gamma = Shader.PropertyToID("_Zero_Gamma");
        private static          GlobalKeyword disableFogBlurKeyword;

        public static event Action OnGraphicsSettingsApplied;

        public static void ApplyAllSettings()
        {
            // Only the first call records the originals. Later calls keep the values captured
            // then, so a changed lodBias is never recorded as the original.
            if (!initialized)
            {
                isAMD = SystemInfo.graphicsDeviceName.Contains("AMD", StringComparison.InvariantCultureIgnoreCase);
                    disableFogBlurKeyword = GlobalKeyword.Create("_FOG_DISABLE_BLUR");
                
                originalVsync = QualitySettings.vSyncCount;
                originalLodDistance = QualitySettings.lodBias;

                initialized = true;
            }

            RefreshGraphics();
            OnGraphicsSettingsApplied?.Invoke();
        }

        /// <summary>
        /// Depends on ApplyAllSettings having run once, because originalLodDistance and the fog
        /// keyword are filled in there. Any shadow quality other than Low, Mid or High throws.
        /// </summary>
        public static void RefreshGraphics()
        {
            QualitySettings.vSyncCount = GameState.userSettings.vsync ? 1 : 0;
            QualitySettings.lodBias = GetLodBias(GameState.userSettings.drawDistance);
            QualitySettings.shadowResolution = GameState.userSettings.shadowQuality switch
            {
                ShadowsQuality.Low  => ShadowResolution.Low,
                ShadowsQuality.Mid  => ShadowResolution.Medium,
                ShadowsQuality.High => ShadowResolution.High,
                _                   => throw new ArgumentOutOfRangeException()
            };
            
            PostProcessGlobals.allowAO = GameState.userSettings.ambientOcclusion;
            PostProcessGlobals.allowMotionBlur = GameState.userSettings.motionBlur;
            
            SetShaderGamma();
            // Fog blur is turned off either when fog quality is Low or when the GPU is AMD.
            Shader.SetKeyword(ref disableFogBlurKeyword, GameState.userSettings.fogQuality == FogQuality.Low || isAMD);
        }

        public static void SetShaderGamma()
        {
            // Nothing is set while no user settings object exists.
            if (GameState.userSettings)
            {
                var zero_gamma = BrightnessEffectRenderer.GetShaderGamma(GameState.userSettings.gamma);
                Shader.SetGlobalFloat(zero_Gamma, zero_gamma);
            }
        }

        public static float GetLodBias(DrawDistanceQuality q)
        {
            // Draw distances below Mid use a fixed bias of 0.7. Mid and above restore the bias
            // captured on the first ApplyAllSettings call.
            return q < DrawDistanceQuality.Mid ? 0.7f : originalLodDistance;
        }
    }
}
