/*
 * Publishes its video player through a static instance set in Awake, so the last instance to wake
 * replaces earlier ones.
 */
using UnityEngine;
using UnityEngine.Video;

public class ScreamerGUI : MonoBehaviour
{
    public static ScreamerGUI instance;
    public VideoPlayer vp;

    private void Awake()
    {
        instance = this;
    }
}
