/*
 * Singleton over the generated PlayerControls that tracks held buttons and picks the active input
 * layout. Callers write a layout into one of five layer slots with SetLayout. Each Update takes
 * the highest-index slot that is not Invalid, defaulting to UI, and SetLayoutInternal applies it
 * by setting cursor visibility and lock and by enabling or disabling the Player and UI action
 * maps. Held flags come from performed and canceled callbacks, while the Triggered methods read
 * each action's per-frame triggered state.
 */
using System;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private static InputManager _instance;

    public static InputManager Instance => _instance;

    public PlayerInputLayout[] layouts;
    private PlayerInputLayout previousLayout;
    private PlayerInputLayout activeLayout = PlayerInputLayout.None;

    public PlayerControls controls;

    public bool PressingLShift { get; private set; }
    public bool PressingSpace { get; private set; }
    public bool PressingCtrl { get; private set; }
    public bool IsHoldingInteraction { get; private set; }
    public bool PressingLMB { get; private set; }
    public bool PressingRMB { get; private set; }
    public bool PressingTAB { get; private set; }

    /// <summary>
    /// Only stores the request, which takes effect on the next Update. The layer's int value must
    /// fall inside the five slots.
    /// </summary>
    public void SetLayout(InputLayoutLayer layer, PlayerInputLayout layout)
    {
        if (layouts[(int)layer] != layout)
        {
            Debug.Log($"SET INPUT LAYOUT:: [{layer}] = '{layout}'");
            layouts[(int)layer] = layout;
        }
    }

    private void SetLayoutInternal(PlayerInputLayout layout)
    {
        // Unchanged layouts skip all work, so the cursor and action maps are touched only on a
        // change.
        if (activeLayout == layout)
        {
            return;
        }

        Debug.Log("SET INPUT ||FINAL|| LAYOUT:: " + layout.ToString());

        // Gameplay locks and hides the cursor with both maps on, GameplayWithMouse frees the
        // cursor, UI keeps only the UI map, and None turns both maps off. Any other value changes
        // nothing here but is still recorded as active.
        if (layout == PlayerInputLayout.Gameplay)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            controls.Player.Enable();
            controls.UI.Enable();
        }
        else if (layout == PlayerInputLayout.GameplayWithMouse)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            controls.Player.Enable();
            controls.UI.Enable();
        }
        else if (layout == PlayerInputLayout.UI)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            controls.Player.Disable();
            controls.UI.Enable();
        }
        else if (layout == PlayerInputLayout.None)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            controls.Player.Disable();
            controls.UI.Disable();
        }

        // previousLayout never records Invalid, the placeholder set in Awake.
        if (activeLayout != PlayerInputLayout.Invalid)
        {
            previousLayout = activeLayout;
        }
        activeLayout = layout;
    }

    private void Awake()
    {
        // A second instance deactivates itself and leaves the existing one registered.
        if (_instance && _instance != this)
        {
            Debug.LogError("Input manager already exists!!", this);
            gameObject.SetActive(false);
        }
        else
        {
            _instance = this;
        }

        // Replaces any inspector values with five empty slots.
        layouts = new PlayerInputLayout[5];
        Array.Fill(layouts, PlayerInputLayout.Invalid);
        // Invalid rather than the initial None, so the first Update applies its layout even when
        // that layout is None.
        activeLayout = PlayerInputLayout.Invalid;

        controls = new PlayerControls();

        // Each pair tracks a held state: true on performed and false on canceled.
        controls.Player.Sprint.performed += ctx => PressingLShift = true;
        controls.Player.Sprint.canceled += ctx => PressingLShift = false;

        controls.Player.Jump.performed += ctx => PressingSpace = true;
        controls.Player.Jump.canceled += ctx => PressingSpace = false;

        controls.Player.Crouch.performed += ctx => PressingCtrl = true;
        controls.Player.Crouch.canceled += ctx => PressingCtrl = false;

        controls.Player.PickUp.performed += ctx => IsHoldingInteraction = true;
        controls.Player.PickUp.canceled += ctx => IsHoldingInteraction = false;

        controls.Player.Use.performed += ctx => PressingLMB = true;
        controls.Player.Use.canceled += ctx => PressingLMB = false;

        controls.Player.RightMouseButton.performed += ctx => PressingRMB = true;
        controls.Player.RightMouseButton.canceled += ctx => PressingRMB = false;

        controls.Player.Diary.performed += ctx => PressingTAB = true;
        controls.Player.Diary.canceled += ctx => PressingTAB = false;
    }

    public Vector2 GetMouseData()
    {
        return controls.Player.Look.ReadValue<Vector2>();
    }

    public Vector2 GetMovement()
    {
        return controls.Player.Movement.ReadValue<Vector2>();
    }

    public bool SpaceTriggered()
    {
        return controls.Player.Jump.triggered;
    }

    /// <summary>
    /// Triggered queries are true only in the frame the action fired; Esc reads the UI map and the
    /// others read the Player map.
    /// </summary>
    public bool EscTriggered()
    {
        return controls.UI.Pause.triggered;
    }

    public bool LMBTriggered()
    {
        return controls.Player.Use.triggered;
    }

    public bool TriggeredE()
    {
        return controls.Player.PickUp.triggered;
    }

    public bool TriggeredR()
    {
        return controls.Player.NightVisionCam.triggered;
    }

    public bool TriggeredF()
    {
        return controls.Player.Flashlight.triggered;
    }

    public bool TriggeredG()
    {
        return controls.Player.Drop.triggered;
    }

    public float GetScroll()
    {
        return controls.Player.Scroll.ReadValue<float>();
    }

    public float Slots()
    {
        return controls.Player.Slots.ReadValue<float>();
    }

    private void OnEnable()
    {
        // Enables every map; the first Update then narrows them to the chosen layout.
        controls.Enable();
    }

    private void OnDisable()
    {
        controls?.Disable();
    }

    private void Update()
    {
        PlayerInputLayout layout = PlayerInputLayout.UI;
        // Scans from the top slot down, so higher layers override lower ones. For example,
        // Gameplay in slot 0 and GameplayWithMouse in slot 2 yields GameplayWithMouse.
        for (int i = layouts.Length - 1; i >= 0; i--)
        {
            if (layouts[i] != PlayerInputLayout.Invalid)
            {
                layout = layouts[i];
                break;
            }
        }

        // Slot 4 is cleared after every read, so a layout there lasts one frame and must be set
        // again each frame to hold.
        layouts[4] = PlayerInputLayout.Invalid;
        SetLayoutInternal(layout);
    }
}
