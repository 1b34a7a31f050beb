/*
 * Adds an "infcam" console command that flips infinite charge on the carried night vision camera,
 * doing nothing without a player or camera.
 */
using FMODUnity;
using SysaNex;
using SysaNex.Debugging;
using UnityEngine;

internal static class NVCameraCommands
{
    #region Commands
    [ConsoleMethod("infcam", "", true)]
    static void InfiniteCharge()
    {
        if (Player.Instance)
        {
            var inv = Player.Instance.Inventory.GetItem<NightVisionCamera>();
            if (inv)
            {
                inv.infiniteCharge = !inv.infiniteCharge;
            }
        }
    }

    #endregion
}
