/*
 * Works out how much detection progress the player adds this frame. It returns zero unless the
 * player is inside the view cone and a ray from this object toward the player's camera first hits
 * the player's capsule. Otherwise it returns the frame time divided by a curve value looked up by
 * the player's speed.
 */
using UnityEngine;

namespace STR.AI
{
    /// <summary>
    /// The script that responsible for Tinky's vision.<br></br>
    /// Including vision cone animation curve.<br></br>
    /// </summary>
    public class TinkyVision : MonoBehaviour
    {
        [SerializeField] private LayerMask m_LayerMask = -1;
        [SerializeField] private TriggerEventSender m_ViewCone = default;
        [SerializeField] private AnimationCurve m_DetectionCurve = default;

        [SerializeField] private float m_MaxDetectionVelocity = 8f;

        void Start()
        {
            // Moves the curve's second key to m_MaxDetectionVelocity on the speed axis and keeps
            // its value, so the curve needs at least two keys.
            Keyframe key = new Keyframe(m_MaxDetectionVelocity, m_DetectionCurve.keys[1].value);
            m_DetectionCurve.MoveKey(1, key);
        }

        public float See()
        {
            if (!Player.Instance)
                return 0f;

            float progressToKill = 0f;

            Vector3 playerCamPos = Player.Instance.Camera.transform.position;
            float playerMoveToDiallScale = Player.Instance.Motor.BaseVelocity.magnitude;

            if (m_ViewCone.IsInTrigger(Player.Instance.Collider) &&
                Physics.Raycast(new Ray(transform.position, playerCamPos - transform.position), out var hit, Mathf.Infinity, m_LayerMask)
                && hit.collider == Player.Instance.Capsule)
            {
                // The curve value is the number of seconds of continuous sight needed to reach a
                // progress of 1. For example, a curve value of 2 with a 0.02 s frame adds 0.01 per
                // frame.
                progressToKill += Time.deltaTime * (1.0f / m_DetectionCurve.Evaluate(playerMoveToDiallScale));
            }
            return progressToKill;
        }
    }
}
