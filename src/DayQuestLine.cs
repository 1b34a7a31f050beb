/*
 * Drives the day quest. Start registers the search objectives, and notes and finds report in
 * through CollectNote, OnFoundWhite, OnCaveNote and OnUsedElectricBox, which complete objectives
 * and set Tinky's AFK time and difficulty. Update keeps Tinky idle until the first counted note.
 * Once Objectives reports none in progress, Update enables the escape hatch and sets the go-back
 * objective, and that block repeats every frame afterwards.
 */
using SysaNex.CoreAI;
using UnityEngine;
using STR;

public class DayQuestLine : MonoBehaviour
{
	public bool hasCaveNote, foundWhite;
	private int collectedNotes;

	public int _notesToCollect;
	public Tinky _tinky;
	[Min(0.1f)]
	public float _tinkySpawnAfterFirstNote = 15f;
	public float _tinkySpawnAfterNoteDelay = 4f;

	[Space]
	public float _tinkyAFKOnLastNote;

	[Space]
	public EscapeHatch _escape;

	[Space]
	public ExcelElement _findWhite;
	public ExcelElement _findChildren, _searchCaves, _searchBeach, _searchDome, _searchStorageBasement, _searchLoop, _goBack;

	[Space]
	public int _difficultyLevelAfterLastNote;

	// Start is called once before the first execution of Update after the MonoBehaviour is created
	void Start()
	{
		Objectives.SetObjective(DayObjective.OBJ_DAY_SEARCH_WHITE, _findWhite);
		Objectives.SetObjective(DayObjective.SEARCH_CAVES, _searchCaves);
		Objectives.SetObjective(DayObjective.SEARCH_BEACH, _searchBeach);
		Objectives.SetObjective(DayObjective.SEARCH_DOME, _searchDome);
		Objectives.SetObjective(DayObjective.SEARCH_BASEMENT, _searchStorageBasement);
		Objectives.SetObjective(DayObjective.SEARCH_LOOP, _searchLoop);
	}

	private void Update()
	{
		if (collectedNotes == 0)
		{
			// Keep inactive until 1st note is collected
			_tinky.AFK_Max(1e8f);
			_tinky.SetNextEncounter(TinkyEncounter.RunFromBehind);
		}

		// Wait until quest completion
		if (Objectives.AreAnyInProgress())
			return;

		// Sequence time.
		_escape.m_IsUsable = true;
		_tinky.SetDifficultyLevel(_difficultyLevelAfterLastNote);
		_tinky.AFK_Min(_tinkyAFKOnLastNote);
		Objectives.SetObjective(DayObjective.OBJ_DAY_GO_BACK, _goBack);
	}

	public void OnUsedElectricBox()
	{
		Objectives.CompleteObjective(DayObjective.SEARCH_BASEMENT);
	}

	public void CollectNote(DayObjective objective, bool spawnTinky)
	{
		// The cave note returns early, so it never adds to collectedNotes or changes the AFK
		// schedule.
		if (objective == DayObjective.SEARCH_CAVES)
		{
			OnCaveNote();
			return;
		}

		if (spawnTinky)
		{
			// Order matters: with _notesToCollect of 1 the first-note branch wins. With 5 notes,
			// count 0 is the first, counts 1 to 3 use the short delay and count 4 is the last.
			if (collectedNotes == 0)
			{
				// Set tinky AFK off
				_tinky.AFK_Min(_tinkySpawnAfterFirstNote);
			}
			else if (collectedNotes == _notesToCollect - 1)
			{
				_tinky.AFK_Set(_tinkyAFKOnLastNote);
				_tinky.SetDifficultyLevel(_difficultyLevelAfterLastNote);
			}
			else if (collectedNotes > 0)
			{
				_tinky.AFK_Min(_tinkySpawnAfterNoteDelay);
			}
		}

		collectedNotes++;
		// Passing Invalid still counts the note but completes no objective.
		if (objective != DayObjective.Invalid)
		{
			Objectives.CompleteObjective(objective);
		}
	}

	public void OnFoundWhite()
	{
		foundWhite = true;
		Objectives.CompleteObjective(DayObjective.OBJ_DAY_SEARCH_WHITE);
		RefreshCavesObj();
	}

	public void OnCaveNote()
	{
		hasCaveNote = true;
		RefreshCavesObj();
	}

	private void RefreshCavesObj()
	{
		// The caves objective needs both the White find and the cave note, in either order.
		if (foundWhite && hasCaveNote)
		{
			Objectives.CompleteObjective(DayObjective.SEARCH_CAVES);
		}
	}
}
