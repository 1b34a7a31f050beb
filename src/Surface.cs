/*
 * Serializable pairing of a PhysicMaterial with a Sounds value, and the six Sounds surface kinds.
 */
using System;
using UnityEngine;

[Serializable]
public struct Surface
{
    public PhysicMaterial m_SurfaceMaterial;
    public Sounds m_Sound;
}

public enum Sounds
{
    Grass,
    Water,
    Sand,
    Metal,
    Concrete,
    Wood
}
