/*
 * Receiver for animator events, given the event bag read-only and the state info by reference.
 */
using UnityEngine;

namespace SysaNex
{
    public interface IAnimatorEventReciever
    {
        void OnAnimatorEvent(in AnimatorEventBag e, ref AnimatorStateInfo stateInfo);
    }
}
