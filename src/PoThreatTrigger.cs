/*
 * While the player's collider is inside this trigger, the Po singleton gains agro at the
 * ThreatMultiplier rate set on entry; leaving stops the gain.
 */
using UnityEngine;

public class PoThreatTrigger : MonoBehaviour
{
    [Range(0.1f, 1)]
    public float ThreatMultiplier = 1.0f;

    void OnTriggerEnter(Collider other)
    {
        if (other == Player.Instance.Collider)
        {
            PoAi.Instance.isAgro = true;
            PoAi.Instance.m_AgroModifier = ThreatMultiplier;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other == Player.Instance.Collider)
            PoAi.Instance.isAgro = false;
    }
}
