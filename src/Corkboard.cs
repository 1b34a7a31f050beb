/*
 * Corkboard the player uses to read pinned notes. Beginning the interaction toggles a using mode
 * that freezes the player, moves the camera through CameraMover and switches input to a visible
 * mouse, and ending it toggles everything back. While the board is in use, a left click raycasts
 * from the cursor and lerps the nearest Note toward m_NoteLerpPosition, after which a
 * transcription panel slides in with its localized text. The next click, Esc or E reverses both.
 * The flags isUsing, isReading and isInTransition are shared between Update, UpdateInteraction and
 * the coroutines so that only one note moves at a time.
 */
using System.Collections;
using STR;
using UnityEngine;
using UnityEngine.InputSystem;
using FMODUnity;
using SysaNex;
using TMPro;


public class Corkboard : Interactable
{
    #region Notes flow

    private enum NoteTransition
    {
        TowardsCamera,
        ReturnToDefault
    }

    // Localization description
    public ExcelElement m_Description;

    public Transform m_NoteLerpPosition;
    public float m_LerpDuration;

    public EventReference m_NoteSound;

    [Header("Transcription")]
    public RectTransform m_TranscriptionPanel;
    public TMP_Text m_TranscriptionText;
    public float m_PanelAppearDuration;
    public float m_PanelStartPosition;
    public float m_PanelEndPosition;

    /// <summary>
    /// Holds at most five hits per click. RaycastNonAlloc fills only the first count entries, so
    /// only that range is sorted and read.
    /// </summary>
    private RaycastHit[] hitsCache = new RaycastHit[5];

    private bool isUsing = false;
    private bool isReading = false;
    private bool isInTransition = false;

    private Note currentNote;

    private CameraMover mover;

    protected override void Start()
    {
        base.Start();

        // Adds to the base InterruptOnDamage flag rather than replacing it.
        interactionFlags |= InteractionFlags.PlayerCantMove | InteractionFlags.DontNeedToLook;

        mover = GetComponent<CameraMover>();
        // The panel starts at its start x, so the first slide-in begins from there.
        m_TranscriptionPanel.anchoredPosition = new Vector2(m_PanelStartPosition, 0);
    }

    public override string GetDescription()
    {
        // No prompt text is shown while the board is in use.
        if (isUsing == true)
        {
            return "";
        }
        else
        {
            return m_Description.ReadLocalized();
        }
    }

    public override void Interact()
    {
        CorkboardInteraction();
    }

    protected override void Update()
    {
        base.Update();

        if (isUsing && InputManager.Instance.LMBTriggered())
        {
            // Clicks are ignored unless the board is in use. The ray follows the on-screen cursor,
            // which the GameplayWithMouse layout leaves unlocked.
            int count = Physics.RaycastNonAlloc(Player.Instance.Camera.ScreenPointToRay(Mouse.current.position.ReadValue()), hitsCache);

            if (count > 0)
            {
                // Sorting nearest first makes the first Note met in the loop the one that is
                // picked.
                System.Array.Sort(hitsCache, 0, count, CompareHits.Instance);

                for (int i = 0; i < count; i++)
                {
                    if (hitsCache[i].collider.TryGetComponent(out Note note))
                    {
                        // StartCoroutine runs MoveNote up to its first yield immediately, so
                        // isInTransition is already true afterwards, and the check below does not
                        // send the new note straight back in the same pass.
                        if (!isInTransition && !isReading)
                        {
                            currentNote = note;
                            StartCoroutine(MoveNote(currentNote, NoteTransition.TowardsCamera));
                            isReading = true;
                        }
                    }
                    
                    // While a note is out and idle, any click that hits a collider returns it,
                    // whether or not that collider is a note; a click that hits nothing does
                    // nothing.
                    if (isReading && !isInTransition)
                    {
                        StartCoroutine(MoveNote(currentNote, NoteTransition.ReturnToDefault));
                        isReading = false;
                    }
                }
            }
        }
    }

    public override InteractionStatus UpdateInteraction(ref SysaNex.PlayerInteractionData data)
    {
        switch (data.evt)
        {
            case InteractionEvent.Begin:
                CorkboardInteraction();
                InputManager.Instance.SetLayout(InputLayoutLayer.Interaction, PlayerInputLayout.GameplayWithMouse);
                return InteractionStatus.InProgress;

            case InteractionEvent.Update:
                GameTime.PauseBlockFrame();

                // Exit keys are ignored until a note finishes moving.
                if (isInTransition)
                {
                    return InteractionStatus.InProgress;
                }

                if (InputManager.Instance.EscTriggered() || InputManager.Instance.TriggeredE())
                {
                    // The first press puts a read note back and keeps the interaction open; a
                    // press with no note out finishes the interaction.
                    if (isReading && !isInTransition)
                    {
                        StartCoroutine(MoveNote(currentNote, NoteTransition.ReturnToDefault));
                        isReading = false;
                        return InteractionStatus.InProgress;
                    }
                    return InteractionStatus.Done;
                }

                return InteractionStatus.InProgress;

            case InteractionEvent.End:
                // Puts an idle read note back before leaving.
                if (isReading && !isInTransition)
                {
                    StartCoroutine(MoveNote(currentNote, NoteTransition.ReturnToDefault));
                    isReading = false;
                }
                InputManager.Instance.SetLayout(InputLayoutLayer.Interaction, PlayerInputLayout.Invalid);
                // Second toggle of the pair started at Begin, which unfreezes the player and
                // returns the camera.
                CorkboardInteraction();
                break;
        }

        return InteractionStatus.Done;
    }

    /// <summary>
    /// Sets isInTransition at once and clears it only at the end, so input waits for the whole
    /// move. Returning starts the panel slide-out alongside the note. Going out slides the panel in
    /// after the note arrives, then waits m_PanelAppearDuration before clearing the flag.
    /// </summary>
    private IEnumerator MoveNote(Note note, NoteTransition transition)
    {
        isInTransition = true;
        float timeElapsed = 0f;
        
        if (transition == NoteTransition.ReturnToDefault)
        {
            StartCoroutine(ShowTranscript(NoteTransition.ReturnToDefault));
        }
        
        RuntimeManager.PlayOneShot(m_NoteSound);

        // Move the note
        while (timeElapsed < m_LerpDuration)
        {
            timeElapsed += Time.deltaTime;
            // Time-based lerp: with m_LerpDuration 0.5 and 0.1 s frames, t runs 0.2, 0.4, 0.6,
            // 0.8, 1.0 over five frames, and Clamp01 keeps the last step from overshooting.
            float t = Mathf.Clamp01(timeElapsed / m_LerpDuration);
            
            note.transform.position = transition == NoteTransition.TowardsCamera ? 
                Vector3.Lerp(note.noteDefaultPosition, m_NoteLerpPosition.position, t) :
                Vector3.Lerp(m_NoteLerpPosition.position, note.noteDefaultPosition, t);

            yield return null;
        }

        // Snaps to the end point, which also covers a duration of zero, where the loop never runs.
        note.transform.position = transition == NoteTransition.TowardsCamera ? 
            m_NoteLerpPosition.position : note.noteDefaultPosition;

        // New text and unload the panel
        if (transition == NoteTransition.TowardsCamera)
        {
            m_TranscriptionText.text = note._transcriptionElement.ReadLocalized();
            StartCoroutine(ShowTranscript(NoteTransition.TowardsCamera));

            yield return new WaitForSeconds(m_PanelAppearDuration);
        }
        isInTransition = false;
    }

    /// <summary>
    /// Slides the panel's anchored x between its start and end over m_PanelAppearDuration. The last
    /// pass reaches t = 1, so the panel ends exactly on target, but a duration of zero or less
    /// leaves it unmoved.
    /// </summary>
    private IEnumerator ShowTranscript(NoteTransition transition)
    {
        float timeElapsed = 0f;

        while (timeElapsed < m_PanelAppearDuration)
        {
            timeElapsed += Time.deltaTime;
            float t = Mathf.Clamp01(timeElapsed / m_PanelAppearDuration);
            
            float xPos = transition == NoteTransition.TowardsCamera
                ? Mathf.Lerp(m_PanelStartPosition, m_PanelEndPosition, t)
                : Mathf.Lerp(m_PanelEndPosition, m_PanelStartPosition, t);

            m_TranscriptionPanel.anchoredPosition = new Vector2(xPos, 0);

            yield return null;
        }
    }

    private void CorkboardInteraction()
    {
        // Invoked on every toggle, both on and off.
        Pause.ChangeAbilityToPause?.Invoke();
        // isUsing flips on each call, so calls must pair up: Begin turns it on and End turns it
        // off.
        isUsing = !isUsing;

        if (isUsing)
        {
            Player.Instance.FreezePlayer(true, true, true);
            mover.MoveCinemachineCamera(true);
        }
        else
        { 
            Player.Instance.FreezePlayer(false, true, true);
            mover.MoveCinemachineCamera(false);
        }
    }

    #endregion
}
