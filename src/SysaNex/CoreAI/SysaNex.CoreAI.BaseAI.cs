/*
 * Runs a schedule-driven AI. Each unpaused frame a subclass can raise interrupts, and a new
 * schedule comes from SelectSchedule when none is running or an interrupt hits both the schedule
 * mask and the current action's mask. The current step then gets Start, Update, Resume and Exit
 * events through StateUpdate. The ActionResult it returns decides whether to stay, advance,
 * restart, cancel, replace or suspend, and whether the frame ends. Steps are copied into
 * scheduleActions, so Replace and SuspendFor edit only that copy.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using TMPro;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex.CoreAI
{
	/// <summary>
	/// Базовый клас ии, содержащий механизмы работы actions и schedules
	/// В конкретной реализации расписания создаются и вызываются с помощью наследуемых функций
	/// </summary>
	[DisallowMultipleComponent]
	public class BaseAI : MonoBehaviour
	{
		/// <summary>
		/// Shared schedule that every interrupt flag can interrupt, holding a single Invalid
		/// action.
		/// </summary>
		public static readonly Schedule sched_Empty = new Schedule(
			"empty", AIInterrupt.All, AIAction.Invalid );

		protected StringBuilder debug_builder = new StringBuilder();

		/// <summary>
		/// Working copy of the running schedule's steps; Try refills it, and Replace and SuspendFor
		/// change only this copy.
		/// </summary>
		protected STR.ManagedUnsafeList<AIActionDesc> scheduleActions =
			new STR.ManagedUnsafeList<AIActionDesc>(256);


		[NonSerialized]
		public int simulationFrame;

		protected virtual void Awake() { }

		/// <summary>
		/// Mask of the current step; indexes without a range check, so callers need a running
		/// schedule and actionIndex inside the list.
		/// </summary>
		protected ref AIInterrupt ActionInterrupts => ref scheduleActions[actionIndex].interrupts;

		[SafeProperty]
		public bool HasValidAction =>
			(schedule)
			&& actionIndex < scheduleActions.Count;

		protected AIAction Action => scheduleActions[actionIndex].id;

		[SafeProperty]
		protected AIAction ActionSafe =>
			actionIndex >= 0 && actionIndex < scheduleActions.Count
				? scheduleActions[actionIndex].id
				: AIAction.Invalid;

		/// <summary>
		/// Reinterprets the step's int argument slot as T, so T must be no larger than four bytes.
		/// </summary>
		protected ref T ActionArgument<T>() where T : unmanaged =>
			ref UnsafeUtility.As<int, T>(ref scheduleActions[actionIndex].argument);

		/// <summary>
		/// Reinterprets the 64-byte float4x4 argument as T; it holds whatever Select stored for the
		/// running schedule.
		/// </summary>
		protected ref T ScheduleArgument<T>() where T : unmanaged =>
			ref UnsafeUtility.As<float4x4, T>(ref scheduleArgument);

		/// <summary>
		/// Debug только!!! Не использовать в рабочем коде.
		/// </summary>
		[Header("Debug")]
		public TMP_Text _debug_text;

		/// <summary>
		/// Step handed over by Replace or SuspendFor, read when the returned ActionResult is
		/// applied.
		/// </summary>
		AIActionDesc lastActionReplace;

		/// <summary>
		/// Pending interrupts for this frame; cleared at the end of every unpaused Update, so each
		/// is seen only once.
		/// </summary>
		protected AIInterrupt interrupts;
		protected bool scheduleForceEnd;

		protected Schedule schedule;
		protected float4x4 scheduleArgument;
		protected Schedule lastSchedule;
		protected ActionResult lastScheduleResult;

		AIInterrupt scheduleInterrupts;

		protected int actionIndex;
		protected bool actionStarted;
		protected ActionResult lastActionResult;

		public Vector3 Position { get { return transform.position; } }

		protected virtual void Update()
		{
			// Applies a step result and returns true when the current step changed, so the loop
			// starts the new step instead of updating the old one.
			bool applyActionResult(ActionResult result)
			{
				switch (result)
				{
					case ActionResult.Continue:
					case ActionResult.EndFrame:
						return false;

					case ActionResult.Complete:
					case ActionResult.CompleteAndEndFrame:
						Debug.Log($"Completed action {Action}");
						StateUpdateWithChecks(Action, ActionEvent.Exit);

						// Advancing past the last step ends the schedule, recorded as completed in
						// lastSchedule.
						actionIndex++;
						actionStarted = false;
						if (actionIndex >= scheduleActions.Count)
						{
							lastSchedule = schedule;
							lastScheduleResult = ActionResult.Complete;
							schedule = null;
						}
						return true;

					case ActionResult.CancelSchedule:
						Debug.Log($"Cancel Schedule action {Action}");
						StateUpdateWithChecks(Action, ActionEvent.Exit);

						actionStarted = false;
						lastSchedule = schedule;
						schedule = null;
						lastScheduleResult = ActionResult.CancelSchedule;
						return true;

					case ActionResult.RestartSchdule:
						StateUpdateWithChecks(Action, ActionEvent.Exit);

						actionStarted = false;
						// Only the index and the mask reset; scheduleActions is not refilled, so
						// earlier replacements and inserted steps stay.
						actionIndex = 0;
						scheduleInterrupts = schedule.interrupts;
						return true;

					case ActionResult.Replace:
						StateUpdateWithChecks(Action, ActionEvent.Exit);

						actionStarted = false;
						// Overwrites the step in place; actionStarted being false makes the loop
						// send Start to the replacement.
						scheduleActions[actionIndex] = lastActionReplace;
						return true;

					case ActionResult.Suspend:
						Debug.Log($"Action suspend '{Action}'->'{lastActionReplace.id}'");
						StateUpdateWithChecks(Action, ActionEvent.Suspend);
						
						actionStarted = false;
						scheduleActions[actionIndex].isSuspended = true;
						// The new step goes in at actionIndex and pushes the suspended one after
						// it, e.g. [MoveTo, Wait] becomes [X, MoveTo(suspended), Wait]; X starts
						// now, MoveTo gets Resume once X completes.
						scheduleActions.Insert(actionIndex, in lastActionReplace);
						return true;
				}
				return false;
			}

			if (GameTime.IsPaused)
			{
				return;
			}

			this.simulationFrame = UnityEngine.Time.frameCount;

			if (schedule == null)
			{
				// Having no schedule raises ScheduleComplete before UpdateEnvironment and
				// selection run.
				interrupts.Add(AIInterrupt.ScheduleComplete);
			}

			UpdateEnvironment();

			// Проверяем превращены ли приоритеты механизма выполнения сейчас
			var activeInterrupts = this.scheduleInterrupts;
			if (schedule && actionIndex < scheduleActions.Count)
			{
				// The action mask narrows the schedule mask; an interrupt must pass both to switch
				// schedules.
				activeInterrupts &= ActionInterrupts;
			}

			// Если нам нужно принудительно остановить расписание - делаем это
			if (scheduleForceEnd)
			{
				if (schedule)
				{
					// Exit goes to the current step and lastSchedule stays unchanged; a new
					// schedule is then chosen below in this same frame.
					StateUpdateWithChecks(Action, ActionEvent.Exit);
					schedule = null;
				}
				scheduleForceEnd = false;
			}

			// Устанавливаем новое расписание, если его нет или был прерван механизм выполнения
			if (schedule == null || activeInterrupts.Contains(interrupts))
			{
				if (schedule == null)
				{
					Debug.Log($"Selecting new schedule because schedule is NULL");
				}
				else
				{
					Debug.Log($"Selecting new schedule because interrupt '{interrupts & activeInterrupts}'");
				}
				// Try keeps the running schedule if SelectSchedule returns it again without
				// restartIfRunning.
				var nextSchedule = SelectSchedule();
				Try(in nextSchedule);
			}

			// Обновление шагов расписания
			// Здесь мы должны обновлять Action для того, чтобы у каждого action мог измениться статус,
			// при provide нового status расписание движется дальше, при suspend расписание прерывается.
			int debugFor = 0;
			// Each pass handles one step; a step that finishes or is swapped during Start lets the
			// next step start in the same frame.
			while (schedule)
			{
				// More than 64 passes in one frame throws, which caps how many instantly
				// completing steps can chain.
				if (++debugFor > 64)
				{
					throw new System.Exception("Tinky is failing sanity check!");
				}

				bool replace = false;
				// Если прерывания не было, но механизм был остановлен - рестарт с того же места
				if (scheduleActions[actionIndex].isSuspended)
				{
					Debug.Log($"Resume action '{scheduleActions[actionIndex].id}'");
					// A suspended step gets Resume instead of Start; a Continue result falls
					// through to Update in the same pass.
					actionStarted = true;
					scheduleActions[actionIndex].isSuspended = false;
					lastActionResult = StateUpdateWithChecks(Action, ActionEvent.Resume);
					replace = applyActionResult(lastActionResult);
					if (lastActionResult == ActionResult.CompleteAndEndFrame || lastActionResult == ActionResult.EndFrame )
					{
						break;
					}
				}

				// Start is followed by Update in the same frame unless Start ends the frame or
				// changes the step.
				if (!replace && !actionStarted)
				{
					Debug.Log($"Start action '{scheduleActions[actionIndex].id}'");
					lastActionResult = StateUpdateWithChecks(Action, ActionEvent.Start);
					actionStarted = true;
					replace = applyActionResult(lastActionResult);
					if (lastActionResult == ActionResult.CompleteAndEndFrame || lastActionResult == ActionResult.EndFrame )
					{
						break;
					}
				}

				if (!replace)
				{
					lastActionResult = StateUpdateWithChecks(Action, ActionEvent.Update);
					applyActionResult(lastActionResult);
					// After Update, Continue and EndFrame both end the frame.
					if (lastActionResult == ActionResult.CompleteAndEndFrame || lastActionResult == ActionResult.Continue || lastActionResult == ActionResult.EndFrame )
					{
						break;
					}
				}
			}

			// Skipped when _debug_text is not assigned.
			if (_debug_text != null && _debug_text.isActiveAndEnabled)
			{
				debug_builder.Append("Action: ").Append(ActionSafe).Append("\n");
				debug_builder.Append("Interrupts: ").Append(interrupts).Append("\n");
				debug_builder.Append("--SCHED Interrupts: ").Append(scheduleInterrupts).Append("\n");
				if (HasValidAction) debug_builder.Append("--ACTION Interrupts: ").Append(ActionInterrupts).Append("\n");
			}

			interrupts = AIInterrupt.None;
			AfterUpdate();
		}

		protected virtual void AfterUpdate() { }

		protected virtual void UpdateEnvironment() { }

		/// <summary>
		/// Packs an unmanaged argument into the float4x4 slot of a selection; T must fit in 64
		/// bytes and is read back with ScheduleArgument.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected ScheduleSelection Select<T>(Schedule sched, in T argument) where T : unmanaged
		{
			var result = new ScheduleSelection() { sched = sched };
			UnsafeUtility.As<float4x4, T>(ref result.argument) = argument;
			return result;
		}

		/// <summary>
		/// Switches when nothing runs, the schedule differs or restartIfRunning is set; otherwise
		/// returns false and changes nothing.
		/// </summary>
		protected bool Try(in ScheduleSelection nextSchedule)
		{
			if (schedule == null ||
				nextSchedule.sched != schedule ||
				nextSchedule.restartIfRunning)
			{
				if (schedule)
				{
					StateUpdateWithChecks(Action, ActionEvent.Exit);
				}

				schedule = nextSchedule.sched;
				scheduleArgument = nextSchedule.argument;

				actionIndex = 0;
				actionStarted = false;
				scheduleInterrupts = schedule.interrupts;
				scheduleActions.Clear();
				for (int i = 0; i < schedule.actions.Length; i++)
				{
					scheduleActions.Add(schedule.actions[i]);
				}
				Debug.Log("new schedule: " + schedule.name);
				return true;
			}
			return false;
		}

		private ActionResult StateUpdateWithChecks(AIAction action, ActionEvent evt)
		{
			return StateUpdate(action, evt);
		}

		protected virtual ActionResult StateUpdate(AIAction action, ActionEvent evt)
		{
			// By default Wait completes at once and every other action keeps going.
			if (action == AIAction.Wait)
				return ActionResult.Complete;
			else
				return ActionResult.Continue;
		}

		protected ActionResult Replace(AIActionDesc action)
		{
			this.lastActionReplace = action;
			return ActionResult.Replace;
		}

		protected ActionResult SuspendFor(AIActionDesc action)
		{
			this.lastActionReplace = action;
			return ActionResult.Suspend;
		}

		protected virtual ScheduleSelection SelectSchedule()
		{
			return (Schedule)null;
		}
	}
}
