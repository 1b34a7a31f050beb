/*
 * A one-shot trigger that shows an inventory hint for `_slotHint` when the player's collider
 * enters, then deactivates itself so the hint is not repeated.
 */
using UnityEngine;

public class ItemUseHint : MonoBehaviour
{
    public InventorySlot _slotHint;

    void OnTriggerEnter(Collider other)
    {
        if(other == Player.Instance.Collider)
        {
            InventoryGUI.Hint(_slotHint);
            gameObject.SetActive(false);
        }
    }
}
