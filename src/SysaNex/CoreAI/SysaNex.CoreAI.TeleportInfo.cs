/*
 * Teleport parameters; minDistance and maxDistance read the two ends of distanceRange.
 */
using STR;

namespace SysaNex.CoreAI
{
	// AI_DATA_STRUCT
	public struct TeleportInfo
	{
		public TeleportDestination destination;
		public TeleportFlags flags;
		public FloatRange distanceRange;
		public TeleportEffect effect;

		public float minDistance => distanceRange.Min;
		public float maxDistance => distanceRange.Max;
	}
}
