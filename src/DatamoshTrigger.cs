/*
 * When the player's collider enters this trigger, plays the datamosh effect and moves and turns
 * the player to m_Destination at the effect's fade-out, then unsubscribes after one teleport.
 */
using UnityEngine;

public class DatamoshTrigger : MonoBehaviour
{
	public float m_EffectDuration = 0.3f;
	public Transform m_Destination;

	private void OnDisable()
	{
		DatamoshCoroutine.Instance.DatamoshFadeOut -= TeleportPlayer;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other == Player.Instance.Collider)
		{
			DatamoshCoroutine.Instance.PlayDatamosh(m_EffectDuration);
			DatamoshCoroutine.Instance.DatamoshFadeOut += TeleportPlayer;
		}
	}

	private void TeleportPlayer()
	{
		Player.Instance.Motor.SetPosition(m_Destination.position, true);
		Player.Instance.transform.rotation = m_Destination.rotation;
		DatamoshCoroutine.Instance.DatamoshFadeOut -= TeleportPlayer;
	}
}
