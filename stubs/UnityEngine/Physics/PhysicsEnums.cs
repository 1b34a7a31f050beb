// Stand-in for the UnityEngine physics enums (Unity engine): plain values.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0
    }
}
