/*
 * Serializable pairing of a Unity PropertyName key with an FMOD parameter name string.
 */
using System;
using UnityEngine;

[Serializable]
public struct AudioPropertyHook 
{
    public PropertyName audioProperty;
    public string fmodParameterName;
}
