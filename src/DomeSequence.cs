/*
 * Activates the dome intro object and starts its Cutscene when the scene begins.
 */
using STR.Sessions;
using UnityEngine;

public class DomeSequence : MonoBehaviour
{
    public GameObject m_DomeIntro;
    public GameObject m_DomeSlam1;
    public GameObject m_DomeSlam2;
    public GameObject m_DomeEnding;

    public GameSessionSettings m_VersusSession;

    private void Start()
    {
        m_DomeIntro.SetActive(true);
        m_DomeIntro.GetComponent<Cutscene>().StartCutscene();
    }

    public void PlayVersus()
    {

    }
}
