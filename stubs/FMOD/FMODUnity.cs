// Stand-in for FMODUnity (FMOD for Unity integration): EventReference, RuntimeManager, RuntimeUtils and the emitter component.
using System;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    // Set Guid, or Path (Find fills both); a reference with neither is null.
    [Serializable]
    public struct EventReference
    {
        public FMOD.GUID Guid;
        public string Path;

        public bool IsNull => Guid.IsNull && string.IsNullOrEmpty(Path);

        public static EventReference Find(string path)
        {
            return new EventReference { Path = path, Guid = StudioState.PathToGuid(path) };
        }

        public override string ToString() => Guid + " " + Path;
    }

    // Every event exists: creating an instance of any reference (even a null one) succeeds.
    public static class RuntimeManager
    {
        private static readonly FMOD.Studio.System s_StudioSystem = new FMOD.Studio.System(new IntPtr(1));
        private static readonly FMOD.System s_CoreSystem = new FMOD.System(new IntPtr(1));
        /// <summary>
        /// Always true here; the real property is false until the FMOD runtime has started.
        /// </summary>
        public static bool IsInitialized => true;

        public static FMOD.Studio.System StudioSystem => s_StudioSystem;

        public static FMOD.System CoreSystem => s_CoreSystem;

        /// <summary>
        /// The real RuntimeManager throws EventNotFoundException for an event that the banks do not
        /// hold; here any GUID or path yields a description.
        /// </summary>
        public static EventDescription GetEventDescription(EventReference eventReference)
        {
            return new EventDescription(StudioState.Description(eventReference.Guid, eventReference.Path).handle);
        }

        public static EventDescription GetEventDescription(string path)
        {
            return new EventDescription(StudioState.Description(default, path).handle);
        }

        public static EventDescription GetEventDescription(FMOD.GUID guid)
        {
            return new EventDescription(StudioState.Description(guid, null).handle);
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            GetEventDescription(eventReference).createInstance(out EventInstance instance);
            return instance;
        }

        public static EventInstance CreateInstance(string path)
        {
            GetEventDescription(path).createInstance(out EventInstance instance);
            return instance;
        }

        public static EventInstance CreateInstance(FMOD.GUID guid)
        {
            GetEventDescription(guid).createInstance(out EventInstance instance);
            return instance;
        }

        // One-shots leave no instance behind.
        public static void PlayOneShot(EventReference eventReference, Vector3 position = default)
        {
            // Position is ignored and nothing plays, while FMOD's PlayOneShot creates an instance,
            // positions it, starts it and releases it.
            GetEventDescription(eventReference);
        }

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            GetEventDescription(path);
        }

        public static void PlayOneShot(FMOD.GUID guid, Vector3 position = default)
        {
            GetEventDescription(guid);
        }

        public static void PlayOneShotAttached(EventReference eventReference, GameObject gameObject)
        {
            // The game object is ignored, while FMOD's version also keeps the sound attached to
            // it.
            GetEventDescription(eventReference);
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            GetEventDescription(path);
        }

        public static void PlayOneShotAttached(FMOD.GUID guid, GameObject gameObject)
        {
            GetEventDescription(guid);
        }

        // The instance's 3D position follows the transform (read when asked for).
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, bool nonRigidbodyVelocity = false)
        {
            instance.Attach(transform);
        }

        public static void AttachInstanceToGameObject(EventInstance instance, GameObject gameObject, bool nonRigidbodyVelocity = false)
        {
            instance.Attach(gameObject != null ? gameObject.transform : null);
        }

        /// <summary>
        /// The rigidbody and nonRigidbodyVelocity are ignored, so attached instances get no
        /// velocity; FMOD derives the velocity from them.
        /// </summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            instance.Attach(transform);
        }

        public static void AttachInstanceToGameObject(EventInstance instance, GameObject gameObject, Rigidbody rigidBody)
        {
            instance.Attach(gameObject != null ? gameObject.transform : null);
        }

        public static Bus GetBus(string path)
        {
            s_StudioSystem.getBus(path, out Bus bus);
            return bus;
        }
    }

    public static class RuntimeUtils
    {
        public static VECTOR ToFMODVector(this Vector3 vec) => new VECTOR { x = vec.x, y = vec.y, z = vec.z };

        public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
        {
            return new ATTRIBUTES_3D
            {
                position = pos.ToFMODVector(),
                forward = Vector3.forward.ToFMODVector(),
                up = Vector3.up.ToFMODVector(),
            };
        }

        public static ATTRIBUTES_3D To3DAttributes(this Transform transform)
        {
            return new ATTRIBUTES_3D
            {
                position = transform.position.ToFMODVector(),
                forward = transform.forward.ToFMODVector(),
                up = transform.up.ToFMODVector(),
            };
        }

        public static ATTRIBUTES_3D To3DAttributes(this GameObject go) => go.transform.To3DAttributes();

        public static ATTRIBUTES_3D To3DAttributes(Transform transform, Rigidbody rigidbody = null)
        {
            ATTRIBUTES_3D attributes = transform.To3DAttributes();
            if (rigidbody != null)
            {
                attributes.velocity = rigidbody.velocity.ToFMODVector();
            }
            return attributes;
        }

        public static ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody rigidbody = null) => To3DAttributes(go.transform, rigidbody);
    }

    /// <summary>
    /// Lacks FMOD's trigger and collision events (values 3 to 10), so an emitter cannot start or
    /// stop on them.
    /// </summary>
    public enum EmitterGameEvent
    {
        None,
        ObjectStart,
        ObjectDestroy,
        ObjectEnable = 11,
        ObjectDisable = 12,
    }

    [Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
        public PARAMETER_ID ID;
    }

    // Plays its event on the configured game events (start, enable, destroy) and keeps the instance's state.
    [AddComponentMenu("FMOD Studio/FMOD Studio Event Emitter")]
    public class StudioEventEmitter : MonoBehaviour
    {
        public EventReference EventReference;
        public EmitterGameEvent PlayEvent = EmitterGameEvent.None;
        public EmitterGameEvent StopEvent = EmitterGameEvent.None;
        public bool AllowFadeout = true;
        public bool TriggerOnce;
        public ParamRef[] Params = new ParamRef[0];
        private EventInstance m_Instance;
        private bool m_HasTriggered;

        public EventInstance EventInstance => m_Instance;

        public EventDescription EventDescription => RuntimeManager.GetEventDescription(EventReference);

        public bool IsActive { get; private set; }

        protected virtual void Start()
        {
            HandleGameEvent(EmitterGameEvent.ObjectStart);
        }

        protected virtual void OnEnable()
        {
            HandleGameEvent(EmitterGameEvent.ObjectEnable);
        }

        protected virtual void OnDisable()
        {
            HandleGameEvent(EmitterGameEvent.ObjectDisable);
        }

        protected virtual void OnDestroy()
        {
            HandleGameEvent(EmitterGameEvent.ObjectDestroy);
            if (m_Instance.isValid())
            {
                m_Instance.stop(STOP_MODE.IMMEDIATE);
                m_Instance.release();
            }
        }

        protected void HandleGameEvent(EmitterGameEvent gameEvent)
        {
            if (PlayEvent == gameEvent)
            {
                Play();
            }
            if (StopEvent == gameEvent)
            {
                Stop();
            }
        }

        public void Play()
        {
            if (TriggerOnce && m_HasTriggered)
            {
                return;
            }
            if (!m_Instance.isValid())
            {
                m_Instance = RuntimeManager.CreateInstance(EventReference);
            }
            foreach (ParamRef param in Params)
            {
                m_Instance.setParameterByName(param.Name, param.Value);
            }
            // Attributes and attachment are applied to every event here, while FMOD's emitter does
            // so only for 3D events.
            m_Instance.set3DAttributes(transform.To3DAttributes());
            RuntimeManager.AttachInstanceToGameObject(m_Instance, transform);
            m_Instance.start();
            m_HasTriggered = true;
            IsActive = true;
        }

        public void Stop()
        {
            IsActive = false;
            if (m_Instance.isValid())
            {
                m_Instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
            }
        }

        public bool IsPlaying()
        {
            if (!m_Instance.isValid())
            {
                return false;
            }
            m_Instance.getPlaybackState(out PLAYBACK_STATE state);
            return state != PLAYBACK_STATE.STOPPED;
        }
    }
}
