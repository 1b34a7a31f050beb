/*
 * Named list of actions with a schedule-level interrupt mask; converts to true when not null,
 * which BaseAI uses for its checks.
 */
namespace SysaNex.CoreAI
{
	public sealed class Schedule
	{
		public Schedule(string name, AIInterrupt interrupt, params AIActionDesc[] actions)
		{
			this.name = name;
			this.actions = actions;
			this.interrupts = interrupt;
		}

		public string name { get; }
		public AIActionDesc[] actions { get; }
		public AIInterrupt interrupts { get; }

		public static implicit operator bool(Schedule s) => s != null;
	}
}
