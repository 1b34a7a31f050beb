/*
 * Holds the player's carried items, one per slot, and switches between them with a state machine.
 * It plays the old item's take-in animation on animator layer 1 and waits for it, then activates
 * the next item and plays its take-out animation. Update turns keys, scroll and the diary hold
 * into SelectItem calls, which only set the target slot and state. Update then advances the
 * transition once per frame and sends EquipmentUpdate to every carried item. A separate bunny
 * object is shown and animated on its own layer outside the slot system.
 */
using FMOD.Studio;
using FMODUnity;
using SysaNex;
using UnityEngine;
using static UnityEngine.EventSystems.EventTrigger;

/// <summary>
/// A negative order runs this before default-order scripts, so items are found and deactivated in
/// Start before other scripts' Start runs.
/// </summary>
[DefaultExecutionOrder(-500)]
public class Inventory : MonoBehaviour
{
    public bool isHolstering => false;
    private MoveModifierReciever moveMods;
    public PlayerBody body;
    public InventoryState state;
    [SerializeField]
    private float _takeInTransitionTime = 0.1f;
    [SerializeField]
    private float _takeOutTransitionTime = 0.1f;
    public bool IsTwoHanded { get; set; } = false;
    /// <summary>
    /// slotLast remembers where to return after the diary is released; slotNext is the pending
    /// target, Invalid when none.
    /// </summary>
    private InventorySlot slotLast;
    private InventorySlot slotCurrent;
    private InventorySlot slotNext;
    private float lastScrollTime;
    Item[] allItems;
    Item[] carriedItems;
    public Item[] CarriedItems => carriedItems;
    [Space]
    [SerializeField]
    private InventorySlot _defaultSlot = InventorySlot.Empty;
    /// <summary>
    /// Null during any transition, so no item counts as equipped mid-switch.
    /// </summary>
    public Item CurrentEquipped => state == InventoryState.Normal ? GetItem(slotCurrent) : null;
    /// <summary>
    /// While the old item is still going down, this reports the incoming item; otherwise it reports
    /// the current one.
    /// </summary>
    public Item TargetItem => (state == InventoryState.TakeIn_Wait || state == InventoryState.TakeIn_Begin) ? GetItem(slotNext) : GetItem(slotCurrent);
    [SerializeField]
    private Item[] _startingItems;
    [Space]
    [SerializeField]
    private HashedString _emptyHandsState;
    [Header("Bunny")]
    [SerializeField]
    private GameObject _bunnyItem;
    [SerializeField]
    private HashedString _bunnyPullOutStateName;
    [SerializeField]
    private HashedString _bunnyGiveStateName;
    [SerializeField]
    EventReference _bunnyPickupRef;
    [SerializeField]
    EventReference _bunnyGiveRef;
    void Start()
    {
        moveMods = GetComponent<MoveModifierReciever>();
        body = GetComponent<PlayerBody>();
        slotLast = InventorySlot.Invalid;
        slotCurrent = InventorySlot.Empty;
        slotNext = InventorySlot.Invalid;
        // HAS TO BE FIRST: get items before all other things
        allItems = GetComponentsInChildren<Item>(true);
        for (int i = 0; i < allItems.Length; i++)
        {
            // Every item object starts inactive; only the transition activates the selected one.
            allItems[i].gameObject.SetActive(false);
        }
        // One array entry per InventorySlot value below Count, indexed by casting the slot to int.
        carriedItems = new Item[(int)InventorySlot.Count];
        for (int i = 0; i < _startingItems.Length; i++)
        {
            Item item = _startingItems[i];
            if (item)
            {
                // GiveItem also selects the item and steps the transition, so the final SelectItem
                // below decides which item ends up out.
                GiveItem(item);
            }
        }
        // debug start: equip the default item IMMEDIETELY (before trying to play the first animation)
        if (GetItem(_defaultSlot))
        {
            SelectItem(_defaultSlot, ItemChangeFlags.SkipTakeIn);
        }
        else
        {
            SelectItem(InventorySlot.Empty, ItemChangeFlags.SkipTakeIn);
        }
    }

    void Update()
    {
        // Cutscenes block both input and per-item updates. Pause blocks only input and
        // transitions, so items still get EquipmentUpdate while paused.
        bool canUseItems = !moveMods.IsMoveModEnabled(MoveModType.CantUseItems) && !Cutscene.AreAnyPlaying();
        if (!GameTime.IsPaused && !Cutscene.AreAnyPlaying())
        {
            if (canUseItems)
            {
                if (InputManager.Instance.TriggeredF())
                {
                    SelectItem(InventorySlot.Flashlight);
                }
                else if (InputManager.Instance.TriggeredR())
                {

                    if (slotCurrent == InventorySlot.Camera)
                    {
                        SelectItem(InventorySlot.Flashlight);
                    }
                    else
                    {
                        SelectItem(InventorySlot.Camera);
                    }
                }
                else if (InputManager.Instance.controls.Player.HideItems.WasPressedThisFrame())
                {
                    SelectItem(InventorySlot.Empty);
                }
                else if (InputManager.Instance.GetScroll() != 0 && Time.time - lastScrollTime > 0.05f)
                {
                    // Scroll is limited to one step per 50 ms; the value is negated, so a negative
                    // scroll moves forward.
                    lastScrollTime = Time.time;
                    var slot = Move(slotCurrent, -InputManager.Instance.GetScroll());
                    SelectItem(slot);
                }

                if (InputManager.Instance.controls.Player.Diary.WasPressedThisFrame())
                {
                    // slotLast is recorded only when the diary is neither current nor pending, so
                    // holding the key doesn't overwrite the slot to return to.
                    if (slotNext != InventorySlot.Diary && slotCurrent != InventorySlot.Diary)
                    {
                        slotLast = slotCurrent;
                        SelectItem(InventorySlot.Diary);
                    }
                }
                else if (InputManager.Instance.controls.Player.Diary.WasReleasedThisFrame())
                {

                    // Releasing returns to the remembered slot through EnsureValid. If the diary
                    // was still only pending, reselecting the current slot cancels it.
                    if (slotCurrent == InventorySlot.Diary)
                    {
                        SelectItem(EnsureValid(slotLast));
                    }
                    else if (slotNext == InventorySlot.Diary)
                    {
                        SelectItem(slotCurrent);
                    }
                }
                else if (InputManager.Instance.controls.Player.Slots.WasPressedThisFrame())
                {
                    // The Slots action is read as a number: 1 selects Slot0, 2 selects Slot1, and
                    // other values do nothing.
                    float key = InputManager.Instance.controls.Player.Slots.ReadValue<float>();
                    if (key == 1)
                    {
                        SelectItem(InventorySlot.Slot0);
                    }
                    else if (key == 2)
                    {
                        SelectItem(InventorySlot.Slot1);
                    }
                }
            }

            UpdateItemTransitionAnimation();
        }

        if (!canUseItems) return;

        Item current = CurrentEquipped;

        // IsEquipped is rewritten every frame from CurrentEquipped, so during a transition every
        // carried item receives NonEquipped.
        for (int i = 0; i < carriedItems.Length; i++)
        {
            if (carriedItems[i])
            {
                carriedItems[i].IsEquipped = carriedItems[i] == current;
                carriedItems[i].EquipmentUpdate(carriedItems[i].IsEquipped ? EquipmentItemEvent.Equipped : EquipmentItemEvent.NonEquipped);
            }
        }
    }

    /// <summary>
    /// Finds the next carried slot in the scroll direction, wrapping between Flashlight and the
    /// end. Forward skips Diary and Empty in its first pass, but the wrap-around pass from
    /// Flashlight checks only for a carried item. Backward wraps below Flashlight to Slot1 and
    /// scans down to Flashlight. When nothing is found, or direction is zero, the starting slot is
    /// returned.
    /// </summary>
    private InventorySlot Move(InventorySlot slot, float direction)
    {
        bool found = false;
        InventorySlot newSlot = slot;

        if (direction > 0)
        {
            slot++;
            if (slot >= InventorySlot.Count) slot = InventorySlot.Flashlight;
            for (int i = (int)slot; i < carriedItems.Length; ++i)
            {
                if (carriedItems[i] && i != (int)InventorySlot.Diary && i != (int)InventorySlot.Empty)
                {
                    newSlot = (InventorySlot)i;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                for (int i = (int)InventorySlot.Flashlight; i < carriedItems.Length; ++i)
                {
                    if (carriedItems[i])
                    {
                        newSlot = (InventorySlot)i;
                        found = true;
                        break;
                    }
                }
            }
        }
        else if (direction < 0)
        {
            slot--;
            if (slot < InventorySlot.Flashlight) slot = InventorySlot.Slot1;
            for (InventorySlot i = slot; i >= InventorySlot.Flashlight; --i)
            {
                if (carriedItems[(int)i])
                {
                    newSlot = i;
                    found = true;
                    break;
                }
            }
        }
        return newSlot;
    }

    void UpdateItemTransitionAnimation()
    {
        // Layer 1 carries the item animations; the next-state info is only filled while a
        // crossfade is running.
        AnimatorStateInfo stateOld = body.Animator.GetCurrentAnimatorStateInfo(1);
        AnimatorStateInfo stateNew = body.Animator.GetNextAnimatorStateInfo(1);

        Item itemOld = GetItem(slotCurrent);
        Item itemNew = GetItem(slotNext);

        switch (state)
        {
            // Transition equipment down when switching
            case InventoryState.TakeIn_Begin:
                if (itemOld)
                {
                    itemOld.Unequip();
                    if (!itemOld._takeInSoundRef.IsNull)
                    {
                        RuntimeManager.PlayOneShot(itemOld._takeInSoundRef);
                    }
                    body.PlayState(itemOld._takeInState, 1, _takeInTransitionTime);
                }
                // Animator.Update(0) applies the new state now, so the wait state sees it in the
                // state info from the next frame.
                body.Animator.Update(0);
                state = InventoryState.TakeIn_Wait;
                break;
            case InventoryState.TakeIn_Wait:
                // Proceeds when there is no old item, or once the take-in clip reaches 95% of its
                // normalized time.
                if (!itemOld || (stateOld.shortNameHash == itemOld._takeInState && stateOld.normalizedTime > 0.95f))
                {
                    state = InventoryState.TakeOut_Begin;
                }
                break;

            // Transition equipment up when switching
            case InventoryState.TakeOut_Begin:
                if (itemOld)
                {
                    itemOld.gameObject.SetActive(false);
                }
                // itemNew is expected here because SelectItem refuses slots that hold no item.
                itemNew.gameObject.SetActive(true);
                body.PlayState(itemNew._takeOutState, 1, _takeOutTransitionTime);
                body.Animator.Update(0);
                if (!itemNew._takeOutSoundRef.IsNull)
                {
                    RuntimeManager.PlayOneShot(itemNew._takeOutSoundRef);
                }
                // The slot swap happens here, so from now on GetItem(slotCurrent) returns the
                // incoming item.
                slotCurrent = slotNext;
                slotNext = InventorySlot.Invalid;
                state = InventoryState.TakeOut_Wait;
                break;
            case InventoryState.TakeOut_Wait:
                // Because slotCurrent already changed, itemOld here names the incoming item. It is
                // equipped once neither the current nor the next layer-1 state is its take-out
                // state, meaning the take-out clip has left the layer.
                if (stateNew.shortNameHash != itemOld._takeOutState && stateOld.shortNameHash != itemOld._takeOutState)
                {
                    itemOld.Equip();
                    state = InventoryState.Normal;
                }
                break;
        }
    }

    public void SelectItem(InventorySlot slot, ItemChangeFlags flags = ItemChangeFlags.Default)
    {
        // Requests for a slot with no item are logged and ignored, so such a slot is not set as a
        // target here.
        if (GetItem(slot) == null)
        {
            Debug.LogWarning($"No item at slot {slot}, can't switch", this);
            return;
        }

        switch (state)
        {
            case InventoryState.Normal:
                if (slot != slotCurrent)
                {
                    // The flags only matter from Normal; SkipTakeIn goes straight to taking out
                    // and leaves the old item's take-in unplayed.
                    if ((flags & ItemChangeFlags.SkipTakeIn) != 0)
                    {
                        state = InventoryState.TakeOut_Begin;
                        slotNext = slot;
                    }
                    else
                    {
                        state = InventoryState.TakeIn_Begin;
                        slotNext = slot;
                    }
                }
                break;

            case InventoryState.TakeIn_Begin:
            case InventoryState.TakeIn_Wait:
                // Picking a third slot while the old item goes down just retargets. Picking the
                // pending or the current slot skips the rest of the take-in and takes that slot
                // out at once.
                if (slotNext != slot && slotCurrent != slot)
                {
                    slotNext = slot;
                }
                else
                {
                    slotNext = slot;
                    state = InventoryState.TakeOut_Begin;
                }
                break;

            case InventoryState.TakeOut_Begin:
            case InventoryState.TakeOut_Wait:
                // Choosing another slot while an item is coming up starts a take-in of that item
                // toward the new slot.
                if (slotCurrent != slot)
                {
                    slotNext = slot;
                    state = InventoryState.TakeIn_Begin;
                }
                break;
        }
    }

    public bool GiveItem<T>() where T : Item
    {
        for (int i = 0; i < allItems.Length; i++)
        {
            T t = allItems[i] as T;
            if (t != null)
            {
                return GiveItem(t);
            }
        }
        return false;
    }

    bool GiveItem(Item i)
    {
        if (GetItem(i))
            return false;
        // The item's own Slot decides where it goes; a different item already in that slot is
        // replaced.
        carriedItems[(int)i.Slot] = i;
        SelectItem(i.Slot, ItemChangeFlags.SkipTakeIn);
        // Stepping the transition now lets the item start coming out in the same frame it is
        // given.
        UpdateItemTransitionAnimation();
        return true;
    }

    public bool GiveBunny()
    {
        // Returns false if the bunny is already out; TakeBunny mirrors this and also clears the
        // two-handed flag.
        if (_bunnyItem.activeSelf) return false;
        _bunnyItem.SetActive(true);
        IsTwoHanded = true;
        RuntimeManager.PlayOneShot(_bunnyPickupRef);
        Player.Instance.Body.PlaySynced(_bunnyPullOutStateName, "Bunny");
        return true;
    }

    public bool TakeBunny(bool playGiveAnimation)
    {
        if (!_bunnyItem.activeSelf) return false;
        _bunnyItem.SetActive(false);
        IsTwoHanded = false;
        if (playGiveAnimation)
        {
            Player.Instance.Body.PlaySynced(_bunnyGiveStateName, "Bunny");
            RuntimeManager.PlayOneShot(_bunnyGiveRef);
        }
        else
        {
            Player.Instance.Body.PlaySynced(Animator.StringToHash("Empty"), "Bunny");
        }
        return true;
    }
    public void Withold()
    {
        // This is now handled in the animation.
    }

    public bool HasBunny() => _bunnyItem && _bunnyItem.activeSelf;

    /// <summary>
    /// Not hidden with the model kept: crossfades to the holstered bunny over 0.5 s. Not hidden
    /// with hideModel: only deactivates the model. Hidden: reactivates the model if hideModel is
    /// set, then plays the pull-out state.
    /// </summary>
    public void HideBunny(bool isHidden, bool hideModel = false)
    {
        if (!isHidden)
        {
            if (!hideModel)
            {
                Player.Instance.Body.CrossFadeSynced(Animator.StringToHash("CaughtBunnyHolstered"), 0.5f, "Bunny");
                return;
            }

            _bunnyItem.SetActive(false);
        }
        else
        {
            if (hideModel)
            {
                _bunnyItem.SetActive(true);
            }

            Player.Instance.Body.PlaySynced(Animator.StringToHash("CaughtBunnyPullOut"), "Bunny");
        }
    }

    public T GetItem<T>() where T : Item
    {
        for (int i = 0; i < carriedItems.Length; ++i)
        {
            if (carriedItems[i] != null)
            {
                T t = carriedItems[i] as T;
                if (t != null)
                {
                    return t;
                }
            }
        }
        return null;
    }
    public Item GetItem(InventorySlot item)
    {
        // Slots outside Empty up to Count give null, as do calls made before Start builds the
        // array.
        if (carriedItems == null || item < InventorySlot.Empty || item >= InventorySlot.Count)
        {
            return null;
        }
        return carriedItems[(int)item];
    }
    public bool GetItem(Item item)
    {
        for (int i = 0; i < carriedItems.Length; ++i)
        {
            if (carriedItems[i] == item)
            {
                return true;
            }
        }
        return false;
    }

    public InventorySlot EnsureValid(InventorySlot slot)
    {
        if (GetItem(slot))
        {
            return slot;
        }
        else if (GetItem(_defaultSlot))
        {
            return _defaultSlot;
        }
        else
        {
            return InventorySlot.Empty;
        }
    }

    public bool TakeItem<T>() where T : Item
    {
        T item = GetItem<T>();
        if (!item)
        {
            return false;
        }

        // An item that is out is swapped for the default slot with SkipTakeIn, and the step runs
        // at once, deactivating the item before its slot is cleared.
        if (CurrentEquipped == item)
        {
            SelectItem(_defaultSlot, ItemChangeFlags.SkipTakeIn);
            UpdateItemTransitionAnimation();
        }

        carriedItems[(int)item.Slot] = null;

        return true;
    }

    public void UnequipCurrentImmediate()
    {
        // Calls Unequip and marks the hands empty without animation and without deactivating the
        // item object.
        if (CurrentEquipped)
        {
            CurrentEquipped.Unequip();
            slotCurrent = InventorySlot.Empty;
        }
    }
}
