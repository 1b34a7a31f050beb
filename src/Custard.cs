/*
 * Collectable custard whose hold time switches with its possessed flags and which cannot be used
 * in the MainlandVersus level. Collecting it plays a sound, raises the static OnCollected event,
 * then hides or destroys the object. If its ghost is guarding it, collection also runs a timed
 * pair of special events.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using System;
using STR;
using SysaNex;


public class Custard : Interactable
{
	public static event Action<Custard> OnCollected;

	public bool _dontDestroy;

	public PoPropHuntGhost _ghost;
	public bool _disallowGhostActivity;
	[NonSerialized]
	public CustardPossesedFlags possesed;
	
	public float _normalInteractTime;
	public float _possesedInteractTime;

	public Transform _specialLaaLaaSpawn;
	public Transform _specialPoSpawn;

	public FMODUnity.EventReference m_InteractSound;
	public ExcelElement m_Description;

	public UnityEngine.Events.UnityEvent _specialEventBegin;
	public UnityEngine.Events.UnityEvent _specialEvent;

	protected override void Update()
	{
		base.Update();

		// Any possessed flag selects the possessed hold time. This is rechecked every frame, so a
		// change applies at once.
		if (possesed != 0)
		{
			m_HoldDuration = _possesedInteractTime;
		}
		else
		{
			m_HoldDuration = _normalInteractTime;
		}
	}

	public override IconStatus GetInteractableStatus(in RaycastHit hit)
	{
		bool blocked = GameState.gameplay.level == GameLevel.MainlandVersus;
		if (blocked)
		{
			return IconStatus.NonInteractable;
		}
		return base.GetInteractableStatus(in hit);
	}

	public override string GetDescription()
	{
		return m_Description.ReadLocalized();
	}

	public override void Interact()
	{
		FMODUnity.RuntimeManager.PlayOneShot(m_InteractSound);

		// Listeners run before the object is removed.
		OnCollected?.Invoke(this);
		Remove();

		if (_ghost != null && _ghost.state == PoPropHuntGhost.State.GuardCustard)
		{
			RemoveWall().Forget();
		}
	}
	
	private void Remove()
	{
		// Destroy or disable
		if (_dontDestroy)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Holds a pause block for its whole run, fires the begin event, then fires the main event 0.3
	/// seconds later.
	/// </summary>
	async UniTask RemoveWall()
	{
		using PauseBlock _ = GameTime.PauseBlockScope();
		_specialEventBegin.Invoke();

		await UniTask.Delay(TimeSpan.FromSeconds(0.3f));
		_specialEvent.Invoke();
	}
	
	/// <summary>
	/// Same collection as Interact, but without the sound or the ghost check.
	/// </summary>
	public void Collect()
	{
		OnCollected?.Invoke(this);
		Remove();
	}
}
