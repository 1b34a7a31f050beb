/*
 * Runs timers around the TinkyAI singleton each frame. While Tinky is unaware, trailing close to
 * the player and visible for m_TrailingTime starts a teleport. An anger meter also fills until
 * Tinky is moved beside the player's view to ambush. While Tinky is aware, a chase of
 * m_ChaseDuration ends in a teleport and an awareness reset. _outOfViewTime tracks how recently
 * Tinky was in view.
 */
using System.Collections;
using STR;
using STR.AI2;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;

public class TinkySillyModule : MonoBehaviour
{
	[Header("Ambush")]
	public LayerMask m_LayerMask;

	public float m_AngerPassiveIncrement = 0.003f;

	[Tooltip("How long Tinky has to be out of view to be able to teleport")]
	public float m_OutOfViewDuration = 1f;

	public float m_AmbushDistance = 10f;

	public float m_AmbushAngleDelta = -50f;

	[Header("Chase")]
	public float m_ChaseDuration = 15f;

	[Header("Trailing")]
	public float m_TrailingTime;

	public float m_TrailingDistance;

	private float _angerMeter;

	private float _chaseTimer;

	private float _trailingTimer;

	private float _outOfViewTime;

	private float _horizontalFOV;

	private RendererVisibility _visibility;

	private void Start()
	{
		_visibility = GetComponentInChildren<RendererVisibility>();
	}

	private void Update()
	{
		if (Vector3.Distance(base.transform.position, Player.Instance.transform.position) <= m_TrailingDistance && TinkyAI.Instance.awareness == PlayerAwareness.NotAware && _visibility.IsVisible())
		{
			// Time spent close and visible adds up. Outside that state the timer falls back by
			// deltaTime, and falls again while Tinky is out of view.
			_trailingTimer += Time.deltaTime;
			if (_trailingTimer >= m_TrailingTime)
			{
				StartCoroutine(SpookyTeleport());
			}
		}
		else if (_trailingTimer > 0f)
		{
			_trailingTimer -= Time.deltaTime;
		}
		if (IsTinkyInPlayersView())
		{
			// Refills while in view and counts down, with no floor, once out of view; a positive
			// value means Tinky was seen within m_OutOfViewDuration.
			_outOfViewTime = m_OutOfViewDuration;
		}
		else
		{
			_outOfViewTime -= Time.deltaTime;
			if (_trailingTimer > 0f)
			{
				_trailingTimer -= Time.deltaTime;
			}
		}
		if (TinkyAI.Instance.awareness == PlayerAwareness.NotAware)
		{
			AngerMeter();
		}
		if (TinkyAI.Instance.awareness == PlayerAwareness.Aware)
		{
			ChaseTimer();
		}
		else
		{
			_chaseTimer = 0f;
		}
	}

	private void AngerMeter()
	{
		// At the default 0.003 per second, the meter takes about 333 seconds to fill unless
		// AddAnger adds more.
		_angerMeter += m_AngerPassiveIncrement * Time.deltaTime;
		if (_outOfViewTime > 0f && TinkyAI.Instance.IsPlacingTrapOrTrapped())
		{
			return;
		}
		if (_angerMeter >= 1f)
		{
			_angerMeter = 0f;
			_horizontalFOV = Camera.VerticalToHorizontalFieldOfView(Player.Instance.Camera.fieldOfView, Player.Instance.Camera.aspect);
			float angle = ((Random.Range(0, 1) == 1) ? (_horizontalFOV + m_AmbushAngleDelta) : (0f - _horizontalFOV - m_AmbushAngleDelta));
			Vector3 position = GetPosition(angle);
			// A spot nearer than m_AmbushDistance is retried on the mirrored side. If that spot is
			// also too near, the ambush is dropped with the meter already reset.
			if (Vector3.Distance(Player.Instance.transform.position, position) < m_AmbushDistance)
			{
				position = GetPosition(0f - angle);
				if (Vector3.Distance(Player.Instance.transform.position, position) < m_AmbushDistance)
				{
					return;
				}
			}
			TinkyAI.Instance.transform.position = position;
			TinkyAI.Instance.ProceedToAmbush();
		}
	}

	private void ChaseTimer()
	{
		_chaseTimer += Time.deltaTime;
		// The chase timer keeps running while the teleport is blocked, so it happens on the first
		// frame it is allowed.
		if (_outOfViewTime > 0f || TinkyAI.Instance.IsPlacingTrapOrTrapped())
		{
			return;
		}
		if (_chaseTimer >= m_ChaseDuration)
		{
			TinkyAI.Instance.transform.position = TinkyAI.Instance.GetTeleportPosition();
			TinkyAI.Instance.ResetAwareness();
			_chaseTimer = 0f;
		}
	}

	private IEnumerator SpookyTeleport()
	{
		TinkyAI.Instance.InitiateTeleport();
		_trailingTimer = 0f;
		// The timer is reset before the yield, so Update does not start another teleport on the
		// next frame.
		yield return null;
	}

	private Vector3 GetPosition(float angle)
	{
		Vector3 result = Vector3.zero;
		// Rotates the player's facing about world up. The raycast hit, or the point at full
		// distance, is then snapped to the NavMesh within 10 units.
		Vector3 vector = Quaternion.AngleAxis(angle * Mathf.Sign((Random.Range(0, 1) == 0) ? 1 : (-1)), Vector3.up) * Player.Instance.transform.forward;
		Debug.DrawRay(Player.Instance.CameraHolder.position, vector * m_AmbushDistance, Color.red, 5f);
		if (Physics.Raycast(Player.Instance.CameraHolder.position, vector, out var hitInfo, m_AmbushDistance, m_LayerMask))
		{
			if (NavMesh.SamplePosition(hitInfo.point, out var hit, 10f, NavMesh.AllAreas))
			{
				result = hit.position;
			}
		}
		else
		{
			result = Player.Instance.CameraHolder.position + vector * m_AmbushDistance;
			if (NavMesh.SamplePosition(result, out var hit2, 10f, NavMesh.AllAreas))
			{
				result = hit2.position;
			}
		}
		return result;
	}

	private bool IsTinkyInPlayersView()
	{
		// The direction runs from Tinky to the player and is compared with the cosine of the
		// vertical FOV. At 60 degrees the limit is 0.5, so Tinky straight ahead gives -1 (in
		// view).
		float num = Vector3.Dot((Player.Instance.transform.position - base.transform.position).normalized, Player.Instance.transform.forward);
		_horizontalFOV = Camera.VerticalToHorizontalFieldOfView(Player.Instance.Camera.fieldOfView, Player.Instance.Camera.aspect);
		return num < Mathf.Cos(Player.Instance.Camera.fieldOfView * Mathf.Deg2Rad);
	}

	public void AddAnger(float amount)
	{
		_angerMeter += amount;
	}
}
