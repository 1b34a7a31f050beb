/*
 * One-shot trigger that adds AFK time to Tinky when the player enters it in one of the listed
 * levels.
 */
using SysaNex.CoreAI;
using STR;
using UnityEngine;

public class TinkyAddTimeZone : MonoBehaviour
{
    [SerializeField] private float _afkTimeToAdd = 20;
    [SerializeField] private GameLevel[] _activeLevels;
    
    private void OnTriggerEnter(Collider other)
    {
        // Physics callbacks still reach disabled components, so the enabled flag is checked by
        // hand.
        if (!enabled) return;
        if (System.Array.IndexOf(_activeLevels, GameState.gameplay.level) < 0) return;
            
        if (other.GetComponent<Player>())
        {
            if (Tinky.instance && Tinky.instance.state == TinkyState.AFK)
            {
                Tinky.instance.AFK_Add(_afkTimeToAdd);
            }
            else
            {
                // The zone stays enabled so that a later entry can still apply it.
                return;
            }

            // After a successful add, the zone disables itself.
            enabled = false;
        }
    }
}
