/*
 * Option sets for anti-aliasing, draw distance, fog and shadow quality; the first member of each
 * is its zero default.
 */
namespace STR
{
    public enum Antialiasing
    {
        None,

        FXAA,

        SMAA
    }

    public enum DrawDistanceQuality
    {
        Low,

        Mid,

        High
    }

    public enum FogQuality
    {
        Low,

        Normal
    }

    public enum ShadowsQuality
    {
        Low,

        Mid,

        High
    }
}
