// Stand-in for Cinemachine.CinemachineBrain (Unity Cinemachine 2): settings are stored; each LateUpdate the brain's own transform (which carries its camera, on it or as a child) takes the pose of the live virtual camera, with no blending.
using System;

namespace Cinemachine
{
    public sealed class CinemachineBrain : UnityEngine.MonoBehaviour
    {
        public enum UpdateMethod
        {
            FixedUpdate,
            LateUpdate,
            SmartUpdate,
            ManualUpdate
        }

        public UpdateMethod m_UpdateMethod = UpdateMethod.SmartUpdate;
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        public ICinemachineCamera ActiveVirtualCamera => CinemachineVirtualCameraBase.FindLive();

        public bool IsLive(ICinemachineCamera vcam) => vcam != null && ReferenceEquals(vcam, ActiveVirtualCamera);

        private void LateUpdate()
        {
            if (m_UpdateMethod != UpdateMethod.ManualUpdate)
            {
                ManualUpdate();
            }
        }

        /// <summary>Puts the brain's transform where the live virtual camera is, as Cinemachine pushes its state.</summary>
        public void ManualUpdate()
        {
            CinemachineVirtualCameraBase live = CinemachineVirtualCameraBase.FindLive();
            if (live == null)
            {
                return;
            }
            transform.SetPositionAndRotation(live.transform.position, live.transform.rotation);
        }
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            Cut,
            EaseInOut,
            EaseIn,
            EaseOut,
            HardIn,
            HardOut,
            Linear,
            Custom
        }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }
}
