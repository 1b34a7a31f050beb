using SysaNex;
using STR;
using STR.Quests;
using UnityEngine;

/// <summary>
/// One-shot trigger that spawns Tinky when the player enters it. Disabling the component marks it
/// as used, and checkpoints save and restore that state.
/// </summary>
public class BasementTinkySpawn : MonoBehaviour
{
	public Transform _tinkySpawnPoint;

	// Start is called before the first frame update
	private void Start()
	{
	}

	private void OnTriggerEnter(Collider col)
	{
		// Checks enabled because trigger callbacks still fire on disabled components.
		if (enabled && col.CompareTag("Player"))
		{
			// Disable the trigger
			enabled = false;
			
			// Spawn tinky
			BasementQuestLine.SpawnTinky(_tinkySpawnPoint.position);
		}
	}

	void OnDrawGizmos() {
		if(_tinkySpawnPoint) {
			Gizmos.color = ColorUtils.FromHEX(0xb400c4);
			Gizmos.DrawLine(_tinkySpawnPoint.position, _tinkySpawnPoint.position + Vector3.up * 2f);
		}
	}
}
