/*
 * Interface with enter and exit callbacks, each given the TriggerEventSender involved.
 */
using UnityEngine;

public interface ITriggerInteractionReceiver
{
	void OnEnteredTrigger(TriggerEventSender sender);
	void OnExitedTrigger(TriggerEventSender sender);
}
