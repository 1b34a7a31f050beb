using System;
using Unity.Collections.LowLevel.Unsafe;

namespace SysaNex.CoreAI
{
	/// <summary>
	/// Структура описывает действие, которое происходит в расписании
	/// </summary>
	public struct AIActionDesc
	{
		public AIAction id;
		/// <summary>
		/// Holds the raw 32 bits of the argument; a float is stored as its bit pattern, not rounded
		/// to an int.
		/// </summary>
		public int argument;

		/// <summary>
		/// Например для 'animator action' можно указывать под каким именем параметр состояния анимации нужно использовать
		/// </summary>
		public string tag;
		public AIInterrupt interrupts;

		public bool isSuspended;

		public AIActionDesc Tag(string tag)
		{
			this.tag = tag ?? "";
			return this;
		}

		public static implicit operator AIActionDesc(AIAction id) => Make(id, 0, AIInterrupt.All);

		public static implicit operator AIActionDesc((AIAction, object) arg) => Make(arg.Item1, arg.Item2, AIInterrupt.All);

		public static implicit operator AIActionDesc((AIAction, int) arg) => Make(arg.Item1, arg.Item2, AIInterrupt.All);

		public static implicit operator AIActionDesc((AIAction, float) arg) => Make(arg.Item1, arg.Item2, AIInterrupt.All);

		public static implicit operator AIActionDesc((AIAction, float, string) arg) => Make(arg.Item1, arg.Item2, AIInterrupt.All, arg.Item3);

		/// <summary>
		/// Создаёт action с указанием его ID и аргумента
		/// </summary>
		public static AIActionDesc Make<T>(AIAction action, T argument, AIInterrupt interrupts = AIInterrupt.All, string tag = "")
		{
			AIActionDesc result;
			if (UnsafeUtility.IsUnmanaged<T>())
			{
				// https://forum.unity.com/threads/how-to-pass-int-to-method-that-takes-float.1378747/
				result.argument = UnsafeUtility.As<T, int>(ref argument);
			}
			else
			{
				// Managed types such as a boxed object are converted numerically instead.
				result.argument = Convert.ToInt32(argument);
			}
			result.id = action;
			result.interrupts = interrupts;
			result.isSuspended = false;
			result.tag = tag;
			return result;
		}
	}
}
