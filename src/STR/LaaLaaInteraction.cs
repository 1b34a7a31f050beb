/*
 * Lets the player hand a bunny to LaaLaa. The interaction icon depends on LaaLaa's AI state and on
 * whether the player holds a bunny.
 */
using SysaNex;
using UnityEngine;

namespace STR
{
    public class LaaLaaInteraction : Interactable
    {
        public ExcelElement _giveDescription;
        public ExcelElement _LaaLaaDescription;

        public LaaLaaAI _laaLaa;

        public override IconStatus GetInteractableStatus(in RaycastHit hit)
        {
            var state = _laaLaa.state;
            // While LaaLaa is taking a bunny or detecting, no icon is shown.
            if (state == LaaLaaAI.State.TakeBunny || state == LaaLaaAI.State.Detect)
            {
                return IconStatus.None;
            }

            return Player.Instance.Inventory.HasBunny() ? IconStatus.Interactable : IconStatus.NonInteractable;
        }

        public override string GetDescription()
        {
            // The give text is used whenever it is assigned, and LaaLaa's own description is used
            // otherwise.
            return !_giveDescription ? _LaaLaaDescription.ReadLocalized(0, "MIS//EL") : _giveDescription.ReadLocalized(0, "MIS//EL");
        }

        public override void Interact()
        {
            // LaaLaa receives the bunny only if taking it out of the inventory succeeds.
            if (Player.Instance.Inventory.TakeBunny(true))
            {
                _laaLaa.GiveBunny();
            }
        }
    }
}
