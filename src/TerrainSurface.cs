/*
 * Serializable pairing of a terrain layer name with a Sounds value.
 */
using System;
using UnityEngine;

[Serializable]
public struct TerrainSurface
{
	public string m_LayerName;
	public Sounds m_Sound;
}
