/*
 * A tree starts to fall when the player enters a linked trigger or comes within m_FallDistance.
 * While it falls, Update turns the capsule toward 180 degrees on z at a speed read from an
 * acceleration curve, and sphere-casts along the trunk each frame. The player can be damaged once.
 * A hit on any other collider plays the impact sound and turns the component off. PlaySound keeps
 * one FMOD instance at a time, setting its "Tree State" parameter to 0 when the fall starts and 1
 * on impact.
 */
using UnityEngine;
using FMODUnity;

public class FallingTree : MonoBehaviour
{
    public float m_TrunkRadius = 0.6f;
    public float m_TrunkHeight = 9.4f;
    public float m_FallDistance;
    public float m_MaxSpeed = 4.0f;
    [Space(10.0f)]
    public Transform m_Trunk;
    public LayerMask m_LayerMask;
    [Space(10.0f)]
    public EventReference m_TreeSounds;
    public AnimationCurve m_AccelerationCurve;

    public TriggerEventSender trigger;
    public CapsuleCollider capsule;

    FMOD.Studio.EventInstance currentInstance;
    private Vector3 treeRotation;
    /// <summary>
    /// Holds at most five hits per cast; any further hits are not reported.
    /// </summary>
    private RaycastHit[] hits = new RaycastHit[5];
    private bool playerWasHit;
    private bool isFalling;
    /// <summary>
    /// Seconds since the fall began; the acceleration curve is evaluated at this time.
    /// </summary>
    private float time;

    void Start() {
        time = 0.0f;
    }

    private void OnEnable() {
        if(trigger != null) {
            trigger.onTriggerEnter += TreeFall;
        }
    }

    private void OnDisable() {
        if(trigger != null) {
            trigger.onTriggerEnter -= TreeFall;
        }

        // While falling, stops the last sound started; PlaySound released the earlier ones as it
        // replaced them.
        if(isFalling) {
            currentInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        currentInstance.release();
    }

    private void Update() {
        // Nothing moves while the game is paused or when there is no player.
        if(!Player.Instance || GameTime.IsPaused) {
            return;
        }

        if(isFalling) {
            // The curve value scales m_MaxSpeed, so a curve value of 0.5 with the default 4 gives
            // a slerp step of 2 * deltaTime.
            float speed = m_AccelerationCurve.Evaluate(time) * m_MaxSpeed;

            time += Time.deltaTime;
            treeRotation = new Vector3(capsule.transform.eulerAngles.x, capsule.transform.eulerAngles.y, 180);
            capsule.transform.rotation = Quaternion.Slerp(capsule.transform.rotation, Quaternion.Euler(treeRotation), Time.deltaTime * speed);

            var hitCount = Physics.SphereCastNonAlloc(m_Trunk.position, m_TrunkRadius, m_Trunk.up, this.hits, m_TrunkHeight, m_LayerMask);

            for(int i = 0; i < hitCount; ++i) {
                Collider collider = this.hits[i].collider;
                // Any collider other than the player's ends the fall, so the tree stops at the
                // first obstacle it meets.
                if(collider != Player.Instance.Collider || collider.CompareTag("Enemy")) {
                    PlaySound(1);
                    isFalling = false;
                    enabled = false;
                }

                // playerWasHit limits the 20 damage to one hit per tree.
                if(collider == Player.Instance.Collider && !playerWasHit) {
                    Player.Instance.Health.Damage(DamageSource.Anything, 20);
                    playerWasHit = true;
                }
            }
        } else if(Vector3.Distance(transform.position, Player.Instance.transform.position) <= m_FallDistance) {
            PlaySound(0);
            isFalling = true;
        }
    }

    private void TreeFall(Collider col) {
        // isFalling blocks a second start, and the trigger object is turned off after the first.
        if(!isFalling && col.GetComponent<Player>()) {
            PlaySound(0);
            isFalling = true;
            trigger.gameObject.SetActive(false);
        }
    }

    private void PlaySound(int soundID) {
        var e = RuntimeManager.GetEventDescription(m_TreeSounds);
        // Sample data is unloaded and reloaded before every new instance.
        e.unloadSampleData();
        e.loadSampleData();

        FMOD.Studio.EventInstance instance = RuntimeManager.CreateInstance(m_TreeSounds);
        // The old instance is released before it is replaced; in FMOD a released instance that is
        // still playing keeps playing until it stops.
        currentInstance.release();
        currentInstance = instance;
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(m_Trunk));
        instance.setParameterByName("Tree State", soundID);
        instance.start();
    }

    private void OnDrawGizmosSelected() {
        Gizmos.DrawWireSphere(transform.position, m_FallDistance);

        if(!m_Trunk) {
            return;
        }

        // Draws a red ray sideways from the top of the trunk cast.
        Vector3 trunkHeight = m_Trunk.right * 5;
        Vector3 point = m_Trunk.position + m_Trunk.up * m_TrunkHeight;
        Gizmos.color = Color.red;
        Gizmos.DrawRay(point, trunkHeight);
    }
}
