/*
 * Feeds the first-person body animator from the player's motion each frame and offers
 * null-tolerant wrappers for setting parameters and playing states. Update turns the motor's
 * velocity into a local-space direction and sets the X, Y, MoveState and IdleState floats with
 * damping. It raises isFalling only after the player has been off the ground longer than
 * m_MinAirTime. Other scripts play states by layer name, which GetLayerIndex resolves.
 */
using UnityEngine;

public class PlayerBody : MonoBehaviour
{
    public const int    LayerIndex_Hands = 1;

    public const string Layer_Bunny = "Bunny";
    public const string Layer_Hands = "Hands";
    public const string Layer_Locomotion = "Locomotion";
    public const string Layer_Pickup = "PickUp";

    static readonly int X = Animator.StringToHash("X");
    static readonly int Y = Animator.StringToHash("Y");
    static readonly int MoveState = Animator.StringToHash("MoveState");
    static readonly int IdleState = Animator.StringToHash("IdleState");
    static readonly int IsFalling = Animator.StringToHash("isFalling");

    float idleState;
    float moveState;
    
    [Header("Models")]
    public GameObject m_BodyFirstPerson;
    public GameObject m_BodyCutscenes;
    public GameObject m_BodyShadow;

    [Header("Properties")]
    public float m_MinAirTime = 0.3f;
    public float m_DampTime = 0.2f;

    float time;
    float inAir;

    Animator animator;
    public Animator Animator => animator;
    public Vector2 movement { get; private set; }
    
    private void Awake()
    {
        // Animator stays null when there is no first-person body; the Synced methods then do
        // nothing.
        animator = m_BodyFirstPerson?.GetComponent<Animator>();
        m_BodyCutscenes.SetActive(false);
    }

    void Update()
    {
        Vector3 localVelocity = transform.InverseTransformDirection(Player.Instance.Motor.BaseVelocity);
        // Only direction is kept: any nonzero speed gives unit length, and zero velocity gives a
        // zero vector.
        movement = new Vector2(localVelocity.normalized.x, localVelocity.normalized.z);

        // Moving backward mirrors X, so strafing right while backing up sends -1; with almost no
        // forward or back motion the sign stays positive.
        float Xsign = Mathf.Abs(movement.y) > 0.01 ? Mathf.Sign(movement.y) : 1;

        SetFloatSynced(X, movement.x * Xsign, m_DampTime, Time.deltaTime);
        SetFloatSynced(Y, movement.y, m_DampTime, Time.deltaTime);

        // Running doubles the value, so full-speed running sends 2 and walking sends 1.
        moveState = movement.magnitude * (Player.Instance.MotorController.IsRunning ? 2 : 1);
        idleState = InputManager.Instance.PressingCtrl ? 1 : 0;
        SetFloatSynced(MoveState, moveState, m_DampTime, Time.deltaTime);
        SetFloatSynced(IdleState, idleState, m_DampTime, Time.deltaTime);

        if (!Player.Instance.Motor.GroundingStatus.HasAnyGround)
        {
            // Drops shorter than m_MinAirTime seconds do not trigger the falling pose, and landing
            // resets the timer.
            inAir += 1 * Time.deltaTime;
            if (inAir > m_MinAirTime)
                SetBoolSynced(IsFalling, true);
        }
        else
        {
            inAir = 0;
            SetBoolSynced(IsFalling, false);
        }
    }

    public void SetFloatSynced(int id, float value, float dampTime, float deltaTime)
    {
        animator?.SetFloat(id, value, dampTime, deltaTime);
    }
    public void SetBoolSynced(int id, bool value)
    {
        animator?.SetBool(id, value);
    }

    public void PlaySynced(int id, string layerName)
    {
        int layerIndex = GetLayerIndex(layerName);
        animator?.Play(id, layerIndex);
    }

    public void PlaySynced(int id, int layerIndex)
    {
        animator?.Play(id, layerIndex);
    }

    public void PlayState(int id, int layerIndex, float transitionTime = 0)
    {
        if (transitionTime > 0)
        {
            // A positive transitionTime cross-fades over that many seconds; otherwise the state
            // starts at once.
            animator.CrossFadeInFixedTime(id, transitionTime, layerIndex, 0);
        }
        else
        {
            animator.Play(id, layerIndex);
        }
    }

    public void CrossFadeSynced(int state_hash, float normalizedTransitionDuration, string layerName)
    {
        int layerIndex = GetLayerIndex(layerName);
        // The duration goes to CrossFadeInFixedTime, so it is in seconds rather than normalized.
        animator?.CrossFadeInFixedTime(state_hash, normalizedTransitionDuration, layerIndex);
    }
    public void CrossFadeSynced(int state_hash, float normalizedTransitionDuration, string layerName, float normalizedTimeOffset)
    {
        int layerIndex = GetLayerIndex(layerName);
        animator?.CrossFadeInFixedTime(state_hash, normalizedTransitionDuration, layerIndex, normalizedTimeOffset);
    }

    private int GetLayerIndex(string layerName)
    {
        if (string.IsNullOrEmpty(layerName))
        {
            return LayerIndex_Hands;
        }
        else
        {
            // Returns -1 when there is no animator.
            return animator != null ? animator.GetLayerIndex(layerName) : -1;
        }
    }
}
