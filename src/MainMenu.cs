/*
 * Opens the menu on the panel named by GameState.menuDestination, then resets that destination to
 * Normal so the next menu load starts on the default panel unless it is set again.
 */
using STR;
using UnityEngine;
using UnityEngine.Serialization;

public class MainMenu : MonoBehaviour
{
    public Carousel _carousel;
    public string _mainPanel;
    public string _scorePanel;

    private void Start()
    {
        switch (GameState.menuDestination)
        {
            case MenuDestination.Normal:
                break;
            case MenuDestination.ArcadeScoreCounting:
                _carousel.SetPanel(_scorePanel);
                break;
            default:
                Debug.LogError($"Unknown menu destination {GameState.menuDestination}");
                break;
        }

        GameState.menuDestination = MenuDestination.Normal;
    }
}
