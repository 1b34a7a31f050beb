/*
 * Drives an in-game desktop screen. Start fills in mail titles and a chat log from localized
 * elements. Keypad buttons build a code of up to three digits, and CheckInput compares it with
 * several codes to play a video, open a drawer or show hidden windows. A click brings the topmost
 * ReorderWindow under the cursor to the front and keeps the task bar above all windows. Flags set
 * while the screen is open decide what happens when it is disabled.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using FMODUnity;
using STR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using UnityEngine.Events;
using UnityEngine.Video;

public class PCOverlay : MonoBehaviour
{
    [Header("Mail")]
    public List<MailLetter> m_Letters = new List<MailLetter>();
    public TMP_Text m_LetterContent;
    public ExcelElement m_DuskReadMail;
    
    [Header("Chat")]
    public TMP_Text m_ChatContent;
    public ExcelElement m_ChatElement;

    [Header("Padlock")]
    public TMP_Text m_InputText;
    public string m_CorrectCode;
    public GameObject m_Nolik;
    public int m_DossierCode;
    public GameObject m_DossierWindow;

    [Space(10)]
    public Transform m_TaskBar;
    public Transform m_Drawer;
    public float m_DrawerOpenPosX = -4.9f;
    public GameObject m_DrawerHintInteraction;
    public GameObject m_DrawerLight;

    public GameObject m_PhilWindow;

    public UnityEvent m_OnDisableEvent;

    [Header("Sound effects")]
    public EventReference m_DrawerLatchOpen;
    public EventReference m_MouseClick;
    public EventReference m_Accepted;
    public EventReference m_Denied;
    public EventReference m_Easter;
    public EventReference m_Button;

    private bool isDrawerOpen;
    private bool playedSound;
    private bool readMail;

    private string currentCode;
    private bool playedDialogue;

    public bool isTyping { get; private set; }

    private void OnDisable()
    {
        // Plays the dusk dialogue at most once: only in the Dusk chapter, only after SetReadMail,
        // and only while the drawer is still closed.
        if (!isDrawerOpen && !playedDialogue && readMail && STR.GameState.gameplay.chapter == GameStoryChapter.Dusk)
        {
            playedDialogue = true;
            Dialogue.Play(m_DuskReadMail);
            m_DrawerHintInteraction.SetActive(true);
        }

        // The latch sound and light fire once, on the first disable after the drawer has opened,
        // so the opening is heard when the player leaves the screen.
        if (isDrawerOpen && !playedSound)
        {
            playedSound = true;
            if (m_DrawerLight)
                m_DrawerLight.SetActive(true);
            RuntimeManager.PlayOneShot(m_DrawerLatchOpen, m_Drawer.position);
        }

        m_Nolik.SetActive(false);
        m_OnDisableEvent.Invoke();
    }

    void Start()
    {
        for(int i = 0; i < m_Letters.Count; i++)
        {
            m_Letters[i].TitleTMP.text = m_Letters[i].TitleElement.ReadLocalized(0);
            m_Letters[i].AuthorTMP.text = m_Letters[i].Author;
        }

        m_ChatContent.text = m_LetterContent.text = m_InputText.text = currentCode = "";
        // Chat rows are read in order until the first empty localized text. Each row becomes a
        // line of the form "Char - Time: text".
        for (int i = 0; i < m_ChatElement.length; i++)
        {
            if (m_ChatElement.ReadLocalized(i) == "")
            {
                break;
            }
            m_ChatContent.text += m_ChatElement.Read("#Char", i) + " - "  + m_ChatElement.Read("#Time", i) + ": " + m_ChatElement.ReadLocalized(i) + "\n";
        }
    }

    public void SetReadMail()
    {
        readMail = true;
    }

    public void SetIsTyping(bool value)
    {
        isTyping = value;
    }

    public void AddNumber(int number)
    {
        // The click sound plays even when three digits are already entered; any further digits are
        // ignored.
        RuntimeManager.PlayOneShot(m_Button);
        if (currentCode.Length >= 3)
            return;

        currentCode += number.ToString();
        m_InputText.text = currentCode;
    }

    public void ClearInput()
    {
        m_InputText.text = currentCode = "";
    }

    public void PlayButtonSound()
    {
        RuntimeManager.PlayOneShot(m_Button);
    }

    /// <summary>
    /// Checks for the correct input code.
    /// </summary>
    public void CheckInput()
    {
        // The codes are tested in this order, so if another code held the same value as
        // m_CorrectCode, its branch would never run.
        if(currentCode == m_CorrectCode)
        {
            if(GameState.gameplay.chapter == GameStoryChapter.Day)
            {
                // The Day branch returns before ClearInput, so the digits stay in the field while
                // the video plays.
                StartCoroutine(Nolik());
                return;
            }
            else
            {
                OpenDrawer();
            }
        }
        else if (currentCode == "087" && STR.GameState.gameplay.maxChapter >= STR.GameStoryChapter.Dusk)
        {
            Phil.spawnOnNextOccasion = true;
            RuntimeManager.PlayOneShot(m_Easter);
            m_PhilWindow.SetActive(true);
        }
        else if(currentCode == m_DossierCode.ToString())
        {
            // The hint dialogue plays only if the dossier window is not already open, the drawer
            // is closed and the level is HideoutDusk.
            if (!m_DossierWindow.activeSelf && !isDrawerOpen && STR.GameState.gameplay.level == GameLevel.HideoutDusk)
            {
                Dialogue.Play(Localization.FindElement("HIDEOUT_WRONG_CODE"), 0.5f);
            }
            m_DossierWindow.SetActive(true);
            
            RuntimeManager.PlayOneShot(m_Easter);
        }
        else
        {
            RuntimeManager.PlayOneShot(m_Denied);
        }

        ClearInput();
    }

    public void OpenDrawer()
    {
        RuntimeManager.PlayOneShot(m_Accepted);
        // The accepted sound plays on every call, but the drawer moves along X only once.
        if (!isDrawerOpen)
        { 
            m_DrawerHintInteraction.SetActive(false);
            m_Drawer.position = new Vector3(m_DrawerOpenPosX, m_Drawer.position.y, m_Drawer.position.z);
            isDrawerOpen = true;
        }
    }

    private void Update()
    {
        if (InputManager.Instance.LMBTriggered())
        {
            RuntimeManager.PlayOneShot(m_MouseClick);

            // Bring the topmost ReorderWindow to the front
            PointerEventData pointerData = new PointerEventData(EventSystem.current) {
                pointerId=-1,
                position = Mouse.current.position.ReadValue(),
            };
            List<RaycastResult> results = new List<RaycastResult>();
            // RaycastAll sorts hits front to back, so the first hit with a ReorderWindow parent is
            // the window drawn on top.
            EventSystem.current.RaycastAll(pointerData, results);

            for (int i = 0; i < results.Count; i++)
            {               
                ReorderWindow window = results[i].gameObject.GetComponentInParent<ReorderWindow>();
                if (window != null)
                {
                    window.gameObject.transform.SetAsLastSibling();
                    break;
                }
            }

            // The task bar is moved last, after any window, so it stays drawn above every window.
            m_TaskBar.SetAsLastSibling();
        }
    }

    public void BringToFront(ReorderWindow window)
    {
        window.gameObject.transform.SetAsLastSibling();
        m_TaskBar.SetAsLastSibling();
    }

    public void ChangeLetterContent(int letterIndex)
    {
        m_LetterContent.text = "<b>" + m_Letters[letterIndex].TitleElement.ReadLocalized(0) + "</b>\n" +
            "<i>" + m_Letters[letterIndex].Author + "</i>\n\n"
            + m_Letters[letterIndex].ContentElement.ReadLocalized(0);
    }

    private IEnumerator Nolik()
    {
        m_Nolik.transform.SetAsLastSibling();
        m_Nolik.SetActive(true);
        VideoPlayer videoPlayer = m_Nolik.GetComponent<VideoPlayer>();

        // Checked once per frame until playback reaches the clip's final frame; the video object
        // is then hidden.
        while(videoPlayer.frame < (long)(videoPlayer.clip.frameCount - 1))
        {
            yield return null;
        }
        
        m_Nolik.SetActive(false);
    }

    public void ResetWindow(RectTransform window)
    {
        // Hiding the window and zeroing its anchored position makes it reopen at its anchor.
        window.gameObject.SetActive(false);
        window.anchoredPosition = Vector2.zero;
    }
}
