/*
 * Builds the game's input actions in code on a new InputActionAsset and exposes them through typed
 * wrappers. The constructor creates the asset, adds a "Player" map with movement, look,
 * interaction and inventory actions and a "UI" map with Pause, and keeps each action in a readonly
 * field. The collection members forward straight to the asset. PlayerActions and UIActions are
 * small structs that read those fields through a back-reference, so every copy sees the same
 * actions. Actions report input only after Enable is called, either on the whole asset or on one
 * map, and Dispose destroys the asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;

/// <summary>
/// The game's input actions in the form of the Input System's generated wrapper: a "Player" and a
/// "UI" map, built in code. Keys follow the game's own hints (InventoryGUI shows [TAB], [F], [R],
/// [1], [2]; InputManager names LShift, Space, Ctrl, E, LMB, RMB, R, F, G and Esc). HideItems has
/// no key named anywhere in the game, so it takes H.
/// </summary>
public partial class PlayerControls : IInputActionCollection2, IDisposable
{
    public InputActionAsset asset { get; }

    public PlayerControls()
    {
        // The asset is a ScriptableObject created at runtime, so this instance owns it and must
        // release it with Dispose; the garbage collector alone does not destroy Unity objects.
        asset = ScriptableObject.CreateInstance<InputActionAsset>();
        asset.name = "PlayerControls";

        // Player
        m_Player = asset.AddActionMap("Player");
        // A Value action with a 2DVector composite, where each key adds one direction. With the
        // composite's default normalisation, W and D together read about (0.71, 0.71) rather than
        // (1, 1).
        m_Player_Movement = m_Player.AddAction("Movement", InputActionType.Value);
        m_Player_Movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        // Reads the mouse movement since the last update as a Vector2, so the value is a per-frame
        // delta and not an absolute position.
        m_Player_Look = m_Player.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
        // Button actions go to performed on press, so callers can react to the press through the
        // action's events or through WasPressedThisFrame.
        m_Player_Jump = m_Player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        m_Player_Sprint = m_Player.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
        m_Player_Crouch = m_Player.AddAction("Crouch", InputActionType.Button, "<Keyboard>/leftCtrl");
        m_Player_PickUp = m_Player.AddAction("PickUp", InputActionType.Button, "<Keyboard>/e");
        m_Player_Use = m_Player.AddAction("Use", InputActionType.Button, "<Mouse>/leftButton");
        m_Player_RightMouseButton = m_Player.AddAction("RightMouseButton", InputActionType.Button, "<Mouse>/rightButton");
        m_Player_Diary = m_Player.AddAction("Diary", InputActionType.Button, "<Keyboard>/tab");
        m_Player_Flashlight = m_Player.AddAction("Flashlight", InputActionType.Button, "<Keyboard>/f");
        m_Player_NightVisionCam = m_Player.AddAction("NightVisionCam", InputActionType.Button, "<Keyboard>/r");
        m_Player_Drop = m_Player.AddAction("Drop", InputActionType.Button, "<Keyboard>/g");
        m_Player_HideItems = m_Player.AddAction("HideItems", InputActionType.Button, "<Keyboard>/h");
        // Reads the number of the pressed key: 1 selects Slot0 and 2 selects Slot1 (Inventory).
        m_Player_Slots = m_Player.AddAction("Slots", InputActionType.Value);
        m_Player_Slots.AddBinding("<Keyboard>/1");
        // The scale processor turns key 2's press value of 1 into 1 × 2 = 2, so the action's float
        // value is the key's number, and it reads 0 once the key is released.
        m_Player_Slots.AddBinding("<Keyboard>/2", processors: "scale(factor=2)");
        // Only the wheel's vertical axis is bound, so the action yields a single float and not a
        // Vector2.
        m_Player_Scroll = m_Player.AddAction("Scroll", InputActionType.Value, "<Mouse>/scroll/y");

        // UI
        m_UI = asset.AddActionMap("UI");
        // Pause sits in its own map, so the UI map can be enabled or disabled independently of
        // Player.
        m_UI_Pause = m_UI.AddAction("Pause", InputActionType.Button, "<Keyboard>/escape");
    }

    public void Dispose()
    {
        // After this call the asset and every action and map built on it are unusable.
        UnityEngine.Object.Destroy(asset);
    }

    /// <summary>
    /// The mask applies to every map in the asset; null removes the mask.
    /// </summary>
    public InputBinding? bindingMask
    {
        get => asset.bindingMask;
        set => asset.bindingMask = value;
    }

    /// <summary>
    /// Null lets the actions bind to any matching device.
    /// </summary>
    public ReadOnlyArray<InputDevice>? devices
    {
        get => asset.devices;
        set => asset.devices = value;
    }

    /// <summary>
    /// The constructor adds no control schemes, so this stays empty unless schemes are added to the
    /// asset later.
    /// </summary>
    public ReadOnlyArray<InputControlScheme> controlSchemes => asset.controlSchemes;

    public bool Contains(InputAction action)
    {
        return asset.Contains(action);
    }

    public IEnumerator<InputAction> GetEnumerator()
    {
        return asset.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    public IEnumerable<InputBinding> bindings => asset.bindings;

    /// <summary>
    /// Accepts a plain action name or "Map/Action". With throwIfNotFound false, an unknown name
    /// returns null instead of throwing.
    /// </summary>
    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
    {
        return asset.FindAction(actionNameOrId, throwIfNotFound);
    }

    /// <summary>
    /// Returns the index of the first binding that matches the mask and sets action to its owner,
    /// or -1 when none matches.
    /// </summary>
    public int FindBinding(InputBinding bindingMask, out InputAction action)
    {
        return asset.FindBinding(bindingMask, out action);
    }

    // Player
    private readonly InputActionMap m_Player;
    /// <summary>
    /// Each action field is assigned once in the constructor; the wrapper structs read these fields
    /// directly.
    /// </summary>
    private readonly InputAction m_Player_Movement;
    private readonly InputAction m_Player_Look;
    private readonly InputAction m_Player_Jump;
    private readonly InputAction m_Player_Sprint;
    private readonly InputAction m_Player_Crouch;
    private readonly InputAction m_Player_PickUp;
    private readonly InputAction m_Player_Use;
    private readonly InputAction m_Player_RightMouseButton;
    private readonly InputAction m_Player_Diary;
    private readonly InputAction m_Player_Flashlight;
    private readonly InputAction m_Player_NightVisionCam;
    private readonly InputAction m_Player_Drop;
    private readonly InputAction m_Player_HideItems;
    private readonly InputAction m_Player_Slots;
    private readonly InputAction m_Player_Scroll;

    /// <summary>
    /// Typed view of the "Player" map. It holds only the wrapper reference, so creating one per
    /// access allocates nothing on the heap.
    /// </summary>
    public struct PlayerActions
    {
        private PlayerControls m_Wrapper;

        public PlayerActions(PlayerControls wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Movement => m_Wrapper.m_Player_Movement;
        public InputAction Look => m_Wrapper.m_Player_Look;
        public InputAction Jump => m_Wrapper.m_Player_Jump;
        public InputAction Sprint => m_Wrapper.m_Player_Sprint;
        public InputAction Crouch => m_Wrapper.m_Player_Crouch;
        public InputAction PickUp => m_Wrapper.m_Player_PickUp;
        public InputAction Use => m_Wrapper.m_Player_Use;
        public InputAction RightMouseButton => m_Wrapper.m_Player_RightMouseButton;
        public InputAction Diary => m_Wrapper.m_Player_Diary;
        public InputAction Flashlight => m_Wrapper.m_Player_Flashlight;
        public InputAction NightVisionCam => m_Wrapper.m_Player_NightVisionCam;
        public InputAction Drop => m_Wrapper.m_Player_Drop;
        public InputAction HideItems => m_Wrapper.m_Player_HideItems;
        public InputAction Slots => m_Wrapper.m_Player_Slots;
        public InputAction Scroll => m_Wrapper.m_Player_Scroll;

        /// <summary>
        /// The implicit conversion below uses this too, so a PlayerActions can be passed wherever
        /// an InputActionMap is expected.
        /// </summary>
        public InputActionMap Get() => m_Wrapper.m_Player;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
        public bool enabled => Get().enabled;

        public static implicit operator InputActionMap(PlayerActions set) => set.Get();
    }

    /// <summary>
    /// Each access returns a new struct, but all of them point at the same map and actions.
    /// </summary>
    public PlayerActions Player => new PlayerActions(this);

    // UI
    private readonly InputActionMap m_UI;
    private readonly InputAction m_UI_Pause;

    /// <summary>
    /// Typed view of the "UI" map, built the same way as PlayerActions.
    /// </summary>
    public struct UIActions
    {
        private PlayerControls m_Wrapper;

        public UIActions(PlayerControls wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Pause => m_Wrapper.m_UI_Pause;

        public InputActionMap Get() => m_Wrapper.m_UI;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
        public bool enabled => Get().enabled;

        public static implicit operator InputActionMap(UIActions set) => set.Get();
    }

    public UIActions UI => new UIActions(this);
}
