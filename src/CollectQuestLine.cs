/*
 * Tracks custard pickups for a collect quest. Start zeroes the count, registers an objective whose
 * text is formatted as "collected/target", and subscribes to the static Custard.OnCollected event,
 * which OnDestroy unsubscribes. Each pickup raises the count, runs any configured events tied to
 * that exact count, and sets how long Tinky stays AFK. The pickup that reaches the target instead
 * starts an async sequence. That sequence turns on the camera datamosh effect, loads the next
 * level's scenes and fades the effect out.
 */
using System;
using Cysharp.Threading.Tasks;
using FMODUnity;
using SysaNex.CoreAI;
using PrimeTween;
using UnityEngine;
using UnityEngine.Events;

public class CollectQuestLine : MonoBehaviour
{
	public GameLevel _nextLevel = GameLevel.MinigameGreenRedLight;
	public float _datamoshOffTime = 0.2f;
	private int custardsCollected;
	public STR.FloatRange _tinkyAfkAfterCollect = new(30, 60);

	[Space]
	public Tinky _tinky;
	public CustardCollectEvent[] _events;
	public ExcelElement _collectLabel;
	public int _custardsToCollect = 8;

	// Start is called once before the first execution of Update after the MonoBehaviour is created
	void Start()
	{
		custardsCollected = 0;
		FindObjectsByType<Custard>(FindObjectsSortMode.None);
		// The formatter replaces "{}" with the live count, e.g. "Collect Custards: 3/8".
		Objectives.SetObjective(CollectQuest.CollectCustards, ExcelElement.MakeFallback(_collectLabel, "Collect Custards: {}"),
			objectiveText => objectiveText.Replace("{}", $"{custardsCollected}/{_custardsToCollect}"));
		Custard.OnCollected += OnCustardCollected;
	}

	private void OnDestroy()
	{
		Custard.OnCollected -= OnCustardCollected;
	}

	public void OnCustardCollected(Custard obj)
	{
		custardsCollected++;

		// The AFK time is drawn once per pickup, then may be replaced by a matching event's
		// override.
		var afkTime = _tinkyAfkAfterCollect.Random();

		for (var eventIndex = 0; eventIndex < _events.Length; eventIndex++)
		{
			var evt = _events[eventIndex];

			// Only events whose custardCount equals the new total fire. Several may share a count,
			// and for those the last one with SpecificAFKTime sets the AFK time.
			if (evt.custardCount != custardsCollected)
				continue;

			if (evt.flags.HasFlag(CustardCollectEvent.Flags.ChangePursuitLevel))
			{
				_tinky.SetDifficultyLevel(evt.tinkyDifficultyLevel);
			}

			if (evt.flags.HasFlag(CustardCollectEvent.Flags.SpecificAFKTime))
			{
				afkTime = evt.afkTimeOverride;
			}

			evt.@event.Invoke();
		}
		
		// Uses == so that only the pickup reaching the target triggers the finish; extra pickups
		// past it start no further sequence.
		if (custardsCollected == _custardsToCollect)
		{
			_tinky.AddDipsyAFK(1e8f);
			FinishNightCollectSequence(_nextLevel, _datamoshOffTime).Forget();
		}
		else if (custardsCollected < _custardsToCollect)
		{
			_tinky.AddDipsyAFK(afkTime);
		}
	}
	
	/// <summary>
	/// Static and fed by parameters, so it reads no fields of this component while scenes load; the
	/// pause block lasts until the method returns.
	/// </summary>
	private static async UniTask FinishNightCollectSequence(GameLevel nextLevel, float noUpdateTime)
	{
		using var _ = GameTime.PauseBlockScope();

		Debug.Log("Collected all custards!");
		await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
		MainCamera.Datamosh.enabled = true;
		
		await UniTask.Delay(TimeSpan.FromSeconds(2.5f));
		// Holds noUpdateTime far ahead of Time.time during the load, then sets it to now plus
		// noUpdateTime before the fade-out.
		MainCamera.Datamosh.noUpdateTime = Time.time + 1e6f;
		await UniTask.Yield();
		await STR.GameSceneManager.LoadScenes(STR.GameLevelDatabase.GetScenes(nextLevel), STR.SceneLoadFlags.None);
		MainCamera.Datamosh.noUpdateTime = Time.time + noUpdateTime;
		await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
		MainCamera.Datamosh.FadeOut = true;
	}

	[Serializable]
	public struct CustardCollectEvent
	{
		[Flags]
		public enum Flags
		{
			None = 0,
			/// <summary>
			/// The values are 2 and 4, so a flags value of 6 enables both behaviours.
			/// </summary>
			ChangePursuitLevel = 1 << 1,
			SpecificAFKTime = 1 << 2,
		}
		
		public string name;
		public int custardCount;
		public Flags flags;
		public int tinkyDifficultyLevel;
		public float afkTimeOverride;
		public UnityEvent @event;
	}
}
