/*
 * Pickup bunny that the player collects into the inventory. Its description switches between day
 * and night text by story chapter, and it cannot be used while one is already carried. Taking it
 * frees an enclosing trap and touches Tinky's AFK state, then hides or destroys the bunny.
 */
using UnityEngine;
using STR;
using SysaNex;
using SysaNex.CoreAI;

public class Bunny : Interactable
{
    public bool _dontDestroy;

	[Space]
	public bool _isDayBunny;
	public bool _canTakeDayBunny;

	public ExcelElement _refuseTakeDialogue;
	public ExcelElement _takeDialogue;
	
	public ExcelElement _description;
	public ExcelElement _nightDescription;
	public ExcelElement _friendDescription;

	int labelToShow;

    public override string GetDescription(bool justSelected)
	{
		// Day and Dusk use the day text; every other chapter falls through to the night text.
		GameStoryChapter chapter = (GameStoryChapter)GameState.gameplay.chapter;
		if (chapter == GameStoryChapter.Day || chapter == GameStoryChapter.Dusk)
		{
			return _description.ReadLocalized();
		}
		else
		{
			return _nightDescription.ReadLocalized();
		}
	}

	public override IconStatus GetInteractableStatus(in RaycastHit hit)
	{
		// Blocks a second pickup while the inventory already reports a bunny; otherwise the base
		// usability rules apply.
		if (Player.Instance.Inventory.HasBunny())
		{
			return IconStatus.NonInteractable;
		}
		else
		{
			return base.GetInteractableStatus(in hit);
		}
	}

	public override void Interact()
    {
		// Everything below runs only when GiveBunny reports success, so a failed give leaves the
		// trap, Tinky and this object untouched.
		if (Player.Instance.Inventory.GiveBunny())
        {
            var trap = GetComponentInParent<Trap>();
            if (trap)
                trap.BreakFree(null);

            if (Tinky.instance != null)
            {
                // Calls AFK_Add(20f) only while Tinky's state is AFK.
                if (Tinky.instance.state == TinkyState.AFK)
                    Tinky.instance.AFK_Add(20f);
            }
        
            // _dontDestroy keeps the object in the scene, inactive, instead of destroying it.
            if (_dontDestroy)
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
