/*
 * Two modes for the sun colour; Multiply is the zero default.
 */
namespace SysaNex.HeightFog
{
    public enum SunColorMode
    {
        Multiply,
        Override
    }
}
