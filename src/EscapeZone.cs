/*
 * Defines a component with no members, so it adds no behavior.
 */
using UnityEngine;

public class EscapeZone : MonoBehaviour
{
}
