using SysaNex.CoreAI;
using UnityEngine;

/// <summary>
/// Dusk sequence: trapping the creature makes the key usable, and taking the key opens the basement
/// and raises difficulty.
/// </summary>
public class DuskQuestLine : MonoBehaviour
{
	private bool chanceHitPlayed = false;

	public Tinky _tinky;
	public DuskBasementDoor _basementDoor;
	[UnityEngine.Serialization.FormerlySerializedAs("m_TinkyKey")]
	public TinkyKey _tinkyKey;

	[Space]
	public ExcelElement _takeKeyBack;
	public ExcelElement _goToBasement;

	[Space]
	public ExcelElement _chanceHint;
	public ExcelElement _trapHint;

	[Space]
	public int _difficultyLevelAfterFirstChase;
	public int _difficultyLevelAfterKeyTake;

	// Start is called once before the first execution of Update after the MonoBehaviour is created
	void Start()
	{
		_tinky.OnGotTrapped += () =>
		{
			// The hint plays only on the first trap, while the key is made usable on every trap.
			if (!chanceHitPlayed)
			{
				// Play Sound of how close was that
				chanceHitPlayed = true;
				Dialogue.Play(_chanceHint);
			}
			_tinkyKey.m_IsUsable = true;
		};

		// Hint about the basement
		Objectives.SetObjective(DuskObjectives.TakeKey, _takeKeyBack);
		Objectives.SetObjective(DuskObjectives.GoToTheBasement, _goToBasement);

		// Just for safety
		_tinkyKey.gameObject.SetActive(true);
		_tinkyKey.KeyCollected += () =>
		{
			Objectives.CompleteObjective(DuskObjectives.TakeKey);
			_basementDoor.isOpen = true;

			// Set tinky to Rage state
			_tinky._rageAllowed = true; // Scary
			_tinky.SetDifficultyLevel(_difficultyLevelAfterKeyTake);
		};
	}

	private void Update()
	{
		// Also checked each frame so the key becomes usable if the creature is already trapped
		// when the event fires.
		if (_tinky.state == TinkyState.Trapped && _tinkyKey)
		{
			_tinkyKey.m_IsUsable = true;
		}
	}
}
