/*
 * On start, if the language setting equals one fixed code, replaces the ghost's spawn poses with a
 * single pose.
 */
using SysaNex;
using STR;
using UnityEngine;

public class HijackPose : MonoBehaviour
{
	PoPropHuntGhost ghost;

	private void Start()
	{
		ghost = GetComponent<PoPropHuntGhost>();

		if (GameState.userSettings.language == "dg")
		{
			ghost._custardSpawnPoses = new[]{ (HashedString)"PO_ghost_STANDINGX" };
		}
	}
}
