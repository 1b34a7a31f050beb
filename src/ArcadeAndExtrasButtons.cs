/*
 * On each enable, clears both buttons' locks when the gameplay state has extras unlocked.
 */
using STR;
using UnityEngine;

public class ArcadeAndExtrasButtons : MonoBehaviour
{
    public Button2 _arcade, _extras;

    void OnEnable()
    {
        if(GameState.gameplay.unlockExtras)
        {
            _arcade._lock = _extras._lock = false;
        }
    }
}
