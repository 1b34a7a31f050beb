/*
 * Drives a ghost that appears beside a randomly chosen custard and cries. From there it either
 * receives a bunny from the player or detects them and attacks. Update runs the Hidden, Visible
 * and TakeBunny logic, LateUpdate layers head look-at and a twitch layer weight over the
 * animation, and SetState applies each state's sound, visibility and bookkeeping. Detection waits
 * for a timeline marker from an FMOD event, and the static callback reaches the managed
 * DetectSoundEvents object through a pinned GCHandle passed as the event's user data. When
 * m_HackCustard or m_TeleportPoint is set, random spawning is skipped and the outcomes are tied to
 * the basement quest line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using AOT;
using FMOD.Studio;
using SysaNex;
using SysaNex.CoreAI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using FMODUnity;
using STR;

public class LaaLaaAI : MonoBehaviour
{
	/// <summary>
	/// Filled in Start from every Custard found; FindPlaceToSpawn prunes it and TakeBunnySequence
	/// removes the custard that was served.
	/// </summary>
	[NonSerialized] public List<Custard> custards;
	public FloatRange _spawnTimerRange;
	/// <summary>
	/// Seconds left before the next spawn attempt while Hidden; rerolled from _spawnTimerRange by
	/// SetState(Hidden).
	/// </summary>
	[NonSerialized] public float spawnTimer;
	public bool _autoFindCustards;

	[SerializeField] PoPropHuntGhost _po;

	[Space, SerializeField] Animator _bunnyAnimator;
	[SerializeField] Animator _lalaAnimator;
	[SerializeField] GameObject _bunnyPrefab;
	[SerializeField] Transform _bunnySpawnpoint;
	[Space, SerializeField] float _twitchingDampTime;
	[SerializeField] string _twitchingLayer;
	[Space, SerializeField] float _giveAnimationDuration;
	[SerializeField] HashedString _lalaGiveState;
	[SerializeField] HashedString _bunnyGiveState;

	[SerializeField] int _damageOnAlert = 35;

	[Space, SerializeField] Renderer m_Renderer;
	[SerializeField] Transform m_Body;
	[SerializeField] Transform m_Head;
	[SerializeField] LayerMask m_SpawnGroundMask = 1;
	[Space, SerializeField] FloatRange m_CustardSpawnDistance = (1f, 2f);
	[Space, SerializeField] float m_PreferredCustardDistance;
	[Space, SerializeField] public float m_MinSpawnDistance = 70;
	[SerializeField] public int m_MaxSpawnCount = 2;

	[Space, SerializeField] Animator m_BodyAnimator;
	[SerializeField] float m_AnimDampTime;
	[SerializeField] float m_HeadLookDampTime;
	[SerializeField] EaseCurve m_HeadLookEase;

	[Space, SerializeField] float m_PlayerDetectRadius;
	[SerializeField] HashedString m_DetectParameter;
	[Space, SerializeField] Vector2 m_ActivityTimeRange;
	[SerializeField] Vector2 m_DespawnTimeRange;

	[Header("Sounds")]
	[SerializeField] EventReference m_DetectSound;
	[SerializeField] EventReference m_CrySound;
	[SerializeField] EventReference m_GetBunnySoundRef;

	[Header("Basement Hack")]
	[SerializeField] Custard m_HackCustard;
	[SerializeField] UnityEvent m_OnTeleport;
	[SerializeField] Transform m_TeleportPoint;
	[SerializeField] ExcelElement m_BunnyDialogue;

	[NonSerialized] public Custard favoriteCustard;
	List<SpawnInfo> spawnpoints = new List<SpawnInfo>(5);
	List<Custard> farCustards = new List<Custard>();

	Vector3 lastValidLookPos;
	Quaternion headRotation;
	float headIKWeight;

	public State state;

	/// <summary>
	/// Incremented on each entry to Visible; Update stops spawning once it reaches 2.
	/// </summary>
	int spawnCounter;
	int twitchLayer;
	bool isTwitching;
	float twitchingValue;

	EventInstance detectSound;
	/// <summary>
	/// Kept in a field so the delegate stays referenced for as long as FMOD may call it.
	/// </summary>
	EVENT_CALLBACK detectSoundCallback;
	EventInstance crySound;

	DetectSoundEvents detectEvents;
	/// <summary>
	/// Pinned so its address can be handed to FMOD as user data; freed in OnDestroy.
	/// </summary>
	GCHandle detectEventsHandle;

	void Start()
	{
		isTwitching = true;
		twitchingValue = 1f;
		twitchLayer = _lalaAnimator.GetLayerIndex(_twitchingLayer);

		detectEvents = new DetectSoundEvents();
		detectEventsHandle = GCHandle.Alloc(detectEvents, GCHandleType.Pinned);

		detectSound = RuntimeManager.CreateInstance(m_DetectSound);
		detectSound.setUserData(GCHandle.ToIntPtr(detectEventsHandle));
		detectSound.setCallback(detectSoundCallback = DetectSoundEventCallback, EVENT_CALLBACK_TYPE.TIMELINE_MARKER);

		crySound = RuntimeManager.CreateInstance(m_CrySound);

		SetState(State.Hidden);
		custards = FindObjectsOfType<Custard>().ToList();

		List<Custard> shuffledCustards = new List<Custard>();
		List<Custard> tempCustards = new List<Custard>(custards);
		// Random picks without replacement: each custard is taken once, and it is dropped if ghost
		// activity is disallowed or if it lies within m_MinSpawnDistance of one already kept. With
		// a distance of 70, a custard 50 units from an earlier pick is discarded.
		while (tempCustards.Count > 0)
		{
			int roll = UnityEngine.Random.Range(0, tempCustards.Count);
			Custard pick = tempCustards[roll];

			bool canBePlaced = !pick._disallowGhostActivity;
			if (canBePlaced)
			{
				for (int i = 0; i < shuffledCustards.Count; i++)
				{
					if (pick.transform.position.DistanceTo(shuffledCustards[i].transform.position) < m_MinSpawnDistance)
					{
						canBePlaced = false;
						break;
					}
				}
			}

			if (canBePlaced)
			{
				shuffledCustards.Add(pick);
			}
			tempCustards.RemoveAt(roll);
		}

		// Precomputes a spawn position per kept custard unless a fixed hack custard is used;
		// SampleSpawnPos throws if a custard has no reachable spot.
		if (!m_HackCustard)
		{
			for (int i = 0; i < shuffledCustards.Count; i++)
			{
				var position = SampleSpawnPos(shuffledCustards[i]);
				spawnpoints.Add(new SpawnInfo
				{
					custard = shuffledCustards[i],
					position = position
				});
			}
		}
	}

	/// <summary>
	/// Static because native code calls it; the owning object is recovered from the event's user
	/// data pointer.
	/// </summary>
	[MonoPInvokeCallback(typeof(EVENT_CALLBACK))]
	static FMOD.RESULT DetectSoundEventCallback(EVENT_CALLBACK_TYPE type, IntPtr instancePtr, IntPtr parameterPtr)
	{
		var instance = new EventInstance(instancePtr);

		instance.getUserData(out IntPtr eventsPtr);

		// A zero user data pointer means no handle is attached, so nothing is done.
		if (eventsPtr != IntPtr.Zero && type == EVENT_CALLBACK_TYPE.TIMELINE_MARKER)
		{
			var parameters = (TIMELINE_MARKER_PROPERTIES)Marshal.PtrToStructure(parameterPtr, typeof(TIMELINE_MARKER_PROPERTIES));
			var eventsHandle = GCHandle.FromIntPtr(eventsPtr);
			var detectEvents = (DetectSoundEvents)eventsHandle.Target;

			// Only the marker named Stage1 advances lastEvent, which DetectSequence polls.
			if (parameters.name == "Stage1")
			{
				detectEvents.lastEvent = 1;
			}
		}

		return FMOD.RESULT.OK;
	}

	void OnDestroy()
	{
		// Both events are stopped with fade and released, then the pinned handle is freed;
		// IsAllocated skips a handle that was never created.
		if (crySound.isValid())
		{
			crySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			crySound.release();
		}

		if (detectSound.isValid())
		{
			detectSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			detectSound.release();
		}

		if (detectEventsHandle.IsAllocated)
		{
			detectEventsHandle.Free();
		}
	}

	/// <summary>
	/// Returns a spawn position and its custard, or Vector3.zero with a null custard when none
	/// remains; Update treats zero as no spot found.
	/// </summary>
	Vector3 FindPlaceToSpawn(out Custard custard)
	{
		var playerPos = Player.Instance.transform.position;
		farCustards.Clear();

		for (int i = 0; i < custards.Count; i++)
		{
			var cstrd = custards[i];
			if (!cstrd || !(cstrd.isActiveAndEnabled) || cstrd._disallowGhostActivity)
			{
				// Destroyed, disabled or ghost-disallowed custards are pruned in place; i-- keeps
				// the index on the shifted element.
				custards.RemoveAt(i--);
				continue;
			}
			// The custard _po is using is kept out of the far list, though the fallback below can
			// still choose it.
			if (_po.favoriteCustard == cstrd)
				continue;

			// Custards farther than m_PreferredCustardDistance from the player are preferred, so
			// the ghost tends to appear away from them.
			if (cstrd.transform.position.DistanceTo(playerPos) > m_PreferredCustardDistance)
			{
				farCustards.Add(cstrd);
			}
		}

		if (farCustards.Count > 0)
		{
			custard = farCustards[UnityEngine.Random.Range(0, farCustards.Count)];
			return SampleSpawnPos(custard);
		}

		if (custards.Count > 0)
		{
			custard = custards[UnityEngine.Random.Range(0, custards.Count)];
			return SampleSpawnPos(custard);
		}

		custard = null;
		return Vector3.zero;
	}

	Vector3 SampleSpawnPos(Custard c)
	{
		// A custard's _specialLaaLaaSpawn transform overrides sampling entirely.
		if (c._specialLaaLaaSpawn)
		{
			return c._specialLaaLaaSpawn.position;
		}

		var custardPosition = c.transform.position;

		// Up to 100 tries: a distance from m_CustardSpawnDistance and a random yaw give a point
		// that is mapped onto navigation within the (0.1, 20, 0.1) extents. With range (1, 2), d =
		// 1.5 at 90 degrees gives an offset of (1.5, 0, 0).
		for (int i = 0; i < 100; i++)
		{
			var d = m_CustardSpawnDistance.Random();
			var offset = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward * d;
			var situtation = custardPosition + offset;
			if (NavigationServer.MapLocation(situtation, new Vector3(0.1f, 20, 0.1f), 0, out var position))
			{
				return position;
			}
		}

		// All 100 samples failed; the exception goes to the caller, Start or Update.
		throw new Exception($"Custard '{c}' is in a very bad spot");
	}

	void Update()
	{
		if (GameTime.IsPaused)
			return;

		if (state == State.Visible)
		{
			// A lost favorite falls back to m_HackCustard; if that is also missing or the custard
			// is disabled, the ghost switches to Detect.
			favoriteCustard = favoriteCustard ? favoriteCustard : m_HackCustard;
			if (!favoriteCustard || !(favoriteCustard.isActiveAndEnabled))
			{
				SetState(State.Detect);
			}
		}
		else if (state == State.Hidden)
		{
			if (m_HackCustard)
			{
				SetState(State.Visible);
			}
			else if (custards != null && spawnCounter < 2)
			{
				spawnTimer -= GameTime.deltaTime;
				if (spawnTimer < 0)
				{
					var spawnPoint = FindPlaceToSpawn(out favoriteCustard);
					if (spawnPoint != Vector3.zero)
					{
						var up = Vector3.up;
						// Unless the custard has a special spawn, a ray from one unit above,
						// reaching 10 units down, finds the ground so the body sits on it and
						// matches its normal.
						if (!favoriteCustard._specialLaaLaaSpawn && Physics.Raycast(new Ray(spawnPoint + Vector3.up, Vector3.down), out var hit, 10f, m_SpawnGroundMask))
						{
							spawnPoint = hit.point;
							up = hit.normal;
						}

						m_Body.position = spawnPoint;
						// First face the custard horizontally, then tilt so the body's up matches
						// the ground normal while keeping that heading.
						m_Body.rotation = Quaternion.LookRotation(m_Body.position.DirectionTo(favoriteCustard.transform.position).X0Z().normalized, Vector3.up);
						m_Body.rotation = Quaternion.FromToRotation(m_Body.up, up) * m_Body.rotation;

						SetState(State.Visible);
					}
				}
			}
		}
		else if (state == State.TakeBunny)
		{
			if (favoriteCustard)
			{
				// While taking the bunny, the Lala flag is cleared from the custard every frame.
				favoriteCustard.possesed &= ~CustardPossesedFlags.Lala;
			}
		}
	}

	void LateUpdate()
	{
		if (GameTime.IsPaused)
		{
			// While paused, the stored head rotation is reapplied so the animator's pose doesn't
			// replace the look-at.
			m_Head.rotation = headRotation;
			return;
		}

		isTwitching = state == State.Visible;
		if (state is State.Visible or State.Detect)
		{
			bool isClose = Player.Instance.transform.position.DistanceTo(m_Body.position) < m_PlayerDetectRadius;
			m_BodyAnimator.SetFloat(m_DetectParameter, isClose ? 1 : 0, m_AnimDampTime, GameTime.deltaTime);

			// Head IK
			Vector3 lookDir = m_Head.position.DirectionTo(Player.CameraPosition).X0Z().normalized;
			Vector3 forward = m_Head.forward.X0Z().normalized;
			float dif = Vector3.Angle(lookDir, forward);
			// Weight grows at 1 / m_HeadLookDampTime per second while the player is within
			// m_PlayerDetectRadius and 45 degrees of the head's horizontal forward, else shrinks
			// at that rate; a 0.5 damp time takes 0 to 1 in half a second. In Detect it falls at
			// 10 per second, reaching zero within 0.1 seconds.
			if (state != State.Detect)
			{
				if (isClose && dif < 45)
				{
					isTwitching = false;
					lastValidLookPos = Player.CameraPosition;
					headIKWeight += GameTime.deltaTime * (1f / m_HeadLookDampTime);
				}
				else
				{
					headIKWeight -= GameTime.deltaTime * (1f / m_HeadLookDampTime);
				}
			}
			else
			{
				headIKWeight -= GameTime.deltaTime * 10;
			}
			headIKWeight = Mathf.Clamp01(headIKWeight);

			// lastValidLookPos only updates while the player is watched, so the head eases back
			// from the last seen camera position.
			var headLookDir = m_Head.position.DirectionTo(lastValidLookPos);
			var rot = Quaternion.LookRotation(headLookDir.normalized);
			m_Head.rotation = headRotation = Quaternion.Slerp(m_Head.rotation, rot, m_HeadLookEase.Evaluate(headIKWeight));
		}

		if (_lalaAnimator.isActiveAndEnabled)
		{
			if (isTwitching)
			{
				twitchingValue += GameTime.deltaTime * (1f / _twitchingDampTime);
			}
			else
			{
				twitchingValue -= GameTime.deltaTime * (1f / _twitchingDampTime);
			}
			twitchingValue = Mathf.Clamp01(twitchingValue);

			_lalaAnimator.SetLayerWeight(twitchLayer, twitchingValue);
		}
	}

	public void GiveBunny()
	{
		GameAnalytics.RecordEvent(GameAnalyticEvent.GaveBunnyToLaaLaa);
		StartCoroutine(TakeBunnySequence());
	}

	/// <summary>
	/// Sets state directly rather than through SetState, so no Hidden or Visible side effects run
	/// here.
	/// </summary>
	IEnumerator TakeBunnySequence()
	{
		state = State.TakeBunny;
		// Read before the animations play, so the spawned bunny lands where the hand-off started.
		var bunnyPosition = _bunnySpawnpoint.position;

		RuntimeManager.PlayOneShot(m_GetBunnySoundRef, m_Head.position);
		crySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

		_bunnyAnimator.gameObject.SetActive(true);
		_bunnyAnimator.Play(_bunnyGiveState);

		_lalaAnimator.Play(_lalaGiveState);

		yield return new WaitForSeconds(_giveAnimationDuration);

		if (GameState.GhostIsBlocked(this))
			yield break;

		if (Tinky.instance)
		{
			Tinky.instance.MakeTired();
		}

		ScreamerManager.Instance.PlaySpecialScreamer(Screamer.LaaLaaThanks);
		while (ScreamerManager.Instance.isPlaying)
		{
			yield return null;
		}

		// With a teleport point, the player is moved to a fixed view with crouching and rotation
		// blocked, and this object is deactivated; otherwise the player gets a 10 heal.
		if (m_TeleportPoint)
		{
			Player.Instance.Motor.SetPosition(m_TeleportPoint.position);
			Player.Instance.Look.SetRotation(new Vector3(23.921f, 92.297f, 0));
			Player.Instance.MoveMods.SetMoveMod("LAA_LAA", 0, MoveModType.CantCrouch | MoveModType.CantRotate, 2);

			m_OnTeleport.Invoke();

			gameObject.SetActive(false);
		}
		else
		{
			Player.Instance.Health.Heal(10);
		}

		_bunnyAnimator.gameObject.SetActive(false);

		// Removing the served custard keeps FindPlaceToSpawn from picking it again.
		custards.Remove(favoriteCustard);

		var rot = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up);
		var go = Instantiate(_bunnyPrefab, bunnyPosition, rot);
		// Instantiate places the bunny in the active scene, so it is moved into this object's
		// scene.
		SceneManager.MoveGameObjectToScene(go, gameObject.scene);
		SetState(State.Hidden);

		yield return new WaitForSeconds(1);

		if (m_BunnyDialogue)
		{
			Dialogue.Play(m_BunnyDialogue);
		}
	}

	IEnumerator DetectSequence()
	{
		// The pause block is held for the whole sequence and disposed on both the early exit and
		// the normal end.
		var pause = GameTime.PauseBlockScope();

		detectSound.set3DAttributes(m_Body.To3DAttributes());
		detectSound.start();
		// Set back to 0 here; the callback sets it to 1 when the Stage1 marker passes.
		detectEvents.lastEvent = 0;

		while (detectEvents.lastEvent < 1)
			yield return null;

		if (GameState.GhostIsBlocked(this))
		{
			pause.Dispose();
			yield break;
		}

		ScreamerManager.Instance.PlaySpecialScreamer(Screamer.LaaLaaFlash, true);
		yield return null;

		// The flash screamer gets one frame before the body is hidden.
		m_Body.gameObject.SetActive(false);

		if (m_TeleportPoint)
		{
			BasementQuestLine.RestartFromCheckpoint();
		}

		while (ScreamerManager.Instance.isPlaying)
			yield return null;

		// In the basement the hack custard is re-enabled and the ghost shows again; elsewhere the
		// player takes _damageOnAlert damage and the ghost hides until its timer runs out.
		if (m_TeleportPoint)
		{
			m_HackCustard.gameObject.SetActive(true);
			SetState(State.Visible);
		}
		else
		{
			Player.Instance.Health.Damage(DamageSource.LaaLaa, _damageOnAlert);
			SetState(State.Hidden);
		}
		pause.Dispose();
	}

	void SetState(State s)
	{
		// Side effects run before state is assigned. Hidden clears the favorite, rolls a new spawn
		// delay and silences the cry.
		if (s is State.Hidden)
		{
			favoriteCustard = null;
			spawnTimer = _spawnTimerRange.Random();
			m_Body.gameObject.SetActive(false);
			crySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}
		else if (s is State.Visible)
		{
			// Each entry to Visible counts toward the two-spawn limit, the hack path included.
			spawnCounter++;
			crySound.set3DAttributes(m_Body.To3DAttributes());
			crySound.setParameterByName("Detection", 0);
			crySound.start();
			m_Body.gameObject.SetActive(true);
			m_BodyAnimator.Play("Standing");
			if (favoriteCustard)
				favoriteCustard.possesed |= CustardPossesedFlags.Lala;
		}
		else if (s is State.Detect)
		{
			GameAnalytics.RecordEvent(GameAnalyticEvent.AgroedLaaLaa);
			crySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			m_BodyAnimator.CrossFadeInFixedTime("LaaLaa_ghost_SCREAM", 0.1f);
			StartCoroutine(DetectSequence());
		}
		state = s;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, m_PlayerDetectRadius);
	}


	public enum State
	{
		Hidden,
		Visible,
		Detect,
		TakeBunny
	}

	/// <summary>
	/// Pairs a custard with the position precomputed for it in Start.
	/// </summary>
	struct SpawnInfo
	{
		public Custard custard;
		public Vector3 position;
		public Quaternion rotation;
	}

	/// <summary>
	/// A class, so the pinned handle's target is one object shared by the FMOD callback and
	/// DetectSequence.
	/// </summary>
	class DetectSoundEvents
	{
		public int lastEvent = 0;
	}
}
