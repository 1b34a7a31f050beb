/*
 * Ways a rigidbody can interact: none, kinematic or simulated dynamic.
 */
using Unity.Burst;
using UnityEngine;

namespace SysaNex
{
    public enum RigidbodyInteractionType
    {
        None,
        Kinematic,
        SimulatedDynamic
    }
}
