/*
 * Spot where a carried bunny is placed: interacting takes it from the inventory, shows
 * _placedBunny and stops _nooNoo.
 */
using STR;
using SysaNex;
using UnityEngine;

public class DipsyCorpse : Interactable
{
    public GameObject _placedBunny;

    public ExcelElement _description;
    public NooNoo _nooNoo;

    public override string GetDescription()
    {
        return _description.ReadLocalized();
    }

    public override IconStatus GetInteractableStatus(in RaycastHit hit)
    {
        // Checked first, so once the bunny is placed no icon shows, even while another bunny is
        // carried.
        if (_placedBunny.activeSelf)
        {
            return IconStatus.None;
        }
        if (Player.Instance.Inventory.HasBunny())
        {
            return IconStatus.Interactable;
        }
        else
        {
            return IconStatus.NonInteractable;
        }
    }

    public override void Interact()
    {
        Player.Instance.Inventory.TakeBunny(true);

        _placedBunny.SetActive(true);
        _nooNoo.Stop();
    }
}
