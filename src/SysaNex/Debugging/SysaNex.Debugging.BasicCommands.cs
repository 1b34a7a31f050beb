/*
 * Registers built-in console commands and a key binding system. The static constructor creates the
 * bind list and hooks keyboard text input, so each typed character matching a bind runs its
 * command through DevConsole.CallCommand. SpecifyMethod formats a command signature for both help
 * and DevConsole.Explain.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using static SysaNex.Debugging.DevConsole;

namespace SysaNex.Debugging
{
	public static class BasicCommands
	{
		static BasicCommands()
		{
			binds = new List<CommandBind>();

			Keyboard.current.onTextInput += CallBinded;
		}

		static void CallBinded(char key)
		{
			// Every bind with the key fires, and status flips so a bind_double key alternates; the
			// struct copy must be written back. Example: bind_double x "a" "b" runs a, then b,
			// then a.
			for (int i = 0; i < binds.Count; i++)
			{
				var bind = binds[i];
				if (bind.key == key)
				{
					CallCommand(bind.status ? bind.command1 : bind.command0);
					bind.status = !bind.status;
					binds[i] = bind;
				}
			}
		}

		[ConsoleMethod("help", "Prints every available command")]
		public static string HelpCommand()
		{
			StringBuilder str = new StringBuilder();
			foreach (var pair in consoleMethods)
			{
				ConsoleMethodInfo info = pair.Value;
				SpecifyMethod(str, pair.Key, info);
				str.Append("\n");
			}
			// Drops the trailing newline after the last entry.
			str.Remove(str.Length - 1, 1);
			return str.ToString();
		}

		[ConsoleMethod("enum_help", "Prints all values of some enum")]
		public static string EnumHelpCommand(string enumName)
		{
			System.Type enumValue = null;
			// Scans every loaded assembly by simple type name; with several matches the last one
			// found wins.
			foreach (var asm in System.AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (var type in asm.GetTypes())
				{
					if (type.IsEnum && type.Name == enumName)
					{
						enumValue = type;
					}
				}
			}
			if (enumValue == null)
			{
				return "<color=red>Couldn't find enum with name</color> \"" + enumName + "\"";
			}
			StringBuilder buffer = new StringBuilder();
			buffer.AppendLine("Enum has these values:");
			var names = enumValue.GetEnumNames();
			var vals = enumValue.GetEnumValues();
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				buffer.Append(name);
				buffer.Append(" - ");
				buffer.Append((int)vals.GetValue(i));
				buffer.Append('\n');
			}
			return buffer.ToString();
		}

		[ConsoleMethod("bind", "")]
		public static void BindCommandToButton(char bindKey, string command)
		{
			for (int i = 0; i < binds.Count; i++)
			{
				var bind = binds[i];
				// Rebinding an existing key replaces both commands and keeps status.
				if (bind.key == bindKey)
				{
					bind.command0 = command;
					bind.command1 = command;
					binds[i] = bind;
					return;
				}
			}

			binds.Add(new CommandBind() { command0 = command, command1 = command, key = bindKey });
		}

		/// <summary>
		/// isCheat false keeps this callable while cheats are off, so it can switch them on.
		/// </summary>
		[ConsoleMethod("cheats", "", false)]
		public static void SetCheatsEnabled(bool enabled)
		{
			if (enabled)
				Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!THIS USER HAS ENABLED CHEAT CODES IN CONSOLE!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			cheatsEnabled = enabled;
		}

		[ConsoleMethod("bind_double", "binds 2 commands to same key which are swapped each key pressed")]
		public static void BindCommandDouble(char bindKey, string command0, string command1)
		{
			for (int i = 0; i < binds.Count; i++)
			{
				var bind = binds[i];
				if (bind.key == bindKey)
				{
					bind.command0 = command0;
					bind.command1 = command1;
					// Reset so command0 runs on the next press.
					bind.status = false;
					binds[i] = bind;
					return;
				}
			}

			binds.Add(new CommandBind() { command0 = command0, command1 = command1, key = bindKey });
		}

		[ConsoleMethod("bind_clear", "")]
		public static void ClearBind()
		{
			binds.Clear();
		}

		[ConsoleMethod("bind_keyboard_reset", "")]
		public static void KeyboardReset()
		{
			Keyboard.current.onTextInput += CallBinded;
		}

		/// <summary>
		/// status picks the command for the next press: false runs command0, true runs command1.
		/// </summary>
		struct CommandBind
		{
			public char key;
			public bool status;
			public string command0, command1;
		}


		static List<CommandBind> binds;

		/// <summary>
		/// Appends the command, its typed parameters and the tooltip. Example: parameters int
		/// count, string name = "hi" and tooltip Spawns give cmd (int count, string name = "hi") -
		/// Spawns.
		/// </summary>
		public static void SpecifyMethod(StringBuilder buffer, string command, ConsoleMethodInfo methodInfo)
		{
			string GetTypeName(System.Type type)
			{
				if (type == typeof(int)) return "int";
				if (type == typeof(bool)) return "bool";
				if (type == typeof(string)) return "string";
				if (type == typeof(float)) return "float";
				if (type.IsEnum)
					return "enum:" + type.Name;
				return type.Name;
			}

			buffer.Append(command);
			buffer.Append(" (");
			ParameterInfo[] parms = methodInfo.functionPtr.GetMethodInfo().GetParameters();
			for (int i = 0; i < parms.Length; i++)
			{
				ParameterInfo parm = parms[i];
				buffer.Append(GetTypeName(parm.ParameterType));
				buffer.Append(' ');
				buffer.Append(parm.Name);
				if (parm.HasDefaultValue)
				{
					buffer.Append(" = ");
					// String defaults are shown in quotes.
					if (parm.ParameterType == typeof(string)) buffer.Append('"');
					buffer.Append(parm.DefaultValue.ToString());
					if (parm.ParameterType == typeof(string)) buffer.Append('"');
				}

				if (i < parms.Length - 1)
				{
					buffer.Append(',');
					buffer.Append(' ');
				}
			}
			buffer.Append(')');

			if (!string.IsNullOrEmpty(methodInfo.tooltip))
			{
				buffer.Append(" - ");
				buffer.Append(methodInfo.tooltip);
			}
		}
	}
}
