/*
 * Keeps the console's command table and message log. At subsystem registration Init clears the log
 * and InitRuntime scans static classes for ConsoleMethodAttribute methods, turning each into a
 * typed delegate. CallCommand splits a line on spaces, finds the command ignoring case, blocks
 * cheat commands while cheats are off, converts the words into typed arguments with Parse and
 * invokes the delegate, returning its result as text. SendMessage keeps the last 50 messages and
 * notifies listeners.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Pool;
using System;
using System.Reflection;
using System.Linq.Expressions;

namespace SysaNex.Debugging
{
	public struct ConsoleMethodInfo
	{
		/// <summary>
		/// Typed delegate built at registration and invoked dynamically with parsed arguments.
		/// </summary>
		public Delegate functionPtr;
		public string tooltip;
		public bool isCheat;

		public ParameterInfo[] GetParameters()
		{
			return functionPtr.GetMethodInfo().GetParameters();
		}
	}

	public static class DevConsole
	{
		public static event Action<string> OnMessageRecieved;
		public static IEnumerable<string> Commands => consoleMethods.Keys;
		public static bool cheatsEnabled;

		internal static Dictionary<string, ConsoleMethodInfo> consoleMethods;
		public static string Explain(string command)
		{
			var sb = GenericPool<StringBuilder>.Get();
			sb.Clear();
			BasicCommands.SpecifyMethod(sb, command, consoleMethods[command]);
			GenericPool<StringBuilder>.Release(sb);
			return sb.ToString();
		}

		public static string CallCommand(string command, Dictionary<string, ConsoleMethodInfo> consoleMethods = null)
		{
			if (consoleMethods == null)
				consoleMethods = DevConsole.consoleMethods;

			List<string> words = command.Trim().Split(' ').ToList();
			if (words.Count == 0)
			{
				return string.Empty;
			}

			// Find command
			ConsoleMethodInfo value = new ConsoleMethodInfo();
			bool foundCommand = false;
			foreach (var pair in consoleMethods)
			{
				if (pair.Key.Equals(words[0], StringComparison.OrdinalIgnoreCase))
				{
					foundCommand = true;
					value = pair.Value;
					break;
				}
			}

			// A cheat command with cheats off is treated as not found and returns an empty string.
			if (!cheatsEnabled && value.isCheat)
			{
				foundCommand = false;
			}

			if (!foundCommand)
			{
				return "";
			}

			words.RemoveAt(0);
			var parameters = value.GetParameters();
			if (words.Count < parameters.Length)
			{
				return ARGUMENTS_INVALID_TEXT;
			}

			var args = new List<object>();
			try
			{
				// Any parse failure, such as a bad number or an unknown enum name, is logged and
				// reported as invalid arguments.
				Parse(0, words, parameters, args);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return ARGUMENTS_INVALID_TEXT;
			}

			// Cheat commands record an analytics event before they run.
			if (value.isCheat)
				GameAnalytics.RecordEvent(GameAnalyticEvent.Cheat);
			try
			{
				// Only non-null results are logged and returned; void commands and null returns
				// yield an empty string.
				object res = value.functionPtr.DynamicInvoke(args.ToArray());
				if (res != null)
				{
					Debug.Log("/" + command + "\n" + res);
					return res.ToString();
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return "<color=red>Error during command execution</color>";
			}
			return string.Empty;
		}

		private static void Parse(int start, List<string> words, ParameterInfo[] parameters, List<object> args)
		{
			// i walks parameters and j walks words separately, since Vector3, Vector2 and quoted
			// strings consume several words. Example: for (Vector3 p, int n) and words 1 2 3 4, p
			// takes 1 2 3 and n takes 4.
			for (int i = 0, j = start; i < parameters.Length; i++, j++)
			{
				var type = parameters[i].ParameterType;
				// A parameter past the last word uses its default value.
				if (j >= words.Count && parameters[i].HasDefaultValue)
				{
					args.Add(parameters[i].DefaultValue);
				}
				else if (type == typeof(string))
				{
					args.Add(ParseString(words, ref j));
				}
				else if (type == typeof(char))
				{
					args.Add(ParseChar(words[j]));
				}
				else if (type == typeof(int))
				{
					args.Add(ParseInt(words[j]));
				}
				else if (type == typeof(float) || type == typeof(double))
				{
					args.Add(ParseFloat(words[j]));
				}
				else if (type == typeof(bool))
				{
					args.Add(ParseBool(words[j]));
				}
				else if (type == typeof(Vector3))
				{
					args.Add(ParseVector3(words[j], words[++j], words[++j]));
				}
				else if (type.IsEnum)
				{
					args.Add(ParseEnum(type, words[j]));
				}
				else if (type == typeof(Vector2))
				{
					args.Add(ParseVector2(words[j], words[++j]));
				}
			}
		}

		public static int MessageCount => m_messages.Count;

		public static string GetMessage(int index)
		{
			return m_messages[index];
		}

		const int m_maxMessages = 50;
		static List<string> m_messages = new List<string>();
		/// <summary>
		/// Keeps at most m_maxMessages entries, dropping the oldest; listeners get every message.
		/// </summary>
		public static void SendMessage(string text)
		{
			m_messages.Add(text);
			if (m_messages.Count > m_maxMessages)
			{
				m_messages.RemoveAt(0);
			}
			OnMessageRecieved?.Invoke(text);
		}

		public static void Print(string text)
		{
			Debug.Log(text);
			SendMessage(text);
		}

		static object ParseChar(string word)
		{
			if (word.Length > 1)
			{
				throw new Exception("Char can't be longer than 1 symbol");
			}
			return word[0];
		}

		static object ParseString(List<string> words, ref int wordIndex)
		{
			int start = wordIndex;
			// A word starting with a quote begins a multi-word string that runs to the first word
			// holding another quote.
			if (words[start][0] == '"')
			{
				StringBuilder arg = new StringBuilder(words[wordIndex].Length);
				bool isEndOfText = false;
				for (; wordIndex < words.Count; wordIndex++)
				{
					string word = words[wordIndex];
					for (int i = 0; i < word.Length; i++)
					{
						char c = word[i];
						// Skips the opening quote so it doesn't count as the closing one.
						if (wordIndex == start && i == 0)
							continue;
						else if (c == '"')
						{
							isEndOfText = true;
							break;
						}
					}
					arg.Append(word);
					arg.Append(' ');
					if (isEndOfText)
					{
						break;
					}
				}
				// Quotes become spaces and each word keeps a trailing space, so the words "hello
				// and world" give ' hello world  '.
				return arg.ToString().Replace('"', ' ');
			}
			else
			{
				return words[wordIndex];
			}
		}

		const string ARGUMENTS_INVALID_TEXT = "<color=red>Arguments are invalid</color>";
		static object ParseEnum(Type enumType, string arg)
		{
			// Numbers are taken as the enum's underlying value, so "2" gives the member with value
			// 2; otherwise the name is matched ignoring case.
			if (int.TryParse(arg, out int value))
			{
				return Enum.ToObject(enumType, value);
			}
			return Enum.Parse(enumType, arg, true);
		}

		static object ParseBool(string arg)
		{
			// Accepts 1, true, 0 or false in any case; anything else throws.
			arg = arg.ToLower();
			if (string.Compare(arg, "1", StringComparison.OrdinalIgnoreCase) == 0 ||
				string.Compare(arg, "true", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
			else if (string.Compare(arg, "0", StringComparison.OrdinalIgnoreCase) == 0 ||
				string.Compare(arg, "false", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return false;
			}
			throw new Exception("Argument " + arg + " is not valid");
		}

		static object ParseInt(string arg)
		{
			return int.Parse(arg);
		}

		static float ParseFloat(string arg)
		{
			// Commas become dots and parsing uses invariant culture, so "1,5" and "1.5" both give
			// 1.5.
			arg = arg.Replace(",", ".");
			return float.Parse(arg, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
		}

		static object ParseVector3(string X, string Y, string Z)
		{
			float x = ParseFloat(X);
			float y = ParseFloat(Y);
			float z = ParseFloat(Z);
			return new Vector3(x, y, z);
		}

		static object ParseVector2(string X, string Y)
		{
			float x = ParseFloat(X);
			float y = ParseFloat(Y);
			return new Vector2(x, y);
		}

		internal static string CommandNotFoundText(string command)
		{
			return "<color=red>" + "Command </color>\"" + command + "\"<color=red> is not found</color>";
		}
		internal static string VarNotFoundText(string command)
		{
			return "<color=red>" + "Variable </color>\"" + command + "\"<color=red> is not found</color>";
		}


		/// <summary>
		/// Runs at subsystem registration before scenes load; the message log is cleared each time.
		/// </summary>
		[UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
		static void Init()
		{
			m_messages.Clear();
			InitRuntime();
		}

		public static void InitRuntime()
		{
			// An already built table is kept, so a second call does nothing.
			if (consoleMethods != null)
				return;
			consoleMethods = new Dictionary<string, ConsoleMethodInfo>();
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.FullName.Contains("Unity"))
					continue;
				foreach (var type in asm.GetTypes())
				{
					// Static classes are abstract and sealed in metadata, so this check finds them
					// as well as abstract classes, and only their static methods are scanned.
					if (type.IsClass && type.IsAbstract)
					{
						Parse(type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static));
					}
				}
			}

			void Parse(MethodInfo[] methods)
			{
				foreach (var method in methods)
				{
					ConsoleMethodAttribute attr = method.GetCustomAttribute<ConsoleMethodAttribute>();
					if (attr != null)
					{
						AddConsoleMethod(method, attr);
					}
				}
			}
		}

		/// <summary>
		/// Registers a delegate by hand after trimming the name; invalid or duplicate names are
		/// logged and ignored, and the entry is never a cheat.
		/// </summary>
		public static void AddConsoleMethod(string command, Delegate action, string tooltip = "")
		{
			command = command.Trim();
			var action_methodInfo = action.GetMethodInfo();
			if (!isNameValid(command))
			{
				Debug.LogError("Name " + command + " is not valid (class: " + action_methodInfo.DeclaringType?.FullName + ")");
				return;
			}
			if (consoleMethods.ContainsKey(command))
			{
				Debug.LogError("Command name '" + command + "' has already been used");
				return;
			}
			consoleMethods[command] = new ConsoleMethodInfo() { functionPtr = action, tooltip = tooltip };
		}

		static void AddConsoleMethod(MethodInfo method, ConsoleMethodAttribute attribute)
		{
			if (!isNameValid(attribute.command))
			{
				Debug.LogError("Name " + attribute.command + " is not valid (class: " + method.DeclaringType.FullName + ")");
				return;
			}
			// Builds a Func or Action type from the parameter types followed by the return type,
			// so CreateDelegate gets a matching signature; a void return yields an Action.
			Type delegateType = Expression.GetDelegateType(method.GetParameters().Select(parm => parm.ParameterType)
				.Append(method.ReturnType)
				.ToArray());

			// Indexer assignment means a later method with the same name replaces an earlier one,
			// unlike the hand registration overload.
			consoleMethods[attribute.command] = new ConsoleMethodInfo() { functionPtr = method.CreateDelegate(delegateType), tooltip = attribute.tooltip, isCheat = attribute.isCheat };
		}

		/// <summary>
		/// Rejects set and get and any name with an inner space.
		/// </summary>
		static bool isNameValid(string name)
		{
			if (name == "set" || name == "get")
			{
				return false;
			}
			if (name.Trim().Contains(" "))
			{
				return false;
			}
			return true;
		}
	}
}
