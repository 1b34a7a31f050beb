/*
 * In-place AIInterrupt flag helpers: Add sets bits, Remove clears them, Contains is true if any
 * bit overlaps.
 */
namespace SysaNex.CoreAI
{
	public static class AIInterrupt_Ext
	{
		public static void Add(this ref AIInterrupt inter, AIInterrupt val) => inter = (inter | val);

		public static void Remove(this ref AIInterrupt inter, AIInterrupt val) => inter = (inter & ~val);

		public static bool Contains(this ref AIInterrupt inter, AIInterrupt val) => (inter & val) != AIInterrupt.None;
	}
}
