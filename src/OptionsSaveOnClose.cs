/*
 * Writes user settings to disk each time this component or its object is disabled.
 */
using UnityEngine;
using STR;

public class OptionsSaveOnClose : MonoBehaviour
{
    private void OnDisable()
    {
        STR.GameState.SaveUserSettingsToDisk();
    }
}
