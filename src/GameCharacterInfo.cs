/*
 * Serializable character record: display name, color and an FMOD voice event reference.
 */
using System;
using FMODUnity;
using UnityEngine;

[Serializable]
public struct GameCharacterInfo
{
	public string name;
	public Color color;
	public EventReference voice;
}
