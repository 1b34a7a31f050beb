/*
 * Plays an FMOD impact sound when a rigidbody hits something fast enough. When two such bodies
 * collide, only the faster one plays the sound. The sound is placed at the average contact point
 * and carries the relative velocity. The component also keeps a list of the colliders it is
 * currently touching, adding them on enter and removing them on exit.
 */
using System.Collections.Generic;
using UnityEngine;
using FMOD;
using FMODUnity;
using FMOD.Studio;

[RequireComponent(typeof(Rigidbody))]
public class RigidbodyVoice : MonoBehaviour
{
    public enum SoundId
    {
        Hit
    }

    /// <summary>
    /// Pairs an event instance with a position in local space.
    /// </summary>
    private struct TrackedSound
    {
        public EventInstance instance;
        public Vector3 localPosition;
    }

    public Rigidbody _rigidbody;
    public EventReference _soundsEventRef;

    [Space]
    public float _minSpeedOnCollision = 1f;

    private int numTrackedSounds;
    private List<Collider> collidingObjects = new List<Collider>();
    /// <summary>
    /// Fixed capacity of 64 entries. numTrackedSounds is the count in use.
    /// </summary>
    private TrackedSound[] trackedSounds = new TrackedSound[64];

    private void FixedUpdate()
    {
    }

    private void OnCollisionEnter(Collision other)
    {
        // Only this body's own speed is checked, not the speed of the impact itself.
        bool shouldPlay = _rigidbody.velocity.magnitude > _minSpeedOnCollision;

        // Only one of the colliding objects should make the sound,
        // particularly the one with the higher velocity
        if (shouldPlay)
        {
            Rigidbody otherRb = other.rigidbody;
            RigidbodyVoice rbVoice;

            if (otherRb && otherRb.TryGetComponent(out rbVoice))
            {
                // Comparing squared speeds avoids square roots. With equal speeds, both bodies
                // play the sound.
                if (_rigidbody.velocity.sqrMagnitude < otherRb.velocity.sqrMagnitude)
                {
                    shouldPlay = false;
                }
            }
        }

        if (shouldPlay)
        {
            EventInstance instance = RuntimeManager.CreateInstance(_soundsEventRef);
            // PhysicsEvent 0 selects the hit case inside the event.
            instance.setParameterByName("PhysicsEvent", 0f);
            ATTRIBUTES_3D attributes = RuntimeUtils.To3DAttributes(AvgContactPos(other));
            attributes.velocity = RuntimeUtils.ToFMODVector(other.relativeVelocity);

            instance.set3DAttributes(attributes);
            instance.start();
            // Releasing right after starting lets FMOD free the instance once the one-shot
            // finishes, so no handle is kept.
            instance.release();
        }

        // The collider is recorded even when no sound plays.
        collidingObjects.Add(other.collider);
    }

    private Vector3 AvgContactPos(Collision col)
    {
        Vector3 pos = col.GetContact(0).point;

        for (int i = 1; i < col.contactCount; i++)
        {
            pos += col.GetContact(i).point;
        }

        // With a single contact, the first point is returned as it is.
        if (col.contactCount > 1)
        {
            pos /= col.contactCount;
        }

        return pos;
    }

    private void OnCollisionStay(Collision other)
    {
    }

    private void OnCollisionExit(Collision other)
    {
        collidingObjects.Remove(other.collider);
    }

    private void PlayOneShot(SoundId soundId)
    {

    }

    private void AddTrackedSound(EventInstance evt, Vector3 localPosition)
    {
        for (int i = 0; i < numTrackedSounds; i++)
        {
            if (!trackedSounds[i].instance.isValid())
            {
                trackedSounds[i].instance = evt;
                trackedSounds[i].localPosition = localPosition;
            }
        }

        trackedSounds[numTrackedSounds].instance = evt;
        trackedSounds[numTrackedSounds].localPosition = localPosition;
    }

    private void Reset()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }
}
