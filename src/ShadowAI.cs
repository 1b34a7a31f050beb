/*
 * Chases the player every frame by steering its motion toward them and looking at the camera.
 * Within _killDistance, it restarts the claw minigame or deals lethal damage, and it requests
 * combat music each frame if music is set.
 */
using FMODUnity;
using SysaNex.CoreAI;
using STR;
using UnityEngine;
using UnityEngine.AI;

public class ShadowAI : MonoBehaviour
{
    private float enableSpeedBoostTime = 0f;
    public bool _useSpeedRange;
    public STR.FloatRange _speedRange;
    public STR.FloatRange _distanceRange;
    public SysaNex.CoreAI.AIMotion _motion;
    
    public Animator _animator;
    
    [Space]
    public float _killDistance;

    public EventReference _music;

    private void Update()
    {
        var playerPosition = Player.Instance.transform.position;
        if (_useSpeedRange)
        {
            // For the first 8 seconds of accumulated time t stays 0; after that, speed follows the
            // player distance mapped through _distanceRange.
            enableSpeedBoostTime += GameTime.deltaTime;
            float t = 0.0f;
            if (enableSpeedBoostTime >= 8f)
            {
                var playerDistance = Vector3.Distance(transform.position, playerPosition);
                t      = _distanceRange.InverseLerp(playerDistance);
            }

            var newSpeed = _speedRange.Lerp(t);
            _motion.SetSpeed(newSpeed);
        }
        
        _motion.SetDestination(playerPosition, 0);
        _motion.SetTracking(Tracking.Looking, Player.CameraPosition);
        
        // Animator speed follows the motor's actual velocity.
        _animator.SetFloat("Speed", _motion.Motor.BaseVelocity.magnitude);

        if (playerPosition.DistanceTo(transform.position) < _killDistance)
        {
            // Inside the claw minigame, a checkpoint restart replaces the lethal damage.
            var clawMinigame = FindObjectOfType<CollectMinigameQuest>();
            if (clawMinigame)
                clawMinigame.RestartFromCheckpoint();
            else
                Player.Instance.Health.Damage(DamageSource.Enemy, 100000);
        }

        if (!_music.IsNull) AudioSystem.PlayMusic(MusicChannel.Combat, _music);
    }

    public void Teleport(Transform target)
    {
        _motion.Teleport(target.position);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, _killDistance);
        Gizmos.color = Color.red;
        // Draws both ends of the speed range as radii around the shadow, in red, after the kill
        // radius.
        Gizmos.DrawWireSphere(transform.position, _speedRange.Min);
        Gizmos.DrawWireSphere(transform.position, _speedRange.Max);
    }
}
