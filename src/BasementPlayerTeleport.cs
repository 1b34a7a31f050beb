/*
 * Moves the player to _destination when an object tagged Player enters the trigger or when
 * DoTeleport is called. Height-only mode changes just Y; otherwise an optional TinkyTeleport
 * screamer plays first.
 */
using UnityEngine;
using SysaNex;

public class BasementPlayerTeleport : MonoBehaviour
{
    public bool _heightOnly = false;
    public bool _showVideo = false;
    public Transform _destination;
	
    private void OnTriggerEnter(Collider c)
    {
	    if (c.CompareTag("Player"))
	    {
		    DoTeleport();
	    }
    }

    public void DoTeleport()
    {
	    if (_heightOnly)
	    {
		    Player.Instance.Motor.SetPosition(Player.Instance.Motor.transform.position.WithY(_destination.position.y));
	    }
	    else
	    {
		    if (_showVideo)
		    {
			    ScreamerManager.Instance.PlaySpecialScreamer(Screamer.TinkyTeleport);
		    }
		    Player.Instance.Motor.SetPosition(_destination.position);
	    }
    }
}
