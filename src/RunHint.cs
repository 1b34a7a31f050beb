/*
 * Shows a localized run hint once, after the player has run long enough, is below 0.7 stamina, and
 * then stops running for three seconds while no chase is under way. The timeNotRunning field
 * starts at negative infinity, meaning not armed. The first frame that meets every condition sets
 * it to zero, and each later frame spent not running adds to it. Passing 3 seconds shows the popup
 * for 5 seconds and disables the component, so LateUpdate stops running.
 */
using SysaNex;
using SysaNex.CoreAI;
using STR.AI2;
using UnityEngine;

public class RunHint : MonoBehaviour
{
    public Player _player;
    public float _timeToRun;
    public ExcelElement _hintText;
    private float timeWasRunning;

    private float timeNotRunning = float.NegativeInfinity;

    private void LateUpdate()
    {
        bool enoughTimePassed = !Tinky.instance || Tinky.instance.state != TinkyState.Chase;
        bool isCurrentlyRunning = _player.MotorController.IsRunning;
        if (isCurrentlyRunning)
        {
            timeWasRunning += GameTime.deltaTime;
        }
     
        

        const float timeNotRunningRequired = 3f;
        
        if (enoughTimePassed && 
            timeWasRunning > _timeToRun && 
            _player.MotorController.Stamina < 0.7f && 
            isCurrentlyRunning == false &&
            ButtonPressGUI.instance._group.alpha <= 0.0001f &&
            float.IsInfinity(timeNotRunning))
        {
            timeNotRunning = 0f;
        }
        else if(isCurrentlyRunning == false)
        {
            timeNotRunning += GameTime.deltaTime;
        }

        if (timeNotRunning > timeNotRunningRequired)
        {
            Debug.Log("SHOWING RUN HINT");
            HelpPopupGUI.Show(_hintText.ReadLocalized(0, "MIS//EL"), 5f);
            enabled = false;
        }
    }
}
