/*
 * Base class for held items. Inventory reads the slot and the take-out and take-in animator states
 * and sounds to move items in and out. It also calls the virtual hooks, which by default do
 * nothing or allow everything.
 */
using FMODUnity;
using SysaNex;
using UnityEngine;

public class Item : MonoBehaviour
{
    public InventorySlot _slot;
    public InventorySlot Slot => _slot;
    [UnityEngine.Serialization.FormerlySerializedAs("m_InteractablePrefab")]
    public GameObject _interactablePrefab;

    public Sprite _icon;

    [Space]
    public HashedString _takeOutState;
    public EventReference _takeOutSoundRef;

    [Space]
    public HashedString _takeInState;
    public EventReference _takeInSoundRef;

    public bool IsEquipped { get; set; }

    public virtual void Use() {}
    public virtual void Equip() {}
    public virtual void Unequip() {}
    public virtual void EquipmentUpdate(EquipmentItemEvent evt) { }

    public virtual bool AllowsSwitch() => true;

    public virtual bool TrySwitch() => AllowsSwitch();

    public virtual bool AllowsInteraction() { return true; }

    /// <summary>
    /// Gives "NULL" for a missing or destroyed item.
    /// </summary>
    public static string Name(Item item) => item ? item.GetType().Name : "NULL";
}
