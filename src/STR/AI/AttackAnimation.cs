/*
 * Turns a named attack on and off in the TinkyAttacksController on the animator's object or a
 * parent, following the state's normalized time. The attack is live from the start time until the
 * end time. Leaving the state always turns it off.
 */
using System;
using UnityEngine;
using UnityEngine.Animations;

namespace STR.AI
{
    public class AttackAnimation : StateMachineBehaviour
    {
        [SerializeField] private string m_AttackName;

        [Range(0f, 1f)]
        [SerializeField] private float m_NormalizedAttackStartTime;

        [Range(0f, 1f)]
        [SerializeField] private float m_NormalizedAttackEndTime;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
        {
            // The end is checked before the start, so if the end time is at or before the start
            // time the attack is never turned on.
            if (stateInfo.normalizedTime >= m_NormalizedAttackEndTime)
            {
                animator.GetComponentInParent<TinkyAttacksController>().SetAttackActive(m_AttackName, false);
                return;
            }

            if (stateInfo.normalizedTime >= m_NormalizedAttackStartTime)
            {
                animator.GetComponentInParent<TinkyAttacksController>().SetAttackActive(m_AttackName, true);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.GetComponentInParent<TinkyAttacksController>().SetAttackActive(m_AttackName, false);
        }
    }
}
