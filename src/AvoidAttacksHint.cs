/*
 * Shows a localized help popup once, after the enemy has started chasing at least _chasingTimes
 * times and the player's health is below _healthToShow when the enemy goes idle. Update counts
 * each new chase, checks both limits in the AFK state, then schedules the popup and disables
 * itself so it cannot fire again.
 */
using System;
using Cysharp.Threading.Tasks;
using SysaNex.CoreAI;
using UnityEngine;

public class AvoidAttacksHint : MonoBehaviour
{
    public int _chasingTimes = 2;
    public int _healthToShow = 60;
    
    public ExcelElement _hintText;
    
    private bool wasChasing = false;
    private int chasingTimes = 0;
        
    private void Update()
    {
        // The hint is never shown while the language setting is "dg".
        if(STR.GameState.userSettings.language == "dg")
        {
            return;
        }

        var tinky = Tinky.instance;
        
        if(!tinky)
        { return; }

        // A chase is counted only on its first frame, and wasChasing is cleared only in the AFK
        // state. A chase that ends in some other state and then resumes is therefore counted once.
        if(tinky.state == TinkyState.Chase && !wasChasing)
        {
            chasingTimes++;
            wasChasing = true;
            return;
        }
        
        if(tinky.state == TinkyState.AFK)
        {
            if(chasingTimes >= _chasingTimes
            && Player.Instance.Health.currentHealth < _healthToShow)
            {
                ShowTask().Forget();
                enabled = false;
            }
            wasChasing = false;
        }
    }

    private async UniTask ShowTask()
    {
        await UniTask.Delay(TimeSpan.FromSeconds(5.0));

        // The object may have been destroyed during the five-second wait, so the popup is skipped
        // in that case.
        if(!this) return;
        HelpPopupGUI.Show(_hintText.ReadLocalized());
    }
}
