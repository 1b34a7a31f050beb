/*
 * Places a stalking figure at a random spawn point and turns it to face the player every frame. It
 * triggers a short glitch once the player gets close, or looks at it with a clear line of sight.
 * Triggering shows the glitch volume and plays the teleport sound. After the glitch timer runs
 * out, the figure deactivates itself, hides the volume and plays a scream at the scream origin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Video;

using Cysharp.Threading.Tasks;
using FMODUnity;


public class Clawy : MonoBehaviour
{
    public float _glitchDuration = 0.1f;
    public float _glitchDistance = 3f;
    public float _glitchAngle = 35f;
    public List<Transform> _spawnPoints;
    public GameObject _glitchVolume;

    [Space(10f)]
    public Transform _screamOrigin;
    public EventReference _screamEvent;
    public EventReference _teleportEvent;

    /// <summary>
    /// Counts down every frame, but it only matters after triggering, when it holds the remaining
    /// glitch time.
    /// </summary>
    private float glitchTime;
    private bool isTriggered;

    private void Start()
    {
        int randomSpawn = UnityEngine.Random.Range(0, _spawnPoints.Count);
        transform.position = _spawnPoints[randomSpawn].position;
        _glitchVolume.SetActive(false);
    }

    private void Update()
    {
        if (glitchTime >= 0f)
        {
            glitchTime -= Time.deltaTime;
        }
        else if (glitchTime <= 0f && isTriggered)
        {
            // Deactivating the object stops Update, so this branch and the scream run once.
            gameObject.SetActive(false);
            _glitchVolume.SetActive(false);
            RuntimeManager.PlayOneShot(_screamEvent, _screamOrigin.position);
        }

        if (isTriggered)
        {
            return;
        }

        Quaternion rotation = Quaternion.LookRotation(Player.Instance.transform.position - transform.position);
        transform.rotation = rotation;


        // Cosine of the angle between the player's facing and the direction to the figure; with
        // _glitchAngle 35 the threshold is cos(35°) ≈ 0.82, so the figure must be within 35
        // degrees of where the player looks.
        float dot = Vector3.Dot((transform.position - Player.Instance.transform.position).normalized, Player.Instance.transform.forward);
        float distance = Vector3.Distance(Player.Instance.transform.position, transform.position);
        Vector3 direction = transform.position - Player.Instance.transform.position;

        if (distance <= _glitchDistance || (dot >= Mathf.Cos(_glitchAngle * Mathf.Deg2Rad) && !Physics.Raycast(Player.Instance.Camera.transform.position, direction, distance)))
        {
            glitchTime = _glitchDuration;
            _glitchVolume.SetActive(true);
            RuntimeManager.PlayOneShot(_teleportEvent);
            isTriggered = true;
        }
    }
}
