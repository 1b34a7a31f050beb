/*
 * A bear trap that can be armed, can close on anything ITrappable inside its radius, can be picked
 * up once closed, or can be destroyed. The serialized state picks the starting animation in Start.
 * Update springs a Jumpscare trap when the player comes near. While it holds no target, Update
 * scans an overlap sphere and closes on the first valid target. Once a target is caught, Update
 * calls OnStayInTrap on it every frame until it returns false. trapOwner blocks the scan until the
 * collider that placed the trap has left the sphere.
 */
using SysaNex;
using UnityEngine;
using STR;
using STR.AI2;
using FMODUnity;
using FMOD.Studio;

public interface ITrappable
{ 
    /// <summary>
    /// With the default bodies, a target in the trap gets the walk-in callback again every frame
    /// and stays held.
    /// </summary>
    void OnWalkedIntoTrap(Trap trap) { }

    bool OnStayInTrap(Trap trap) 
    {
		OnWalkedIntoTrap(trap);
        return true;
    }
}

[Unity.AI.Navigation.ExcludeFromNavmesh]
public class Trap : Interactable
{
	public TrapState state;
    public EventReference BeartrapSounds;
    public EventReference BeartrapDestroy;
    public GameObject TrapPartsParticle;
    public GameObject CaughtBunny;
    public ExcelElement Description;
    public bool IsChinese;
    public ExcelElement DialogueOnBreak;
    public ExcelElement[] NoUseDialogues;

    EventInstance currentInstance;
    Collider trapOwner;
    Animator animator;
    UnityEngine.AI.NavMeshObstacle obstacle;
    readonly Collider[] colliders = new Collider[50];
    AnimatorStateInfo currentStateInfo;
	ITrappable currentTarget;

	public float OverlapRadius = 0.4f, JumpscareDistance = 5f;

    #region Unity Functions

    void Awake()
    {
        animator = GetComponent<Animator>();
        obstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>();
    }

	protected override void Start()
	{
		base.Start();
        switch (state)
		{
		    case TrapState.Closed:
			    CaughtBunny.SetActive(false);
                break;
            case TrapState.Armed:
			case TrapState.ArmedByPlayer:
			case TrapState.Jumpscare:
                // Only a level-placed Armed trap has no hold time; the other states keep their
                // configured hold duration.
                if (state == TrapState.Armed) m_HoldDuration = 0;
			    CaughtBunny.SetActive(false);
                animator.Play("Opened");
                // Player-armed and jumpscare traps don't act as NavMesh obstacles, so agents don't
                // path around them.
                if (state == TrapState.ArmedByPlayer || state == TrapState.Jumpscare)
		        {
                    obstacle.enabled = false;
		        }
                break;
            case TrapState.Bunny:
			    CaughtBunny.SetActive(true);
                animator.Play("Caught");
                break;
		    default:
		        throw new System.ArgumentOutOfRangeException();
		}
    }

    public override IconStatus GetInteractableStatus(in RaycastHit hit)
    {
        switch (state)
        {
            case TrapState.Bunny: return IconStatus.None;
	        // A trap the player armed shows as non-interactable; a level-placed armed trap is
	        // interactable only on MainlandDusk.
	        case TrapState.ArmedByPlayer: return IconStatus.NonInteractable;
	        case TrapState.Armed:
		        if (GameState.gameplay.level == GameLevel.MainlandDusk) return IconStatus.Interactable;
		        return IconStatus.None;
		}
        return base.GetInteractableStatus(in hit);
    }

    void OnDestroy() {
        currentInstance.stop(STOP_MODE.IMMEDIATE);
        currentInstance.release();
    }

    #endregion

    #region Interface Implementations

    public override string GetDescription()
    {

	    return Description.ReadLocalized(0);
    }

    public override void Interact()
    {
        if (CaughtBunny != null && CaughtBunny.activeSelf) return;
        if(IsChinese)
        {
            // With IsChinese set, any use destroys the trap with its particle and sound, plays the
            // break dialogue and skips every other branch.
            BreakFree(null, true);
            Dialogue.Play(DialogueOnBreak);
            return;
        }
        if (state == TrapState.Armed && GameState.gameplay.level == GameLevel.MainlandDusk)
        {
            // Integer Random.Range excludes the max, so index runs from 0 to Length − 1.
            int index = Random.Range(0, NoUseDialogues.Length);
            Dialogue.Play(NoUseDialogues[index]);
        }
        bool tinkyTrapped = currentTarget != null;
		// Only a closed trap holding no target can be picked up, and only if the inventory accepts
		// the item; otherwise it stays in the world.
		if (!tinkyTrapped && state == TrapState.Closed)
        {
            if (!Player.Instance.Inventory.GiveItem<TrapInv>()) return;
		    Destroy(gameObject);
        }
    }

	public void BreakFree(Collider target, bool destroy_trap = false)
	{
		if (destroy_trap)
		{
            Instantiate(TrapPartsParticle, transform.position, TrapPartsParticle.transform.rotation);
            RuntimeManager.PlayOneShot(BeartrapDestroy, transform.position);
            Destroy(gameObject);
		}
		else
		{
            // Without destroy_trap, the trap only animates shut and lets go of its target; state
            // isn't changed.
            animator.CrossFade("Closed", 0.04f);
            currentTarget = null;
		}
	}

	public void Place(Collider owner)
	{
		animator.CrossFadeInFixedTime("Opening", 0.1f);
        PlaySound(0);
        state = TrapState.ArmedByPlayer;
		// The placer can't trip the trap until it leaves the overlap sphere.
		trapOwner = owner;
	}

	public bool IsArmed()
    {
	    return state == TrapState.Armed || state == TrapState.ArmedByPlayer;
    }

    void PlaySound(int soundID)
    {
        EventDescription trapSoundDesc = RuntimeManager.GetEventDescription(BeartrapSounds);
        // Sample data is reloaded on every play; the previous currentInstance is released as it is
        // replaced.
        trapSoundDesc.unloadSampleData();
        trapSoundDesc.loadSampleData();
        currentInstance.release();
        currentInstance = RuntimeManager.CreateInstance(BeartrapSounds);
        currentInstance.set3DAttributes(transform.To3DAttributes());
        // soundID selects the clip through the event parameter: 0 on placing, 1 on catching, 2 on
        // a jumpscare snap.
        currentInstance.setParameterByName("Trap Sounds", soundID);
        currentInstance.start();
    }
	#endregion

	protected override void Update()
	{
	    base.Update();
        if (state == TrapState.Jumpscare && Vector3.Distance(transform.position, Player.Instance.transform.position) <= JumpscareDistance)
		{
	        PlaySound(2);
            animator.Play("Closing");
			state = TrapState.Closed;
		}

	    if (currentTarget != null)
	    {
	        // Checking both the current and the next animator state keeps the crossfade from
	        // restarting while it is already blending into Caught.
	        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Caught") && !animator.GetNextAnimatorStateInfo(0).IsName("Caught"))
	        {
	            animator.CrossFadeInFixedTime("Caught", 0.1f);
	        }

	        if (!currentTarget.OnStayInTrap(this))
	        {
	            enabled = false;
	            return;
	        }
	    }
	    else
		{
		    int cols = Physics.OverlapSphereNonAlloc(transform.position, OverlapRadius, colliders);
		    bool hitTrapOwner = false;
		    for (var i = 0; i < cols; i++)
		    {
		        var col = colliders[i];
		        // A collider qualifies only if its root isn't this trap, it implements ITrappable,
		        // the trap is armed, and no owner is still inside.
		        if (col.transform.root != transform && col.TryGetComponent(out ITrappable target) && IsArmed() && !trapOwner)
		        {
                    TinkyAI AI = col.GetComponent<TinkyAI>();
                    // An invulnerable Tinky ends the whole scan for this frame, including the
                    // owner check below.
                    if (AI && AI.currentTrapInvulnerability > 0) return;
					// CloseTrap sets the state to Closed, so IsArmed is false for any later
					// collider in the same loop.
					CloseTrap(target);
		        }
		        if (!hitTrapOwner && colliders[i] == trapOwner) hitTrapOwner = true;
		    }
		    if (!hitTrapOwner) trapOwner = null;
		}
	}

	public void CloseTrap(ITrappable trappable)
	{
		currentTarget = trappable;
		trappable.OnWalkedIntoTrap(this);
        PlaySound(1);
		state = TrapState.Closed;
	}

	protected override void OnDrawGizmosSelected()
	{
	    base.OnDrawGizmosSelected();
		Gizmos.color = Color.blue;
	    Gizmos.DrawSphere(transform.position, OverlapRadius);
	}
}
