// Stand-in for Cinemachine's virtual cameras (Unity Cinemachine 2): priority, targets and lens are stored; the live one is the enabled camera of highest priority, latest enabled first.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        int Priority { get; set; }
        Transform LookAt { get; set; }
        Transform Follow { get; set; }
        GameObject VirtualCameraGameObject { get; }
        bool IsValid { get; }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        private static readonly List<CinemachineVirtualCameraBase> s_Active = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;
        public bool m_StandbyUpdate = true;

        public string Name => name;
        public int Priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }

        public abstract Transform LookAt { get; set; }
        public abstract Transform Follow { get; set; }
        public GameObject VirtualCameraGameObject => this == null ? null : gameObject;
        public bool IsValid => this != null;
        public virtual bool PreviousStateIsValid { get; set; }

        public virtual void OnTargetObjectWarped(Transform target, Vector3 positionDelta) { }
        public virtual void ForceCameraPosition(Vector3 pos, Quaternion rot)
        {
            transform.position = pos;
            transform.rotation = rot;
        }

        public void MoveToTopOfPrioritySubqueue()
        {
            if (s_Active.Remove(this))
            {
                s_Active.Add(this);
            }
        }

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
        public LensSettings m_Lens = LensSettings.Default;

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

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T existing = GetCinemachineComponent<T>();
            return existing != null ? existing : gameObject.AddComponent<T>();
        }

        public void DestroyCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T existing = GetCinemachineComponent<T>();
            if (existing != null)
            {
                Destroy(existing);
            }
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera => GetComponentInParent<CinemachineVirtualCameraBase>();
        public Transform FollowTarget => VirtualCamera != null ? VirtualCamera.Follow : null;
        public Transform LookAtTarget => VirtualCamera != null ? VirtualCamera.LookAt : null;
        public virtual bool IsValid => enabled;
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public NoiseSettings m_NoiseProfile;
        public Vector3 m_PivotOffset = Vector3.zero;
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;

        public void ReSeed() { }
    }

    [System.Serializable]
    public struct LensSettings
    {
        public static LensSettings Default => new LensSettings(40f, 10f, 0.1f, 5000f, 0f);

        public float FieldOfView;
        public float OrthographicSize;
        public float NearClipPlane;
        public float FarClipPlane;
        public float Dutch;

        public LensSettings(float verticalFOV, float orthographicSize, float nearClip, float farClip, float dutch)
        {
            FieldOfView = verticalFOV;
            OrthographicSize = orthographicSize;
            NearClipPlane = nearClip;
            FarClipPlane = farClip;
            Dutch = dutch;
        }

        public static LensSettings FromCamera(Camera fromCamera)
        {
            return fromCamera == null ? Default
                : new LensSettings(fromCamera.fieldOfView, fromCamera.orthographicSize, fromCamera.nearClipPlane, fromCamera.farClipPlane, 0f);
        }
    }
}
