/*
 * Sets up the hideout for the chapter it is given. Day hides every PC letter button from index 3
 * onward, so only the first three remain. Each of Day, Dusk and Night activates its own intro
 * cutscene and plays its subtitle, and Day and Dusk each set one objective. The notes, diary and
 * key objects are shown or hidden to match the chapter. The two `Complete` methods mark those
 * objectives done.
 */
using STR;
using UnityEngine;

public class HideoutManager : MonoBehaviour
{
    [Header("Progress Changes")]
    public GameObject m_WhitesDiary;
    public GameObject m_WhitesNotes;
    public GameObject m_Key;
    public PCOverlay m_PC;

    [Header("Cutscene Subtitles")]
    public ExcelElement m_DaySubtitle;
    public ExcelElement m_DuskSubtitle;
    public ExcelElement m_NightSubtitle;

    [Header("Cutscenes")]
    public GameObject m_DayIntroCutscene;
    public GameObject m_DuskIntroCutscene;
    public GameObject m_NightIntroCutscene;

    public void CompleteKeyObjective()
    {
        Objectives.CompleteObjective(HideoutObjective.TakeKey);
    }

    public void CompleteDayObjective()
    {
        Objectives.CompleteObjective(HideoutObjective.TakeDiary);
    }    

    public void BeginHideout(GameStoryChapter level)
    {
        bool isDay = level == GameStoryChapter.Day;
        bool isDusk = level == GameStoryChapter.Dusk;
        bool isNight = level == GameStoryChapter.Night;

        if (isDay)
        {
            for (int i = 3; i < m_PC.m_Letters.Count; i++)
            {
                m_PC.m_Letters[i].ButtonReference.gameObject.SetActive(false);
            }
            m_DayIntroCutscene.SetActive(true);
            Objectives.SetObjective(HideoutObjective.TakeDiary, ExcelElement.Make("Take diary"));
            Dialogue.Play(m_DaySubtitle);
        }

        if (isDusk)
        {
            m_DuskIntroCutscene.SetActive(true);
            Objectives.SetObjective(HideoutObjective.TakeKey, ExcelElement.Make("Find basement key"));
            Dialogue.Play(m_DuskSubtitle);
        }

        if(isNight)
        {
            m_NightIntroCutscene.SetActive(true);
            Dialogue.Play(m_NightSubtitle);
        }

        // Relies on the enum order: notes appear in every chapter that compares greater than Day.
        m_WhitesNotes.SetActive(level > GameStoryChapter.Day);
        m_WhitesDiary.SetActive(isDay);
        
        m_Key.SetActive(isDusk);
    }
}
