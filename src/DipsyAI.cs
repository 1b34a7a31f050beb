/*
 * Runs a ghost that the player feeds up to three bunnies. Each frame, Update snaps it to the spawn
 * point closest to the player and drives the animator's ready flag. When readiness turns on, it
 * plays a wave sound and, at most every five seconds, a hunger sound. Interact takes a bunny,
 * counts it in bunniesAmount and plays that bunny's reveal, screamer and heal.
 */
using System.Collections.Generic;
using UnityEngine;
using SysaNex;
using SysaNex.CoreAI;
using STR;
using FMOD.Studio;
using FMODUnity;

public class DipsyAI : Interactable
{
	[SerializeField] ExcelElement _dipsyDescription;
	[SerializeField] ExcelElement _giveDescription;
	[SerializeField] ExcelElement _giveBunnyDialogue;

	[Space, SerializeField] Animator _animator;
	[Space(10f), SerializeField] List<Animator> _bunnies = new List<Animator>();
	[SerializeField] Transform[] _spawnPoints;

	[SerializeField] float _readyStateDistance;
	[SerializeField] HashedString _waitingStateNameTag;
	[SerializeField] HashedString _readyStateParam;

	[Space, SerializeField] float _tinkyDelay = 45f;
	[Space, SerializeField] Transform _hungerSoundPosition;
	[SerializeField] EventReference _hungerSoundRef;
	[SerializeField] EventReference _handWaveSoundRef;

	private enum State { Standing, WaitingForInput }

	bool wasReady;
	float lastTimePlayedHungerSound;
	int bunniesAmount;

	protected override void Update()
	{
		base.Update();

		Vector3 playerPosition = Player.Instance.transform.position;

		// With no spawn points the loop never runs, nearestSpawnpoint stays null and the ghost
		// keeps its last pose.
		Transform nearestSpawnpoint = null;
		float minDist = float.PositiveInfinity;
		for (int i = 0; i < _spawnPoints.Length; i++)
		{
			float d = _spawnPoints[i].position.DistanceTo(playerPosition);
			if (d < minDist)
			{
				nearestSpawnpoint = _spawnPoints[i];
				minDist = d;
			}
		}

		if (nearestSpawnpoint)
		{
			nearestSpawnpoint.GetPositionAndRotation(out Vector3 p, out Quaternion r);
			transform.SetPositionAndRotation(p, r);
		}

		// Ready needs the player within _readyStateDistance and fewer than three bunnies given, so
		// after the third handover the ghost stops signalling.
		var ready = transform.position.DistanceTo(playerPosition) < _readyStateDistance && bunniesAmount < 3;
		_animator.SetBool(_readyStateParam, ready);

		// Rising edge only: sounds fire on the frame ready turns on, not while it stays on.
		if (!wasReady & ready)
		{
			RuntimeManager.PlayOneShot(_handWaveSoundRef, _hungerSoundPosition.position);

			if (Time.time - lastTimePlayedHungerSound > 5f)
			{
				RuntimeManager.PlayOneShot(_hungerSoundRef, _hungerSoundPosition.position);
				lastTimePlayedHungerSound = Time.time;
			}
		}

		wasReady = ready;
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, _readyStateDistance);
	}

	public override string GetDescription()
	{
		if (!Player.Instance.Inventory.HasBunny())
		{
			return _dipsyDescription.ReadLocalized();
		}
		else
		{
			return _giveDescription.ReadLocalized();
		}
	}

	public override IconStatus GetInteractableStatus(in RaycastHit hit)
	{
		if (Player.Instance.Inventory.HasBunny())
		{
			return IconStatus.Interactable;
		}
		else
		{
			return IconStatus.NonInteractable;
		}
	}

	public override void Interact()
	{
		if (Player.Instance.Inventory.TakeBunny(true))
		{
			// _bunnies needs at least three entries, since index bunniesAmount - 1 reaches 2.
			if (bunniesAmount >= 3)
			{
				return;
			}

			bunniesAmount++;


			GameAnalytics.RecordEvent(GameAnalyticEvent.GaveBunnyToDipsy);


			// Plays only the newly given bunny, so the screamer, Tinky delay and heal run once
			// per handover.
			for (int i = bunniesAmount - 1; i < bunniesAmount; i++)
			{
				_bunnies[i].gameObject.SetActive(true);
				_bunnies[i].Play("Dead_" + (i + 1));

				// True for counts 1 and 2, which get screamer variant 0 and a 50 heal; the third
				// bunny gets variant 1 and a 100 heal.
				bool isFirst = bunniesAmount < 3;

				ScreamerManager.Instance.PlaySpecialScreamer(Screamer.DipsyFlash, false, isFirst ? 0 : 1);

				if (Tinky.instance)
				{
					Tinky.instance.AddDipsyAFK(_tinkyDelay);
				}

				if (isFirst)
					Player.Instance.Health.Heal(50);
				else
					Player.Instance.Health.Heal(100);
			}

			if (STR.GameState.gameplay.level == GameLevel.MainlandNightCollect && _giveBunnyDialogue)
			{
				Dialogue.Play(_giveBunnyDialogue);
				// Clearing the field makes the dialogue play only on the first handover.
				_giveBunnyDialogue = null;
			}
		}
	}
}
