/*
 * FMOD music data: an event paired with a changed flag, per-track active time with event instance
 * and reference, and channels Base, Combat and Cutscene with Count as 3.
 */
using UnityEngine;
using FMODUnity;

public struct MusicTrackChange
{
	public FMOD.Studio.EventInstance evt;
	public bool changed;
}

public struct MusicTrackInfo
{
	public float activeTime;
	public FMOD.Studio.EventInstance fmodEvent;
	public EventReference fmodEventRef;
}

public enum MusicChannel
{
	Base,
	Combat,
	Cutscene,
	Count
}
