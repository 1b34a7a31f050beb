/*
 * Animator state behaviour that turns the axe's attack on from the start time until the end time
 * of its state, and off after that or on leaving the state. For example, a start of 0.3 and an end
 * of 0.6 limit hits to the middle of the swing. Because normalizedTime passes 1 on looping, the
 * attack stays off after the first loop.
 */
using UnityEngine;
using UnityEngine.Animations;
public class PlayerAxeAnimation : StateMachineBehaviour
{
    [SerializeField, Range(0,1)]
    private float m_NormalizedAttackStartTime;
    [SerializeField, Range(0,1)]
    private float m_NormalizedAttackEndTime;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
    {
        if (stateInfo.normalizedTime >= m_NormalizedAttackEndTime)
        {
            animator.GetComponentInChildren<Axe>().SetAttackActive(false);
            return;
        }
        if (stateInfo.normalizedTime >= m_NormalizedAttackStartTime)
        {
            animator.GetComponentInChildren<Axe>().SetAttackActive(true);   
        }
    }


    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Leaving the state early, as with an interrupted swing, still switches the attack off.
        animator.GetComponentInChildren<Axe>().SetAttackActive(false);
    }
}
