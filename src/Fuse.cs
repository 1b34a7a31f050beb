/*
 * A pickup that opens the linked DuskBasementDoor by setting its isOpen flag, then hides itself
 * and plays a sound.
 */
using FMODUnity;
using UnityEngine;

public class Fuse : Interactable
{
    public ExcelElement _description;
    public DuskBasementDoor _door;
    public EventReference _pickUpSound;

    public override string GetDescription()
    {
        return _description.ReadLocalized();
    }

    public override void Interact()
    {
        _door.isOpen = true;
        gameObject.SetActive(false);
        RuntimeManager.PlayOneShot(_pickUpSound);
    }
}
