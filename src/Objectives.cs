/*
 * Holds up to 36 campaign objectives on a scene singleton, keyed by enum values. The static
 * SetObjective and CompleteObjective methods turn the enum into an int slot, write the slot, raise
 * ObjectivesChanged and set a dirty flag. Update consumes that flag to play one update sound.
 * maxObjective records the highest key ever set, so AreAnyInProgress scans only that many slots.
 * The static calls log an error and do nothing until an Awake has registered the instance.
 */
using System;
using System.Linq;
using FMODUnity;
using UnityEngine;
using Unity.Collections.LowLevel.Unsafe;

public class Objectives : MonoBehaviour
{
	public static event Action ObjectivesChanged;
	
	private static Objectives instance;
	
	[NonSerialized]
	public CampaignObjective[] objectives = new CampaignObjective[36];
	private bool objectivesDirty; // For playing UI sound
	[NonSerialized]
	public int maxObjective;

	public EventReference _objectiveUpdateSoundRef;

	private void Awake()
	{
		// A second component logs an error and leaves the first registered, so the static calls
		// keep writing to the first component's array.
		if (instance)
		{
			Debug.LogError("Objectives already exist");
			return;
		}

		instance = this;
		maxObjective = 0;
    }
	
    private void OnDestroy()
    {
		// Clear to save on memory usage
		Array.Clear(objectives, 0, objectives.Length);
		maxObjective = 0;
	}

    private void Update()
	{
		// Clearing the flag here means several changes made in one frame produce one sound at
		// most.
		if(objectivesDirty)
		{
			objectivesDirty = false;
            // Hack
            // Only play sound when got diary
            // Don't play in first second of game. Start of game could be a respawn, as ShowObjectivesForHints calls SetObjective
            if (Player.timeSinceSpawn > 1 && Player.Instance.Inventory.GetItem<Diary>() != null)
            {
                RuntimeManager.PlayOneShot(_objectiveUpdateSoundRef);
            }
        }
    }

	public static void SetObjective<T>(T key, ExcelElement text, Func<string, string> format = null) where T : unmanaged, System.Enum
	{
		if (!instance)
		{
			Debug.LogError("Scene has no instance of Objectives");
			return;
		}

		// Reinterprets the enum's bits as an int, so an enum value of 5 writes slot 5. The value
		// must lie between 0 and 35, or indexing the array throws.
		int intKey = UnsafeUtility.As<T, int>(ref key);
		instance.objectives[intKey].text = text;
		instance.objectives[intKey].state = CampaignObjective.State.InProgress;
		instance.objectives[intKey].formatFunc = format;
		// Only grows. CompleteObjective never changes it, and it is reset to 0 only in Awake and
		// OnDestroy.
		instance.maxObjective = Mathf.Max(instance.maxObjective, intKey);
		ObjectivesChanged?.Invoke();
		instance.objectivesDirty = true;
    }

	public static void CompleteObjective<T>(T key, ExcelElement note = null) where T : unmanaged, System.Enum
	{
		if (!instance)
		{
			Debug.LogError("Scene has no instance of Objectives");
			return;
		}

		int intKey = UnsafeUtility.As<T, int>(ref key);
		// Marks the slot completed even if SetObjective was never called for it. The note replaces
		// any earlier note, and a null note clears it.
		instance.objectives[intKey].state = CampaignObjective.State.Completed;
		instance.objectives[intKey].note = note;
		ObjectivesChanged?.Invoke();
		instance.objectivesDirty = true;
	}

	public static bool AreAnyInProgress()
	{
		if (!instance)
			return false;

		// The upper bound is inclusive, so the slot at maxObjective is checked too.
		for (int i = 0; i <= instance.maxObjective; ++i)
        {
			if (instance.objectives[i].state == CampaignObjective.State.InProgress)
            {
				return true;
            }
		}

		return false;
	}
}
