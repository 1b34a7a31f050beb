/*
 * Keeps the first WhiteScreen as the shared instance, and later copies disable themselves without
 * replacing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class WhiteScreen : MonoBehaviour
{
    public static WhiteScreen instance;

    public Image _whiteScreen;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            // The duplicate is disabled rather than destroyed, so its object stays in the scene.
            enabled = false;
            return;
        }

        instance = this;
    }
}
