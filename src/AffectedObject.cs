/*
 * Serializable record pairing a Transform with an X or Z axis and a target position along that
 * axis.
 */
using UnityEngine;

public enum Axis
{
    X,
    Z
}

[System.Serializable]
public struct AffectedObject
{
    public Transform m_Object;
    public Axis m_Axis;
    public float m_NewPosition;
}
