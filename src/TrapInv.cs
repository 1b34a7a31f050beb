/*
 * Inventory item that places a trap once the left mouse button has been held for m_AnimationTime
 * seconds. While the button is held, it plays the hands animation, blocks movement and
 * interaction, and shows progress. When time is up and a downward ray finds ground ahead, it
 * consumes the item and spawns the trap prefab there.
 */
using System;
using STR;
using UnityEngine;

public class TrapInv : Item
{
    public LayerMask m_LayerMask;
    public float m_TrapSetupDistance = 1f;
    public float m_AnimationTime = 1.8f;
    
    private float defaultHolsterTime;
    private static readonly int TrapIdle = Animator.StringToHash("TrapIdle");
    private static readonly int TrapUse = Animator.StringToHash("TrapUse");
    private float currentAnimationTime;

    private bool isPlayingAnimation;


    /// <summary>
    /// Shows the player's bunny while this item is active and hides it again on disable, if the
    /// inventory holds one.
    /// </summary>
    void OnEnable()
    {
        isPlayingAnimation = false;
        if (Player.Instance.Inventory.HasBunny()) {
            Player.Instance.Inventory.HideBunny(false);
        }
    }

    void OnDisable()
    {
        if (Player.Instance.Inventory.HasBunny()) {
            Player.Instance.Inventory.HideBunny(true);
        }        
    }

    public override void Use()
    {

    }

    public override void EquipmentUpdate(EquipmentItemEvent evt)
    {
        if (evt != EquipmentItemEvent.Equipped)
        {
            return;
        }

        Player player = Player.Instance;

        if (InputManager.Instance.PressingLMB)
        {
            // The animation and timer start only on the first held frame after a release or a
            // successful placement.
            if (!isPlayingAnimation)
            {
                Player.Instance.Body.CrossFadeSynced(TrapUse, 0.1f, "Hands");
                currentAnimationTime = 0;
                isPlayingAnimation = true;
            }
            
            
            
            player.MoveMods.SetMoveMod(
                "TRAP",
                1f,
                SysaNex.MoveModType.CantInteract | SysaNex.MoveModType.CantMove,
                0.1f, 1f, 1f);
            currentAnimationTime += Time.deltaTime;
            // Progress is the held fraction; for example, 0.9 s of 1.8 s shows 0.5.
            InteractionGUI.ShowInteractionHold(Mathf.Clamp01(currentAnimationTime / m_AnimationTime));
            // The ray starts m_TrapSetupDistance ahead of the camera holder and looks 10 units
            // down. If it misses, the timer keeps running and placement is retried on each held
            // frame.
            if (currentAnimationTime >= m_AnimationTime
                && Physics.Raycast(player.CameraHolder.position + player.transform.forward * m_TrapSetupDistance,
                    Vector3.down,
                    out RaycastHit hit, 10, m_LayerMask))
            {
                player.Inventory.TakeItem<TrapInv>();
                GameObject trap = UnityEngine.Object.Instantiate(_interactablePrefab);
                // The trap's up axis is turned to the surface normal so that it sits flat on
                // slopes.
                trap.transform.SetPositionAndRotation(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                trap.GetComponent<Trap>().Place(player.Collider);
                gameObject.SetActive(false);
                InteractionGUI.ShowInteractionHold(0);
                isPlayingAnimation = false;
            }
        }
        else if(isPlayingAnimation)
        {
            isPlayingAnimation = false;
            Player.Instance.Body.CrossFadeSynced(TrapIdle, 0.1f, "Hands");
        }
    }
}
