/*
 * A screen that moves the camera to itself and shows a PC overlay canvas for as long as an
 * interaction lasts. On Begin, UpdateInteraction starts the camera move, blocks reuse and switches
 * input to a mouse layout. Each Update blocks pausing, shows the overlay once the camera move's
 * length has passed, and finishes on Esc or on E while the overlay isn't typing. End hides the
 * overlay, clears the input layout, moves the camera back and makes the TV usable again.
 */
using SysaNex;
using STR;
using UnityEngine;

public class TV : Interactable
{
    public Canvas m_PCOverlay;
    public ExcelElement m_Description;
    private CameraMover mover;
    private PCOverlay overlay;
    private float overlayTime;

    protected override void Start()
    {
        base.Start();
        mover = GetComponent<CameraMover>();
        overlay = m_PCOverlay.GetComponent<PCOverlay>();
        // The overlay canvas renders against the player's camera, so Player.Instance must exist
        // when Start runs.
        m_PCOverlay.worldCamera = Player.Instance.Camera;
    }

    public override string GetDescription()
    {
        if (!m_IsUsable) return "";
        return m_Description.ReadLocalized();
    }

    public override void Interact()
    {

    }

    public override InteractionStatus UpdateInteraction(ref PlayerInteractionData data)
    {
        switch (data.evt)
        {
            case InteractionEvent.Begin:
                overlayTime = Time.time + mover.m_LerpLength;
                mover.MoveCinemachineCamera(true);
                m_IsUsable = false;
                InputManager.Instance.SetLayout(InputLayoutLayer.Interaction, PlayerInputLayout.GameplayWithMouse);
                return InteractionStatus.InProgress;
            case InteractionEvent.Update:
                GameTime.PauseBlockFrame();
                if (Time.time > overlayTime) m_PCOverlay.gameObject.SetActive(true);
                if (InputManager.Instance.EscTriggered() || (InputManager.Instance.TriggeredE() && !overlay.isTyping))
                {
                    return InteractionStatus.Done;
                }
                return InteractionStatus.InProgress;
            case InteractionEvent.End:
                m_PCOverlay.gameObject.SetActive(false);
                InputManager.Instance.SetLayout(InputLayoutLayer.Interaction, PlayerInputLayout.Invalid);
                mover.MoveCinemachineCamera(false);
                m_PCOverlay.gameObject.SetActive(false);
                m_IsUsable = true;
                break;
        }
        return InteractionStatus.Done;
    }
}
