/*
 * Drives the game's ending: once the credits slideshow has been shown and has finished playing, it
 * unloads the gameplay scene and additively loads the epilogue scene, making it active. It then
 * starts the epilogue cutscene, unlocks extras, saves campaign progress and hides the credits.
 * `BeginCredits` starts the slideshow only once. `Update` notices the end of the slideshow, runs
 * the switch coroutine once, and keeps calling `GameTime.PauseBlockFrame` every frame after that.
 */
using System.Collections;
using Cinemachine;
using STR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EpilogueScript : MonoBehaviour
{
    bool creditsRoll = false;
    bool didSwitch = false;

    public string _sceneToUnload;
    public string _sceneToLoad;

    public PlayableDirector _endingCutscene;
    public PlayableDirector _epilogueCutscene;
    public CreditsSlideshow _credits;
    public Canvas _creditsCanvas;

    private void Start()
    {
        _creditsCanvas.worldCamera = MainCamera.Camera;
        
        // Turns off the datamosh camera effect, which earlier gameplay may have left on.
        MainCamera.Datamosh.enabled = false;

        // bind camera
        TimelineUtility.SetTrackBinding(_epilogueCutscene, "MAIN_CAMERA_TRACK", MainCamera.instance.GetComponentInChildren<CinemachineBrain>());
    }

    public void AddSceneAndSetActive(string sceneName)
    {
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        // `LoadScene` finishes on a later frame, so the handler subscribed after the call still
        // sees the load. It makes that loaded scene active and then unsubscribes itself.
        SceneManager.sceneLoaded += SetSceneActive;
    }

    void SetSceneActive(Scene scene, LoadSceneMode mode)
    {
        SceneManager.SetActiveScene(scene);
        SceneManager.sceneLoaded -= SetSceneActive;
    }

    public void RemoveScene(string sceneName)
    {
        try
        {
            SceneManager.UnloadSceneAsync(sceneName);
        }
        catch(System.Exception e)
        {
            // A failed unload is only logged, so callers continue.
            Debug.LogException(e);
        }

    }

    void Update()
    {
        if(!didSwitch)
        {
            // Fires once the slideshow is visible but has stopped playing; `didSwitch` keeps the
            // coroutine from starting twice.
            if (_credits.gameObject.activeSelf && !_credits.isPlaying)
            {
                didSwitch = true;
                StartCoroutine(BeginEpilogue());
            }
        }

        if(didSwitch)
        {
            GameTime.PauseBlockFrame();
        }
    }

    IEnumerator BeginEpilogue()
    {
        // Unload gameplay scene.
        if (SceneManager.GetSceneByName(_sceneToUnload).IsValid())
        {
            yield return SceneManager.UnloadSceneAsync(_sceneToUnload);
        }
        // Load epilogue menu scene.
        if (!SceneManager.GetSceneByName(_sceneToLoad).IsValid())
        {
            yield return SceneManager.LoadSceneAsync(_sceneToLoad, LoadSceneMode.Additive);
            // The new scene becomes active only after the async load completes, since it is not
            // valid before then.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(_sceneToLoad));
        }

        _epilogueCutscene.gameObject.SetActive(true);
        GameState.gameplay.unlockExtras = true;
        GameState.SaveCampaignProgressToDisk();

        // Waits four frames after starting the cutscene before the credits object is hidden.
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        _credits.gameObject.SetActive(false);
    }

    public void BeginCredits()
    {
        if (!creditsRoll)
        {
            creditsRoll = true;
            _credits.gameObject.SetActive(true);
        }
    }
}
