/*
 * An interactable ladder that leaves the hideout. It reads the chapter from the first
 * `HideoutStarter` it finds. In Day or Dusk, while any objective is still in progress, it plays a
 * monologue instead; otherwise it fades to the matching mainland level. Night always loads.
 */
using UnityEngine;
using STR;
using SysaNex;
using Cysharp.Threading.Tasks;

public class Ladder : Interactable
{
    public ExcelElement m_Description;
    public FMODUnity.EventReference m_InteractionReference;

    [Header("Monologues")]
    public ExcelElement m_DayMonologue;
    public ExcelElement m_DuskMonologue;

    public override string GetDescription()
    {
        return m_Description.ReadLocalized();
    }
    public override void Interact()
    {
        // The lookup runs on every interaction and assumes a `HideoutStarter` exists in the loaded
        // scenes.
        switch (Object.FindObjectOfType<HideoutStarter>()._level)
        {
            case GameStoryChapter.Day:
                if (Objectives.AreAnyInProgress())
                {
                    Dialogue.Play(m_DayMonologue);
                }
                else
                {
                    GameSceneManager.LoadScenesWithFade(GameLevel.MainlandDay, 1f, 1f).Forget();
                }
                break;
            case GameStoryChapter.Dusk:
                if (Objectives.AreAnyInProgress())
                {
                    Dialogue.Play(m_DuskMonologue);
                }
                else
                {
                    GameSceneManager.LoadScenesWithFade(GameLevel.MainlandDusk, 1f, 1f).Forget();
                }
                break;
            case GameStoryChapter.Night:
                GameSceneManager.LoadScenesWithFade(GameLevel.MainlandNight, 1f, 1f).Forget();
                break;
        }
        // The sound plays only when no objective is in progress, which matches the cases that load
        // a level. A Night load with objectives still open stays silent.
        if(!Objectives.AreAnyInProgress())
        {
            FMODUnity.RuntimeManager.PlayOneShot(m_InteractionReference, transform.position);
        }

    }
}
