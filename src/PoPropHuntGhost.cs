/*
 * Runs a ghost that hides, then after a spawn timer possesses a custard near the player and guards
 * it. While Hidden, Update counts the timer down, picks a custard and moves the body there. While
 * guarding, it drives an area post-process by player distance, goes back into hiding if the player
 * moves too far away, and attacks if the custard disappears. Kill must be called every frame to
 * drain health, and at zero the ghost hides again. State changes go through SetStateRoutine, which
 * holds Transition while it runs so that Update skips both state blocks.
 */
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using FMODUnity;
using SysaNex;
using SysaNex.CoreAI;
using STR;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class PoPropHuntGhost : MonoBehaviour
{
	public enum State
	{
		/// <summary>
		/// Held while SetStateRoutine or Attack runs; Update's switch and health block do nothing
		/// in this state.
		/// </summary>
		Transition = -1,
		Hidden,
		GuardCustard
	}

	[NonSerialized] public List<Custard>   custards = new List<Custard>();
	[NonSerialized] public State      state;
	[SerializeField]
	int                   _damageOnAlert              = 20;
	[SerializeField]
	float                 _hintAppearDistance         = 10;
	bool                  dead;
	/// <summary>
	/// Set by Kill and used up by the next Update, so damage counts only on frames where Kill was
	/// called.
	/// </summary>
	bool                  damaged;
	public bool		      hintAppeared;
	[NonSerialized] public float      spawnTimer;
	int                   spawnCount;
	/// <summary>
	/// Seconds of continuous Kill calls left; refilled to _timeToKill each time the ghost starts
	/// guarding.
	/// </summary>
	float                 health;
	EventInstance         deathSound;
	[NonSerialized] public Custard    favoriteCustard;

	[SerializeField] private bool _isClawy;
	[SerializeField] private bool _autoFindCustards;
	[SerializeField] private Transform              _body;
	[SerializeField] private Animator               _animator;
	[Space]
	[SerializeField] public STR.FloatRange[]        _spawnTimeRange;
	[Space]
	[SerializeField] private float                  _custardSpawnRange;
	[SerializeField] private float                  _custardDespawnRange;
	public HashedString[]        _custardSpawnPoses;
	[SerializeField] private float                  _custardBodyElevate;
	[Space]
	[SerializeField] private DipsyAI                _dipsy;
	[SerializeField] private LaaLaaAI               _laaLaa;
	[Space]
	[SerializeField] private EventReference         _poAlertSoundRef;
	[SerializeField] private EventReference         _poAreaHintSoundRef;
	[SerializeField] private EventReference         _poSpawnSoundRef;
	[SerializeField] private EventReference         _poKillSoundRef;
	[Space]
	[SerializeField] private float                  _timeToKill;
	[SerializeField] private PostProcessVolume      _killEffectVolume;
	[SerializeField] private PostProcessVolume      _spawnEffectVolume;
	[SerializeField] private PostProcessVolume      _areaEffectVolume;
	[FormerlySerializedAs("_alerAreaEase")]
    [SerializeField] private EaseCurve               _alertAreaEase;
	[Space]
	[SerializeField] private STR.FloatRange          _alertAreaRange = (1f, 2f);
	[Space]
	[SerializeField] public Custard                 _hackCustard;
	[SerializeField] private UnityEvent             _hackPickup;

	void Start()
	{
		// A hack custard skips the search and is guarded at once. Without auto-find, the list
		// stays empty unless filled from outside, so Hidden finds no custard.
		if (_hackCustard)
			favoriteCustard = _hackCustard;
		else if (_autoFindCustards)
			custards        = FindObjectsOfType<Custard>().ToList();

		if (_hackCustard)
			SetState(State.GuardCustard, true, true);
		else
			SetState(State.Hidden, true,  true);
	}
	void ReleaseDeathSound()
	{
		if (deathSound.isValid())
		{
			deathSound.stop(STOP_MODE.ALLOWFADEOUT);
			deathSound.release();
		}
		// Resetting to default makes isValid false, so later isValid checks skip this handle.
		deathSound = default;
	}
	void CreateDeathSound()
	{
		// Any previous instance is stopped first so only one kill sound exists; the new one sits
		// one unit above the ghost.
		ReleaseDeathSound();
		deathSound = RuntimeManager.CreateInstance(_poKillSoundRef);
		deathSound.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position + Vector3.up));
		deathSound.start();
	}
	
	void Update()
	{
		if (GameTime.IsPaused)
			return;
		
		for (var i = 0; i < custards.Count; i++)
		{
            // Destroyed custards compare false through Unity's object check and are removed; i
            // steps back so the next item is not skipped.
            if (!custards[i])
            {
                custards.RemoveAt(i);
                i--;
                continue;
            }
        }
		
		switch (state)
		{
			case State.Transition:
				break;
			case State.Hidden:
				// The alert sound plays only on the frame the timer crosses zero. After that the
				// timer stays negative, and a custard is sought again each frame until one
				// qualifies.
				var       prevTimer = spawnTimer;
				spawnTimer -= GameTime.deltaTime;
				if (spawnTimer < 0)
				{
					if (prevTimer > 0) { RuntimeManager.PlayOneShot(_poAlertSoundRef, GetRandomPointAroundPlayer()); }

					favoriteCustard = SelectFavoriteCustard();
					if (favoriteCustard)
					{
						// A custard may give its own spawn point; otherwise the body floats
						// _custardBodyElevate above it.
						if (favoriteCustard._specialPoSpawn)
							_body.position = favoriteCustard._specialPoSpawn.transform.position;
						else
							_body.position = favoriteCustard.transform.position + Vector3.up * _custardBodyElevate;

						SetState(State.GuardCustard, true, true);
					}
				}

				break;
			case State.GuardCustard:
				if (!favoriteCustard || !favoriteCustard.isActiveAndEnabled)
				{
					// Attack sets Transition before its first await, so this branch fires only
					// once.
					Attack().AttachExternalCancellation(destroyCancellationToken).Forget();
				}
				else
				{
					float distance = Player.Instance.transform.position.DistanceTo(favoriteCustard.transform.position);
					// The weight grows as the player nears the custard and is eased toward the
					// curve value by four times the frame time each frame.
					float areaWeight = 1 - _alertAreaRange.InverseLerp(distance);
					_areaEffectVolume.weight = Mathf.Lerp(_areaEffectVolume.weight, _alertAreaEase.Evaluate(areaWeight), Time.deltaTime * 4f);

					if (distance <= _hintAppearDistance && !hintAppeared && !GameState.gameplay.level.IsArcade())
                    {
						InventoryGUI.Hint(InventorySlot.Camera);
						hintAppeared = true;
                    }
					
					// With a hack custard, the ghost never leaves because of distance.
					if (distance > _custardDespawnRange && !_hackCustard)
						SetState(State.Hidden, false, true);
				}
				break;
		}

		if (state == State.GuardCustard)
		{
			// Example: with a _timeToKill of 3, three seconds of unbroken Kill calls empty health,
			// and each frame without a call regains that frame's time, capped at full.
			if (damaged)
			{
				health  -= GameTime.deltaTime;
				damaged =  false;
			}
			else
			{
				health += GameTime.deltaTime;
				health =  Mathf.Min(_timeToKill, health);
			}

			if (deathSound.isValid())
				deathSound.setParameterByName("FigureHealth", Mathf.Clamp01(health / _timeToKill));
			// The kill effect rises from 0 at full health to 1 at zero health.
			var t = 1 - (health / _timeToKill);
			_killEffectVolume.weight = t;

			if (health <= 0.0f)
			{
				// The kill sound is released without a stop, and clearing the handle keeps
				// ReleaseDeathSound in the following SetState from fading it out.
				deathSound.setParameterByName("FigureHealth", 0);
				deathSound.release();
				deathSound = default;
				GameAnalytics.RecordEvent(GameAnalyticEvent.KilledPo, 0, "");
				SetState(State.Hidden, true, true);
			}
		}
	}

	private async UniTask Attack()
	{
		state = State.Transition;
		GameAnalytics.RecordEvent(GameAnalyticEvent.AgroedPo, 0, "");
		
		if (!_isClawy)
			ScreamerManager.Instance.PlaySpecialScreamer(Screamer.PoAgro, false);

		// In the basement quest, the checkpoint restart replaces the damage, and the hack custard
		// becomes the favorite again.
		if (BasementQuestLine.instance)
		{
			BasementQuestLine.RestartFromCheckpoint();
			favoriteCustard = _hackCustard;
		}
		else
		{
            // Damage waits until the screamer finishes.
            while (ScreamerManager.Instance.isPlaying)
                await UniTask.Yield();

            Player.Instance.Health.Damage(DamageSource.Po, _damageOnAlert);
            SetState(State.Hidden);
        }
	}

	/// <summary>
	/// Fire-and-forget and cancelled if the object is destroyed; effect asks for the night-vision
	/// flash.
	/// </summary>
	public void SetState(State s, bool resetSpawnTimer = true, bool effect = true) =>
		SetStateRoutine(s, resetSpawnTimer, effect).AttachExternalCancellation(destroyCancellationToken).Forget();
	async UniTask SetStateRoutine(State s, bool resetSpawnTimer = true, bool effect = true)
	{
		state = State.Transition;
		Debug.Log($"PO SET STATE BEGIN: {s.ToString()}");
		// The flash shows only when the night-vision camera is equipped, and it delays the state
		// change by 0.25 s.
		if (effect && Player.Instance.Inventory.CurrentEquipped is NightVisionCamera)
		{
			_spawnEffectVolume.enabled = true;
			RuntimeManager.PlayOneShot(_poSpawnSoundRef);
			await UniTask.Delay(TimeSpan.FromSeconds(0.25f));
			_spawnEffectVolume.enabled = false;
		}

		if (s is State.Hidden)
		{
			_areaEffectVolume.weight = 0;
			if (favoriteCustard)
				favoriteCustard.possesed &= ~(CustardPossesedFlags.Po);
			if (resetSpawnTimer)
				spawnTimer = _spawnTimeRange[spawnCount].Random();
			_body    .gameObject.SetActive(false);
			_killEffectVolume.weight = 0;
			ReleaseDeathSound();
		}
		else if (s is State.GuardCustard)
		{
			_areaEffectVolume.weight = 0;
			// Needs favoriteCustard to be set; the possession flag is removed again on Hidden.
			favoriteCustard.possesed |= (CustardPossesedFlags.Po);
			CreateDeathSound();
			health = _timeToKill;
			_body.gameObject.SetActive(true);
			_animator.Play(_custardSpawnPoses[Random.Range(0, _custardSpawnPoses.Length)]);
			// Evaluating the animator at zero time applies the chosen pose straight away.
			_animator.Update(0);
		}
		Debug.Log($"PO SET STATE END: {s.ToString()}");
		state = s;
	}

	/// <summary>
	/// Returns the first custard in list order that LaaLaa is not using and that lies farther than
	/// 10 units but closer than _custardSpawnRange from the player, or null.
	/// </summary>
	Custard SelectFavoriteCustard()
	{
		var playerPos = Player.Instance.transform.position;
		for (var i = 0; i < custards.Count; i++)
		{
			var custard = custards[i];
			if (_laaLaa && _laaLaa.favoriteCustard == custard)
				continue;

			var distance = custard.transform.position.DistanceTo(playerPos);
			if (distance < _custardSpawnRange && distance > 10)
				return custard;
		}

		return null;
	}

	public void Kill() => damaged = true;
	
	Vector3 GetRandomPointAroundPlayer()
	{
		// The int Range overload gives a whole-degree angle from 0 to 358 and a whole-unit
		// distance from 3 to 7.
		float angle    = UnityEngine.Random.Range(0, 359);
		float distance = UnityEngine.Random.Range(3, 8);

		Vector3 direction = Quaternion.AngleAxis(angle, Vector3.up) * Player.Instance.transform.forward;

		Vector3 retVal = Player.Instance.transform.position - direction * distance;

		return retVal;
	}
}
public static class GhostCommands
{
	/// <summary>
	/// Console command that overwrites the spawn timer of a ghost found in the scene; a small
	/// positive value makes the alert play within the next Hidden frames.
	/// </summary>
	[SysaNex.Debugging.ConsoleMethod("po_time", "", true)]
	public static void AgroPo(float t)
	{
		var ghost = UnityEngine.Object.FindObjectOfType<PoPropHuntGhost>();
		ghost.spawnTimer = t;
	}

    /// <summary>
    /// Console command that does the same for a LaaLaaAI spawn timer.
    /// </summary>
    [SysaNex.Debugging.ConsoleMethod("laalaa_time", "", true)]
    public static void AgroLaaLaa(float t)
    {
        var well = UnityEngine.Object.FindObjectOfType<LaaLaaAI>();
        well.spawnTimer = t;
    }
}
