/*
 * Marks a static method as a console command with its name, tooltip and cheat flag; spaces in the
 * name become underscores so the name stays one word.
 */
using JetBrains.Annotations;
using System;
using UnityEngine.Scripting;

namespace SysaNex.Debugging
{
	[MeansImplicitUse, RequireAttributeUsages, AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class ConsoleMethodAttribute : Attribute
	{
		public ConsoleMethodAttribute(string command, string tooltip = "", bool isCheat = true)
		{
			this.command = command.Replace(' ', '_');
			this.tooltip = tooltip;
			this.isCheat = isCheat;
		}

		public string command { get; }

		public string tooltip { get; }
		
		public bool isCheat { get; }
	}
}
