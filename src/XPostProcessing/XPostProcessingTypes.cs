/*
 * Settings enums for post-processing blur direction, timing, quality levels and vignette mode.
 */
namespace XPostProcessing
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Adds a combined Horizontal_Vertical value to the two plain directions.
    /// </summary>
    public enum DirectionEX
    {
        Horizontal,
        Vertical,
        Horizontal_Vertical
    }

    public enum IntervalType
    {
        Infinite,
        Periodic,
        Random
    }

    public enum IrisBlurQualityLevel
    {
        High_Quality,
        Normal_Quality
    }

    public enum RadialBlurQuality
    {
        /// <summary>
        /// Members rise in tap count with their value, from 4 taps at 0 to 30 taps at 6.
        /// </summary>
        RadialBlur_4Tap_Fatest,
        RadialBlur_6Tap,
        RadialBlur_8Tap_Balance,
        RadialBlur_10Tap,
        RadialBlur_12Tap,
        RadialBlur_20Tap_Quality,
        RadialBlur_30Tap_Extreme
    }

    public enum TiltShiftBlurQualityLevel
    {
        High_Quality,
        Normal_Quality
    }

    public enum VignetteType
    {
        ClassicMode,
        ColorMode
    }
}
