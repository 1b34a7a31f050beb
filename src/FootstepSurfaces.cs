/*
 * Editor-created asset holding footstep surface lists for regular and terrain ground, plus the
 * terrain physic material.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Surfaces Object", menuName = "STR/Surfaces Object")]
public class FootstepSurfaces : ScriptableObject
{
    #region Public Variable

    [SerializeField] public Surface[] m_Surfaces;
	[SerializeField] public TerrainSurface[] m_TerrainSurfaces;

	public PhysicMaterial m_TerrainMaterial;

	#endregion
}
