/*
 * Declares an empty PropertyAttribute subclass that carries no data or logic.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.AI;

namespace SysaNex
{
    public class AgentTypeIDAttribute : PropertyAttribute { }
}
