/*
 * Draws the player's carried items each frame as a row of pooled slot widgets. It slides a
 * highlight to the targeted item, pulses the icon of a hinted slot, and fades the whole panel in
 * and out. One static instance holds the hint set through Hint. The hint clears once the hinted
 * item is equipped or when no player exists. The panel shows while a hint is active or the
 * inventory is not in its normal state, stays up for a delay afterwards, and fades out fast during
 * cutscenes or dialogue.
 */
using SysaNex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventoryGUI : MonoBehaviour
{
    [Space(10)]
    [SerializeField] public float _timeBeforeFade = 2f;
    [SerializeField] public float _fadeDuration = 0.8f;
    /// <summary>
    /// Seconds the highlight takes to slide from one slot to the next.
    /// </summary>
    [SerializeField] public float _switchDuration = 0.4f;
    public CanvasGroup _group;
    public RectTransform _itemHighlight;

    /// <summary>
    /// Holds the time at which fading out may begin, not the last time the panel was needed.
    /// </summary>
    float lastTimeShouldShowGui;
    float highlightStartX;
    float highlightEndX;
    /// <summary>
    /// Normalised 0..1 progress of the highlight slide from highlightStartX to highlightEndX.
    /// </summary>
    float highlightAnimTime;

    [Space(10)]
    public EaseCurve _switchCurve;

    [Space]
    public float _hintAnimationSpeed;
    /// <summary>
    /// Invalid means no hint is active.
    /// </summary>
    InventorySlot hintSlot = InventorySlot.Invalid;

    void Start()
    {
        _group.alpha = 0f;
        // A second copy destroys itself, so Hint always reaches the first instance. Alpha is
        // zeroed before this check.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    void Update()
    {
        bool visible = hintSlot != InventorySlot.Invalid;

        Player player = Player.Instance;
        if (player != null)
        {
            visible |= player.Inventory.state != InventoryState.Normal;

            // unfortunately, inventory is our model, so we need to update the view
            // in view we can see de items usability and selected item
            Inventory inventory = player.Inventory;
            // Counts the widgets filled so far. Items without an icon are skipped, so a pool index
            // can differ from a carried index, and the pool needs one entry per item that has an
            // icon.
            int elementIndex = 0;
            int hilightIndex = -1;
            int hintIndex = -1;
            // refresh items
            for (int i = 0; i < inventory.CarriedItems.Length; i++)
            {
                Item item = inventory.CarriedItems[i];
                if (item == null || item._icon == null)
                    continue;
                if (item.Slot == hintSlot)
                {
                    hintIndex = elementIndex;
                }
                if (ReferenceEquals(inventory.TargetItem, item))
                {
                    hilightIndex = elementIndex;
                }
                InventoryItemGUI itemGUI = _itemsPool[elementIndex];
                itemGUI.gameObject.SetActive(true);
                ++elementIndex;
                itemGUI._icon.sprite = item._icon;
                itemGUI._text.text = TextFromSlot(item._slot);
            }

            // Equipping the hinted item ends the hint at once, so its pulse stops this frame.
            if (inventory.CurrentEquipped)
            {
                if (inventory.CurrentEquipped.Slot == hintSlot)
                {
                    hintSlot = InventorySlot.Invalid;
                    hintIndex = -1;
                }
            }

            // refresh highlight
            float hintPulse = Mathf.Sin(Mathf.PI * Time.time * _hintAnimationSpeed) * 0.5f + 0.5f;
            // hintPulse swings between 0 and 1 with a period of 2/_hintAnimationSpeed seconds; a
            // speed of 1 gives one cycle every 2 s.
            for (int i = 0; i < elementIndex; i++)
            {
                InventoryItemGUI itemGUI = _itemsPool[i];
                if (hintIndex == i)
                {
                    // hintAlpha moves 5 per second, so a hint fades in or out over about 0.2 s.
                    itemGUI.hintAlpha += GameTime.deltaTime * 5f;
                }
                else
                {
                    itemGUI.hintAlpha -= GameTime.deltaTime * 5f;
                }
                itemGUI.hintAlpha = Mathf.Clamp01(itemGUI.hintAlpha);

                Color hintColor = itemGUI._icon.color;
                // At hintAlpha 0 the icon is fully opaque, and at 1 its alpha follows the pulse.
                hintColor.a = Mathf.Lerp(1f, hintPulse, itemGUI.hintAlpha);
                itemGUI._icon.color = hintColor;
            }

            if (hilightIndex >= 0)
            {
                Vector2 hiPos = _itemHighlight.anchoredPosition;
                float endX = _itemsPool[hilightIndex]._transform.anchoredPosition.x;
                // When the target moves, the slide restarts from the highlight's current x. On
                // that frame the position is not changed.
                if (highlightEndX != endX)
                {
                    highlightAnimTime = 0f;
                    highlightStartX = hiPos.x;
                    highlightEndX = endX;
                }
                else
                {
                    // Progress grows by deltaTime/_switchDuration; with 0.4 s that is 2.5 per
                    // second, clamped at 1.
                    highlightAnimTime += GameTime.deltaTime * (1f / _switchDuration);
                    highlightAnimTime = Mathf.Clamp01(highlightAnimTime);
                    float t = _switchCurve.Evaluate(highlightAnimTime);
                    hiPos.x = Mathf.Lerp(highlightStartX, highlightEndX, t);
                }
                _itemHighlight.anchoredPosition = hiPos;
            }

            // hide other elements from the pool
            for (; elementIndex < _itemsPool.Length; elementIndex++)
            {
                _itemsPool[elementIndex].gameObject.SetActive(false);
            }
        }
        else
        {
            hintSlot = InventorySlot.Invalid;
        }

        // fade
        bool areCutscenes = Cutscene.AreAnyPlaying() == false;
        bool isDialog = Dialogue.IsPlaying(null);
        if (areCutscenes == false || isDialog)
        {
            // Fast fade-out at 5 per second, ignoring the fade delay.
            _group.alpha -= GameTime.deltaTime * 5f;
        }
        else if (visible)
        {
            // Each visible frame pushes the fade-out start forward by _timeBeforeFade.
            lastTimeShouldShowGui = Time.time + _timeBeforeFade;
            _group.alpha += GameTime.deltaTime * (1f / _fadeDuration);
        }
        else if (lastTimeShouldShowGui < Time.time)
        {
            _group.alpha -= GameTime.deltaTime * (1f / _fadeDuration);
        }
    }

    /// <summary>
    /// Sets the slot whose icon should pulse. The call is ignored when no live instance exists,
    /// using Unity's object truth test.
    /// </summary>
    public static void Hint(InventorySlot slot)
    {
        if (instance == false)
            return;
        instance.hintSlot = slot;
    }

    /// <summary>
    /// Maps a slot to its key label; a slot not listed throws.
    /// </summary>
    string TextFromSlot(InventorySlot slot)
    {
        switch (slot)
        {
            case InventorySlot.Invalid:
            {
                return "???";
            }
            case InventorySlot.Empty:
            {
                return "";
            }
            case InventorySlot.Diary:
            {
                return "[TAB]";
            }
            case InventorySlot.Flashlight:
            {
                return "[F]";
            }
            case InventorySlot.Camera:
            {
                return "[R]";
            }
            case InventorySlot.Slot0:
            {
                return "[1]";
            }
            case InventorySlot.Slot1:
            {
                return "[2]";
            }
        }

        throw new System.ArgumentOutOfRangeException(nameof(slot), slot, null);
    }

    public InventoryItemGUI[] _itemsPool;
    public static InventoryGUI instance;
}


public class InventoryItemGUI : MonoBehaviour
{
    public RectTransform _transform;
    public Image _icon;
    public TMP_Text _text;

    /// <summary>
    /// Blend weight 0..1 between a steady icon and the pulsing hint; it is not serialized.
    /// </summary>
    [System.NonSerialized] public float hintAlpha;
}
