/*
 * Brings this window to the front of the PC overlay each time it is enabled.
 */
using UnityEngine;

public class ReorderWindow : MonoBehaviour
{
    private void OnEnable()
    {
        FindObjectOfType<PCOverlay>().BringToFront(this);
    }
}
