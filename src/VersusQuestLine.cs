/*
 * Runs the versus mode's objectives, music and ending. Start builds a repeated "kill him"
 * objective text, counts the custards present as the total, and shows a collected/total counter
 * that each Custard.OnCollected event refreshes. It also starts an FMOD snapshot, which OnDestroy
 * stops. Update keeps the base music track playing and feeds it the CollectAI's current health.
 * TinkyDied plays the ending slides, holds four seconds, then loads the next level while muting
 * audio every frame.
 */
using System;
using System.Text;
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using FMODUnity;
using SysaNex;
using SysaNex.UI;
using UnityEngine;

public class VersusQuestLine : MonoBehaviour
{
	StringBuilder b = new(1024);
	private EventInstance versusSoundSnapshot;

	private string killHimText;
	public int _killHimRepetition = 100;

	private int collectedCustardCount;
	private int custardTotalCount;

	public CollectAI _collectAi;
	[Space]
	public ExcelElement _custardCollectedLabel;
	public ExcelElement _killHimLabel;
	[Space]
	public EventReference _musicRef;
	public EventReference _versusSoundSnapshotRef;

	[Space]
	public GameLevel _nextLevel;

	// Start is called once before the first execution of Update after the MonoBehaviour is created
	void Start()
	{
		CreateKillHimText();
		
		Custard.OnCollected += CustardOnOnCollected;
		Localization.OnLanguageChanged += OnLanguageChange;

		// Counted once here, so the total is the number of custards in the loaded scenes at Start.
		custardTotalCount = FindObjectsByType<Custard>(FindObjectsSortMode.None).Length;

		Objectives.SetObjective(VersusObjective.Counter, ExcelElement.Make(GetCollectText()));
		Objectives.SetObjective(VersusObjective.KillHim, ExcelElement.Make(killHimText));
		
		versusSoundSnapshot = RuntimeManager.CreateInstance(_versusSoundSnapshotRef);
		versusSoundSnapshot.start();
	}

	private void OnDestroy()
	{
		versusSoundSnapshot.stop(STOP_MODE.ALLOWFADEOUT);
		
		Custard.OnCollected -= CustardOnOnCollected;
		Localization.OnLanguageChanged -= OnLanguageChange;
	}

	private void Update()
	{
		MusicTrackChange trackChange = AudioSystem.PlayMusic(MusicChannel.Base, _musicRef);
		// Passed as the FMOD parameter "TinkyHitsRemain" on every frame.
		trackChange.evt.setParameterByName("TinkyHitsRemain", (float)_collectAi._currentHealth);
	}

	private void OnLanguageChange()
	{
		CreateKillHimText();
		Objectives.SetObjective(VersusObjective.KillHim, ExcelElement.Make(killHimText));
	}

	private void CreateKillHimText()
	{
		// Caching for targets
		b.Clear();
		
		if (!_killHimLabel)
		{
			// Falls back to a lookup by key when the inspector field is empty.
			_killHimLabel = Localization.FindElement("OBJ_KILL_HIM");
		}
		// Each copy gets a trailing space: 100 copies of "KILL HIM " make 900 characters, within
		// the builder's initial 1024 capacity.
		string s = _killHimLabel.ReadLocalized(0, "KILL HIM") + " ";
		for (int i = 0; i < _killHimRepetition; i++)
		{
			b.Append(s);
		}

		killHimText = b.ToString();
	}

	private void CustardOnOnCollected(Custard obj)
	{
		collectedCustardCount++;
		Objectives.SetObjective(VersusObjective.Counter, ExcelElement.Make(GetCollectText()));
	}

	/// <summary>
	/// Replaces "{}" in the localized label, e.g. 3 of 12 collected gives "3/12".
	/// </summary>
	private string GetCollectText() => _custardCollectedLabel.ReadLocalized().Replace("{}", $"{collectedCustardCount}/{custardTotalCount}");

	public async UniTask TinkyDied(int clipIndex)
	{
		using var _ = GameTime.PauseBlockScope();
		Debug.Log("Tinky died");

		await UniTask.Delay(TimeSpan.FromSeconds(.5f));

		ScreamerManager.Instance.PlaySpecialScreamer(Screamer.VersusSlides, clipIndex: clipIndex);
		while (ScreamerManager.Instance.isPlaying)
		{
			AudioSystem.MuteMusic();
			AudioSystem.MuteEnvironment();
			
			await UniTask.Yield();
		}

		ScreenOverlay.FadeIn(0f);
		{
			// Stay in the last screamer frame for 4 more seconds, until faded
			float delay = 0f;
			while (delay < 4f)
			{
				// Counts GameTime.deltaTime toward 4 seconds, muting music and environment on
				// every frame.
				delay += GameTime.deltaTime;
				AudioSystem.MuteMusic();
				AudioSystem.MuteEnvironment();
				
				await UniTask.Yield();
			}
		}

		UniTask loading = STR.GameSceneManager.LoadScenesWithFade(_nextLevel, 0f, .15f);
		// Polls the load task each frame so audio stays muted until loading leaves Pending.
		while (loading.Status == UniTaskStatus.Pending)
		{
			AudioSystem.MuteEnvironment();
			AudioSystem.MuteMusic();
			
			await UniTask.Yield();
		}
	}
}
