/*
 * Button handlers for menu screens: scene changes, session restart, resume, quit and panel
 * switching. Enabling the menu resets the gameplay input layout, unpauses the game and turns off
 * the camera's Datamosh effect.
 */
using Cysharp.Threading.Tasks;
using STR;
using STR.Sessions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public GameObject[] Panels;
    
    void OnEnable()
    {
        InputManager.Instance.SetLayout(InputLayoutLayer.Gameplay, PlayerInputLayout.Invalid);
        GameTime.SetPaused(false, PauseMode.UserAction);
        MainCamera.Datamosh.enabled = false;
    }

    void Update()
    {
        GameTime.PauseBlockFrame();
    }
    
    public void ChangeScene(string levelName)
    {
        // Time scale is reset because a pause may have left it at zero, and Unity keeps it across
        // scene loads.
        Time.timeScale = 1;
        SceneManager.LoadScene(levelName);
    }

    public void Teaser()
    {
        SceneManager.LoadSceneAsync("NightLighting");
        SceneManager.LoadSceneAsync("TubbyLand", LoadSceneMode.Additive);
        SceneManager.LoadSceneAsync("TeaserLogic", LoadSceneMode.Additive);
    }

    public void Restart()
    {
        Time.timeScale = 1;
        // Restarts with the current settings and reloads every scene that is open now, behind a
        // fade.
        GameSessionSettings settings = GameSession.Instance.CurrentSettings;
        GameSession.Instance.StartSession(settings);
        GameSceneManager.LoadScenesWithFade(GameSceneManager.GetOpenedScenes(), SceneLoadFlags.None).Forget();

        if (DeathScreenGUI.instance)
        {
            DeathScreenGUI.instance.StopDeathSound();
        }
    }

    public void Resume()
    {
        GameTime.SetPaused(false, PauseMode.UserAction);
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void ChangePanels(int newIndex)
    {
        // All panels are hidden first, so an index outside Panels throws after they are already
        // hidden.
        for (int i = 0; i < Panels.Length; i++)
        {
            Panels[i].SetActive(false);
        }
        Panels[newIndex].SetActive(true);
    }
}
