/*
 * Serializable named float override for an environment audio zone, plus the zone shapes sphere,
 * box and global.
 */
using System;
using UnityEngine;

[Serializable]
public struct EnvAudioZoneOverride
{
    public PropertyName name;
    public float value;
}

public enum EnvAudioZoneShapeType
{
    Sphere,
    Box,
    Global
}
