/*
 * Picks the interactable the player is looking at each frame and drives it through a
 * per-interaction event sequence. Candidates come from AddAvailableInteraction, and a camera
 * raycast chooses among them in GetCurrentInteraction. A focused interaction keeps priority across
 * frames. Update uses currentEvent, holdingTime and focusedInteraction as a small state machine:
 * BeginHold and Hold while a hold bar fills, Begin when it completes or on a tap, Update while the
 * interaction reports InProgress, then End, with Cancel or Fail on the side paths. Prompts are
 * pushed to InteractionGUI as part of the same pass.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SysaNex
{
    public class InteractionSystem : MonoBehaviour
    {
        [SerializeField]
        private MoveModifierReciever moveMods;
        [SerializeField]
        private Inventory inventory;
        [SerializeField]
        private PlayerBody animator;
        [SerializeField]
        private PlayerHealth health;

        /// <summary>
        /// Set to Hold or Update when a focus begins, and read only while focusedInteraction is
        /// set.
        /// </summary>
        internal InteractionEvent currentEvent;
        /// <summary>
        /// Seconds accumulated from GameTime.deltaTime while holding; zeroed when a hold starts and
        /// when End is sent.
        /// </summary>
        internal float holdingTime;

        /// <summary>
        /// Last frame's target, compared each frame so GetDescription can be told whether the
        /// selection changed.
        /// </summary>
        internal Interactable previousSelection;
        internal Interactable focusedInteraction;

        public string LastFrameSelectionName
        {
            get
            {
                // Returns "{}" when the raycast hit nothing or no raycast was made this frame.
                if (!lastFrameSelection)
                    return "{}";
                return lastFrameSelection.name;
            }
        }

        private UnityEngine.Object lastFrameSelection;
        /// <summary>
        /// Registered candidates; destroyed or disabled entries are pruned during selection rather
        /// than on removal.
        /// </summary>
        internal List<Interactable> availableInteractables = new List<Interactable>(8);

        [Header("Default Interaction Raycast")]
        [SerializeField]
        private float m_RayLength = 10.0f;
        [SerializeField]
        private LayerMask m_RayMask;

        private void OnDisable()
        {
            // Registrations are dropped on disable, so interactables have to register again
            // afterwards.
            availableInteractables.Clear();
        }

        void Update()
        {
            // While paused nothing is sent and the hold timer does not advance.
            if (GameTime.IsPaused)
                return;

            PlayerInteractionData data = new PlayerInteractionData()
            {
                holdingInteraction = InputManager.Instance.IsHoldingInteraction,
            };
            // A destroyed Unity object can still be a non-null C# reference; resetting it to real
            // null keeps the later != null checks correct.
            if (focusedInteraction != null && !focusedInteraction)
                focusedInteraction = null;

            // CantInteract only blocks prompts and new activations; an interaction that is already
            // focused keeps receiving events below.
            bool canTryActivateInteraction = !moveMods.IsMoveModEnabled(MoveModType.CantInteract);

            InteractionSelection selection = GetCurrentInteraction();
            bool selectionChanged = selection.target != previousSelection;
            previousSelection = selection.target;

            bool interact = InputManager.Instance.TriggeredE();

            // The hold bar is cleared every frame and only the Hold branch sets it back above
            // zero.
            InteractionGUI.ShowInteractionHold(0);
            if (canTryActivateInteraction && selection.target)
            {
                // The prompt is hidden only while a focused interaction is in its Update phase.
                if (!focusedInteraction || (focusedInteraction && currentEvent != InteractionEvent.Update))
                    InteractionGUI.ShowInteraction(
                        selection.target.GetDescription(selectionChanged), selection.usability);
            }

            // New interactable became available and we had a focused
            if ((focusedInteraction != null && selection.target != focusedInteraction) 
                && currentEvent != InteractionEvent.Update)
            {
                // Reached when the selection no longer matches the focus (including a null target
                // after usability dropped) outside the Update phase. An interaction in the Update
                // phase that loses the selection stays focused and gets no event this frame.
                data.evt = InteractionEvent.Cancel;
                focusedInteraction.UpdateInteraction(ref data);
                focusedInteraction = null;
            }
            else if (focusedInteraction != null && selection.target == focusedInteraction)
            {
                // While the focus is still selected, no new activation is allowed this frame and
                // the inventory is held back.
                canTryActivateInteraction = false;
                inventory.Withold();

                // The freeze is reapplied with a zero expiry on every frame this branch runs.
                if ((selection.flags & InteractionFlags.PlayerCantMove) != 0)
                    Player.Instance.MoveMods.SetMoveMod("InteractionFreeze", 0.0f, MoveModType.CantMove, 0.0f);

                if (currentEvent == InteractionEvent.Hold)
                {
                    // Holding
                    holdingTime += GameTime.deltaTime;
                    // For example, holdTime 2 with holdingTime 0.5 gives 0.25; a holdTime of 0
                    // counts as already complete.
                    float holdProgress = 
                        selection.holdTime == 0 ? 1.0f : Mathf.Clamp01(holdingTime / selection.holdTime);
                    InteractionGUI.ShowInteractionHold(holdProgress);

                    // Cancelled
                    if (!data.holdingInteraction)
                    {
                        // Releasing early sends Cancel with the partial progress and drops the
                        // focus; holdingTime is zeroed again when the next hold starts.
                        data.evt = InteractionEvent.Cancel;
                        data.holdTime = holdProgress;
                        selection.target.UpdateInteraction(ref data);
                        selection.target = null;
                        focusedInteraction = null;
                    }
                    // Hold triggered start
                    else if (holdProgress < 1.0f)
                    {
                        // Hold is sent every frame with the current progress until it reaches 1.
                        data.evt = InteractionEvent.Hold;
                        data.holdTime = holdProgress;
                        selection.target.UpdateInteraction(ref data);
                    }
                    else
                    {
                        // At full progress Begin is sent. InProgress moves to the Update state and
                        // Done sends End. Any other status stays in Hold, so Begin is sent
                        // again next frame while the button is held.
                        data.evt = InteractionEvent.Begin;
                        InteractionStatus status = selection.target.UpdateInteraction(ref data);
                        if (status == InteractionStatus.InProgress)
                        {
                            currentEvent = InteractionEvent.Update;
                            focusedInteraction = selection.target;
                        }
                        else if (status == InteractionStatus.Done)
                        {
                            SendInteractableEvent(ref data, ref selection, InteractionEvent.End);
                        }
                    }
                }
                else if (currentEvent == InteractionEvent.Update)
                {
                    // Update is sent every frame until the interaction reports Done; any other
                    // status keeps it running.
                    data.evt = InteractionEvent.Update;
                    var status = selection.target.UpdateInteraction(ref data);
                    if (status == InteractionStatus.Done)
                    {
                        SendInteractableEvent(ref data, ref selection, InteractionEvent.End);
                    }
                }
            }

            // A new activation needs permission, a target, an interact press this frame and no
            // current focus. A focus cancelled above has already been cleared, so a new target can
            // start in the same frame.
            if (canTryActivateInteraction && selection.target != null && interact && !focusedInteraction)
            {
                var hitStatus = selection.usability;
                switch (hitStatus)
                {
                    case IconStatus.NonInteractable:
                        // A non-interactable target receives Fail and is not focused.
                        SendInteractableEvent(ref data, ref selection, InteractionEvent.Fail);
                        break;
                    case IconStatus.Interactable:
                    {
                        if (selection.holdTime > 0)
                        {
                            // The hold path sets the focus before BeginHold is sent; a CancelHold
                            // reply undoes it and ends the frame.
                            holdingTime = 0;
                            currentEvent = InteractionEvent.Hold;
                            focusedInteraction = selection.target;
                            if (SendInteractableEvent(ref data, ref selection, 
                                InteractionEvent.BeginHold) == InteractionStatus.CancelHold)
                            {
                                focusedInteraction = null;
                                selection.target = null;
                                holdingTime = 0;
                                return;
                            }
                        }
                        else
                        {
                            // The tap path: InProgress moves to the Update phase, Done sends End
                            // at once, and any other status leaves no focus.
                            InteractionStatus status = 
                                SendInteractableEvent(ref data, ref selection, InteractionEvent.Begin);

                            if (status == InteractionStatus.InProgress)
                            {
                                focusedInteraction = selection.target;
                                currentEvent = InteractionEvent.Update;
                                return;
                            }
                            if (status == InteractionStatus.Done)
                            {
                                SendInteractableEvent(ref data, ref selection, InteractionEvent.End);
                                return;
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the event to the target first. Only after an End does it clear the focus, the
        /// local target and the hold timer, so the target is still valid during its own End call.
        /// </summary>
        private InteractionStatus SendInteractableEvent(ref PlayerInteractionData data, ref InteractionSelection selection, InteractionEvent evt)
        {
            data.evt = evt;
            InteractionStatus status = selection.target.UpdateInteraction(ref data);
            if (evt == InteractionEvent.End)
            {
                focusedInteraction = null;
                selection.target = null;
                holdingTime = 0;
            }

            return status;
        }

        /// <summary>
        /// Result of one frame's selection; usability is compared by enum order, with a higher
        /// value winning.
        /// </summary>
        struct InteractionSelection
        {
            public Interactable target;
            public IconStatus usability;
            public InteractionFlags flags;
            public float holdTime;
        }

        /// <summary>
        /// Returns an empty selection when the equipped item forbids interaction. It raycasts only
        /// when there are registered candidates.
        /// </summary>
        private InteractionSelection GetCurrentInteraction()
        {
            InteractionSelection selection = new InteractionSelection();
            if (inventory.CurrentEquipped && !inventory.CurrentEquipped.AllowsInteraction())
                return selection;

            Transform camTr = MainCamera.Transform;

            RaycastHit hit = new RaycastHit();
            // Reset every call, so it stays null when no raycast was made.
            lastFrameSelection = null;

            if (availableInteractables.Count > 0)
            {
                Physics.Raycast(camTr.position, camTr.forward, out hit, m_RayLength, m_RayMask);
                lastFrameSelection = hit.collider;
            }

            // The focused interaction is checked first. It is blocked when it needs a held button
            // that is released, or when it is interruptible and damage landed this frame or the
            // previous one (damage at frame 100 blocks frames 100 and 101). Otherwise it counts if
            // it does not need to be looked at or the ray hit its collider. If none of these
            // apply, usability keeps its default value.
            if (focusedInteraction)
            {
                selection.flags = focusedInteraction.InteractionFlags;
                if ((selection.flags & InteractionFlags.NeedsHold) != 0 && 
                    !InputManager.Instance.IsHoldingInteraction)
                    selection.usability = IconStatus.None;
                else if ((selection.flags & InteractionFlags.InterruptOnDamage) != 0 && 
                    (GameTime.FrameCount <= health.LastFrameTookDamage + 1))
                    selection.usability = IconStatus.None;
                else if ((selection.flags & InteractionFlags.DontNeedToLook) != 0 || 
                    focusedInteraction.IsMyCollider(hit.colliderInstanceID))
                    selection.usability = focusedInteraction.GetInteractableStatus(in hit);

                // The focus stays the target only while its usability is above None.
                if (selection.usability > IconStatus.None)
                {
                    selection.target = focusedInteraction;
                    selection.holdTime = selection.target.GetHoldDuration();
                }
            }

            // Dead entries are removed in place, and i is stepped back so the next entry is not
            // skipped. The first hit candidate whose usability is strictly higher than the current
            // one wins and ends the loop, so later entries are neither compared nor pruned this
            // frame.
            for (int i = 0; i < availableInteractables.Count; i++)
            {
                var interactable = availableInteractables[i];
                if (!interactable || !interactable.isActiveAndEnabled)
                {
                    availableInteractables.RemoveAt(i);
                    i--;
                    continue;
                }

                if (interactable.IsMyCollider(hit.colliderInstanceID))
                {
                    // The focus was already scored above, so it is skipped here.
                    if (interactable == focusedInteraction)
                        continue;

                    var usability = interactable.GetInteractableStatus(in hit);
                    if (usability != IconStatus.None && usability > selection.usability)
                    {
                        selection.target = interactable;
                        selection.usability = usability;
                        selection.holdTime = interactable.GetHoldDuration();
                        break;
                    }
                }
            }

            return selection;
        }

        public void Restart()
        {
        }

        public void AddAvailableInteraction(Interactable interaction)
        {
            // Duplicate registrations are ignored; removing an unregistered entry does nothing.
            if (!availableInteractables.Contains(interaction))
                availableInteractables.Add(interaction);
        }

        public void RemoveAvailableInteraction(Interactable interaction)
        {
            availableInteractables.Remove(interaction);
        }
    }
}
