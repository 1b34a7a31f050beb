/*
 * Recharges the player's stamina while they sit still and fully crouched inside this trigger.
 */
using UnityEngine;

public class Bench : MonoBehaviour
{
    public float _timeBeforeRecharge = 0.6f;

    private bool isTriggered = false;
    private float rechargeTime = 0.0f;

    private void OnTriggerStay(Collider other)
    {
        // The bench arms only when the player is at rest (speed ≤ 0.01) and the crouch animation
        // is above 0.99. After that it stays armed, even if the player moves, until the player
        // leaves the trigger.
        if (other == Player.Instance.Collider && !isTriggered)
        {
            if (Player.Instance.Motor.Velocity.magnitude <= 0.01f)
            {
                if (Player.Instance.MotorController.CrouchAnimationTime.Value > 0.99f)
                {
                    isTriggered = true;
                    rechargeTime = _timeBeforeRecharge;
                }
            }
        }
        // This runs on every stay callback of any collider inside the trigger. With several
        // overlapping colliders, the countdown and the 0.1 recharge run once per collider per
        // physics step.
        if (isTriggered == true)
        {
            if (rechargeTime >= 0.0f)
            {
                rechargeTime -= Time.deltaTime;
            }
            else
            {
                Player.Instance.MotorController.RechargeStamina(0.1f);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == Player.Instance.Collider)
        {
            isTriggered = false;
        }
    }
}
