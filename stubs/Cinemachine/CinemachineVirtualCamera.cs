// Stand-in for Cinemachine's virtual cameras (Unity Cinemachine 2): priority and targets are stored; the live one is the enabled camera of highest priority, latest enabled first.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        Transform LookAt { get; set; }
        Transform Follow { get; set; }
        bool IsValid { get; }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        private static readonly List<CinemachineVirtualCameraBase> s_Active = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;

        public string Name => name;

        public abstract Transform LookAt { get; set; }
        public abstract Transform Follow { get; set; }
        public bool IsValid => this != null;
        public virtual bool PreviousStateIsValid { get; set; }

        protected virtual void OnEnable()
        {
            s_Active.Remove(this);
            s_Active.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Active.Remove(this);
            PreviousStateIsValid = false;
        }

        /// <summary>
        /// Ignores a soloed camera and each brain's culling mask, both of which Cinemachine weighs
        /// when picking the live camera.
        /// </summary>
        internal static CinemachineVirtualCameraBase FindLive()
        {
            CinemachineVirtualCameraBase best = null;
            for (int i = s_Active.Count - 1; i >= 0; i--)
            {
                CinemachineVirtualCameraBase v = s_Active[i];
                if (v == null)
                {
                    s_Active.RemoveAt(i);
                    continue;
                }
                if (v.isActiveAndEnabled && (best == null || v.m_Priority > best.m_Priority))
                {
                    best = v;
                }
            }
            return best;
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_LookAt;
        public Transform m_Follow;

        public override Transform LookAt
        {
            get => m_LookAt;
            set => m_LookAt = value;
        }

        public override Transform Follow
        {
            get => m_Follow;
            set => m_Follow = value;
        }

        /// <summary>The pipeline components live on this object or its children.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera => GetComponentInParent<CinemachineVirtualCameraBase>();
        public Transform LookAtTarget => VirtualCamera != null ? VirtualCamera.LookAt : null;
        public virtual bool IsValid => enabled;
    }

    /// <summary>
    /// Holds only the gains. Cinemachine adds noise from a profile scaled by them, but this stub
    /// has no noise profile and moves no camera.
    /// </summary>
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }
}
