/*
 * Schedule choice plus a 64-byte argument; a bare Schedule converts with a zero argument and no
 * restart.
 */
using Unity.Mathematics;

namespace SysaNex.CoreAI
{
	public struct ScheduleSelection
	{
		public Schedule sched;
		public float4x4 argument;
		public bool restartIfRunning;

		public static implicit operator ScheduleSelection(Schedule s) => new ScheduleSelection() { sched = s };
	}
}
