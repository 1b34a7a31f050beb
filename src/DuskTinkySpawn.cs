/*
 * Passes an AFK time value on to Tinky.instance.AFK_Set.
 */
using SysaNex.CoreAI;
using UnityEngine;

public class DuskTinkySpawn : MonoBehaviour
{
    public void SetAFKTime_evt(float time)
    {
        Tinky.instance.AFK_Set(time);
    }
}
