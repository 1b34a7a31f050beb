/*
 * Alerts enemies to player footsteps: EmitAudio overlaps a sphere sized for walking or running and
 * raises PlayerMadeNoise once for each enemy-tagged collider inside.
 */
using UnityEngine;

public class PlayerAudioModule : MonoBehaviour
{
    public float m_WalkSoundRadius;
    [Range(0, 1)]
    public float m_WalkSoundImportance;

    public float m_RunSoundRadius;
    [Range(0, 1)]
    public float m_RunSoundImportance;

    Collider[] colliders = new Collider[50];

    public void EmitAudio()
    {
        // A nearly full crouch makes steps silent.
        if (Player.Instance.MotorController.CrouchAnimationTime.Value > 0.99f)
            return;

        float m_CorrectRadius = Player.Instance.MotorController.IsRunning ? m_RunSoundRadius : m_WalkSoundRadius;
        // Results beyond the 50-slot buffer are dropped.
        int size = Physics.OverlapSphereNonAlloc(transform.position, m_CorrectRadius, colliders);

        for (int i = 0; i < size; i++)
        {
            if (colliders[i].CompareTag("Enemy"))
            {
                float importance = InputManager.Instance.PressingLShift ? m_RunSoundImportance : m_WalkSoundImportance;
                // Importance is scaled by 0.75, so a run importance of 0.8 reports 0.6.
                AudioActions.PlayerMadeNoise?.Invoke(importance * 0.75f);
            }
        }
    }
}
