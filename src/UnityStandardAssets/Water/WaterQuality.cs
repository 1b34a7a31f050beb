/*
 * Values run upward from Low at 0 to High at 2, but are declared in reverse order.
 */
namespace UnityStandardAssets.Water
{
    public enum WaterQuality
    {
        High = 2,
        Medium = 1,
        Low = 0
    }
}
