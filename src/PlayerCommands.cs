/*
 * Developer console commands, each bound to a name through ConsoleMethod. They toggle or adjust
 * player UI, hands, health, movement and inventory, control the Tinky AI, load levels and change
 * analytics recording. Most act on the singletons Player.Instance and Tinky.instance at call time.
 * Several commands are toggles, so running one twice restores the previous state.
 */
using UnityEngine;
using System.Linq;
using SysaNex.Debugging;
using UnityEngine.Scripting;
using Cysharp.Threading.Tasks;
using STR;

/// <summary>
/// Preserve keeps Unity code stripping from removing methods that are only found through their
/// attributes.
/// </summary>
[Preserve]
public static class PlayerCommands
{
    [ConsoleMethod("player_ui", "", true)]
    public static void SetPlayerUIActive()
    {
        // Passing true includes inactive objects, so the command can show the UI again after
        // hiding it.
        var pui = Object.FindObjectOfType<PlayerGUI>(true);
        if (pui)
        {
            pui.gameObject.SetActive(!pui.gameObject.activeSelf);
        }
    }

    [ConsoleMethod("player_hands", "", true)]
    public static void SetPlayerHandsActive()
    {
        var go = Player.Instance.Body.m_BodyFirstPerson;
        if (go)
        {
            go.gameObject.SetActive(!go.gameObject.activeSelf);
        }
    }

    [ConsoleMethod("dam", "", true)]
    public static void DamagePlayer(int amount)
    {
        Player.Instance.Health.Damage(DamageSource.Anything, amount);
    }

    [ConsoleMethod("heal", "", true)]
    public static void HealPlayer(int amount)
    {
        Player.Instance.Health.Heal(amount);
    }

    [ConsoleMethod("kill", "", true)]
    public static void KillPlayer()
    {
        Player.Instance.Health.Damage(DamageSource.Anything, int.MaxValue/2);
    }

    [ConsoleMethod("noclip", "", true)]
    public static void Noclip()
    {
        Player.Instance.MotorController.Noclip = !Player.Instance.MotorController.Noclip;
    }

    [ConsoleMethod("tinky_despawn", "", true)]
    public static void TinkyDespawn(float time)
    {
        if (SysaNex.CoreAI.Tinky.instance)
        {
            SysaNex.CoreAI.Tinky.instance.AddDipsyAFK(time);
        }
    }

    /// <summary>
    /// Shares the C# name of the method above but takes a bool. Its console name differs.
    /// </summary>
    [ConsoleMethod("tinky_set_active", "", true)]
    public static void TinkyDespawn(bool active)
    {
        if (SysaNex.CoreAI.Tinky.instance)
        {
            SysaNex.CoreAI.Tinky.instance.gameObject.SetActive(active);
        }
    }

    [ConsoleMethod("tinky_afk", "", true)]
    public static void TinkyAfk(float time, float dipsyTime = -1)
    {
        if (SysaNex.CoreAI.Tinky.instance)
        {
            SysaNex.CoreAI.Tinky.instance.AFK_Set(time);
            // The default of -1 leaves the Dipsy timer untouched. "tinky_afk 10" sets only the AFK
            // time, while "tinky_afk 10 5" also sets dipsyAfkTimer to 5.
            if(dipsyTime >= 0)
            {
                SysaNex.CoreAI.Tinky.instance.dipsyAfkTimer = dipsyTime;
            }
        }
    }

    [ConsoleMethod("load_level", "", true)]
    public static void LoadLevel(GameLevel level)
    {
        // Forget discards the returned task, so the command returns immediately while loading
        // continues.
        GameSceneManager.LoadScenesWithFade(level).Forget();
    }

    [ConsoleMethod("tinky_debug", "", true)]
    public static void TinkyDebug()
    {
        // Toggles the parent of the debug text, which hides or shows the whole group.
        var go = SysaNex.CoreAI.Tinky.instance._debug_text.transform.parent.gameObject;
        go.SetActive(!go.activeSelf);
    }

    [ConsoleMethod("give", "", true)]
    public static void Give(string what)
    {
        // The checks are independent and case-insensitive, so "bunny" matches. A name that matches
        // none does nothing.
        if (what.Equals("Bunny", System.StringComparison.OrdinalIgnoreCase))
        {
            Player.Instance.Inventory.GiveBunny();
        }

        if (what.Equals("Health", System.StringComparison.OrdinalIgnoreCase))
        {
            Player.Instance.Health.Heal(100);
        }

        if (what.Equals("Trap", System.StringComparison.OrdinalIgnoreCase))
        {
            Player.Instance.Inventory.GiveItem<TrapInv>();
        }
    }

    [ConsoleMethod("ggf", "", true)]
    public static void GottaGoFast()
    {
        // When no modifier is tagged GGF, FirstOrDefault yields a default entry whose tag equals
        // default, so this tests presence. The first call adds an unlimited modifier with value 3,
        // and the next call removes it.
        if (Player.Instance.MoveMods.MoveModifiers.FirstOrDefault(m => m.tag == new UnityEngine.PropertyName("GGF")).tag != default)
        {
            Player.Instance.MoveMods.RemoveMod("GGF");
        }
        else
        {
            Player.Instance.MoveMods.SetMoveMod("GGF", 3, SysaNex.MoveModType.None, float.PositiveInfinity);
        }
    }

    [ConsoleMethod("skip_time_bonus", "", true)]
    public static void SkipTimeBonus()
    {
        if (GameAnalytics.instance != null)
        {
            GameAnalytics.instance.isRecording = false;
            // Stops recording and moves the recorded start time far into the past.
            GameAnalytics.instance.timeStartedRecording = -999999;
        }
    }
}
