/*
 * Sets up one persistent player GUI. The first instance moves to the scene root, survives scene
 * loads, and publishes its death screen, stamina and pause components as those types' static
 * instances. Later copies destroy themselves.
 */
using UnityEngine;
using UnityEngine.Video;

public class PlayerGUI : MonoBehaviour
{
    public static PlayerGUI instance;

    [SerializeField] DeathScreenGUI deathScreen;

    //animation
    public VideoPlayer screamerPlayer;
    public CanvasGroup screamerPlayerGroup;

    public StaminaGUI staminaGui;
    public Pause pauseGui;
    void Awake()
    {
        if (instance && this != instance)
        {
            Debug.LogWarning("Player GUI already exists, disabling " + this, this);
            Destroy(gameObject);
            return;
        }
        // DontDestroyOnLoad only applies to root objects, so the object is detached from its
        // parent first.
        transform.SetParent(null);
        instance = this;
        DontDestroyOnLoad(gameObject);
        gameObject.hideFlags |= HideFlags.DontSaveInBuild;

        // initialize dependencies
        DeathScreenGUI.instance = deathScreen;
        // The death screen is published before its init runs.
        deathScreen.init();
        StaminaGUI.instance = staminaGui;
        Pause.instance = pauseGui;
    }

    void OnDestroy()
    {
        Debug.Log("Player GUI being destroyed");
    }
}
