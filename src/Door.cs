/*
 * A basement door that swings open once when used. Interact frees the lock's rigidbody to physics,
 * starts a coroutine that turns the door 90 degrees about local Y along an ease curve, and marks
 * the door unusable so its description goes blank.
 */
using SysaNex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Door : Interactable
{
    public float m_OpeningDuration;

    public EaseCurve m_OpeningCurve;
    public Rigidbody m_LockRigidbody;

    public override string GetDescription()
    {
        if (m_IsUsable == false)
        {
            // An empty description is returned once the door has been used or is otherwise
            // unusable.
            return "";
        }
        return "Basement Door";
    }

    public override void Interact()
    {
        // Making the lock non-kinematic hands it over to physics.
        m_LockRigidbody.isKinematic = false;
        StartCoroutine(OpenDoor());
        m_IsUsable = false;
    }

    private IEnumerator OpenDoor()
    {
        float time = 0f;

        // If the duration is 0 or less, the loop never runs and the door does not turn.
        while(time < m_OpeningDuration)
        {
            float progress = Mathf.Clamp01(time / m_OpeningDuration);
            float evalDoor = m_OpeningCurve.Evaluate(progress);

            float yRotation = Mathf.Lerp(0f, 90f, evalDoor);
            transform.localRotation = Quaternion.Euler(0f, yRotation, 0f);

            time += Time.deltaTime;
            yield return null;
        }
    }
}
