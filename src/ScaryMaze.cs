/*
 * Runs a timed maze minigame. Lights fade over the time left, and collecting an orb calls AddTime
 * to extend the time and restart the fade. A separate anger value rises every frame unless the
 * player is inside some spotlight's cone. Anger reaching 1 or time running out freezes the player
 * and plays a screamer, and that screamer's ScreamerEnded event calls Restart. PlayVersus
 * unsubscribes Restart, plays a special screamer and loads the versus level once it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SysaNex;
using STR.Sessions;
using UnityEngine;
using STR;
using Cysharp.Threading.Tasks;

public class ScaryMaze : MonoBehaviour
{
    public float m_StartingTime = 5;
    public float m_OrbTimeAddAmount = 3;
    public float m_PoAngerIncrement = .4f;
    
    [Space(10)]
    public List<Light> m_Lights = new List<Light>();
    
    private List<float> _startIntensities = new List<float>();
    /// <summary>
    /// Filled at Start with every UberInteractable in the scene, so that Restart can reactivate
    /// them.
    /// </summary>
    private List<UberInteractable> _orbs = new List<UberInteractable>();

    public LayerMask m_LayerMask;
    
    [Space(10)]
    public GameSessionSettings m_VersusSession;
    
    private bool _hasStarted;
    private Vector3 _startPosition;
    private Quaternion _startRotation;
    private float _timeLeft;
    private float _PoAnger;

    private void Start()
    {
        // Restart restores this same starting value.
        _timeLeft = m_StartingTime;
        for (int i = 0; i < m_Lights.Count; i++)
        {
            _startIntensities.Add(m_Lights[i].intensity);
        }
        
        _orbs.AddRange(FindObjectsOfType<UberInteractable>());
        _startPosition = Player.Instance.transform.position;
        _startRotation = Player.Instance.transform.rotation;
        // Records the player's start pose for Restart and grants infinite stamina for the whole
        // scene.
        Player.Instance.MoveMods.SetMoveMod("Infinite run", 1f, MoveModType.InfiniteStamina, float.PositiveInfinity, 1f, 1f);
    }

    private void OnEnable()
    {
        ScreamerManager.Instance.ScreamerEnded += Restart;
    }

    private void OnDisable()
    {
        ScreamerManager.Instance.ScreamerEnded -= Restart;
    }

    /// <summary>
    /// The guard makes StartGame run only once until Stop or Restart clears _hasStarted.
    /// </summary>
    public void StartGame()
    {
        if (_hasStarted)
        {
            return;
        }

        _hasStarted = true;
        InitialDatamosh().Forget();
        StartCoroutine(FadeLights());
    }

    /// <summary>
    /// The time left is not reset here. The anger logic in Update keeps running because it comes
    /// before the _hasStarted check.
    /// </summary>
    public void Stop()
    {
        _hasStarted = false;
        StopAllCoroutines();
    }

    /// <summary>
    /// FadeLights always interpolates from the starting intensities, so the lights jump back to
    /// full and fade over the new time left. For example, 2 s left plus 3 gives a fresh 5 s fade.
    /// </summary>
    public void AddTime()
    {
        _timeLeft += m_OrbTimeAddAmount;
        StopAllCoroutines();
        StartCoroutine(FadeLights());
    }

    public void PlayVersus()
    {
        StartCoroutine(VersusTransition());
    }

    public IEnumerator VersusTransition()
    {
        // Unsubscribing first keeps this screamer's end from triggering Restart.
        ScreamerManager.Instance.ScreamerEnded -= Restart;
        ScreamerManager.Instance.PlaySpecialScreamer(Screamer.TinkyFlash, false);
        // Waits until the screamer finishes before loading the versus scenes.
        while (ScreamerManager.Instance.isPlaying)
        {
            yield return null;
        }

        GameSceneManager.LoadScenes(GameLevelDatabase.GetScenes(GameLevel.MainlandVersus), SceneLoadFlags.None).Forget();
    }

    private void Update()
    {
        // Anger rises even before StartGame. At 0.4 per second, 2.5 s outside every light reaches
        // 1.
        _PoAnger += Time.deltaTime * m_PoAngerIncrement;
        if (_PoAnger >= 1)
        {
            Player.Instance.FreezePlayer(true);
            ScreamerManager.Instance.PlayScreamer(0);
        }
        for (int i = 0; i < m_Lights.Count; i++)
        {
            Vector3 direction = Player.Instance.transform.position - m_Lights[i].transform.position;
            // Only the angle is tested: the player counts as lit when within half the spot angle
            // of a light's forward direction, whatever the distance.
            if (Vector3.Angle(m_Lights[i].transform.forward, direction) <= m_Lights[i].spotAngle / 2)
            {
                _PoAnger = 0;
                break;
            }
        }
        
        if (!_hasStarted)
        {
            return;
        }

        _timeLeft -= Time.deltaTime;
        // Once the time reaches 0, this fires on each frame until Restart resets it.
        if (_timeLeft <= 0)
        {
            Player.Instance.FreezePlayer(true);
            ScreamerManager.Instance.PlayScreamer(0);
        }
    }

    /// <summary>
    /// Resets anger, time and the started flag, stops the fades, restores the lights and orbs, and
    /// returns the player to the start pose unfrozen.
    /// </summary>
    private void Restart()
    {
        _PoAnger = 0;
        _timeLeft = m_StartingTime;
        _hasStarted = false;
        StopAllCoroutines();
        for (int i = 0; i < m_Lights.Count; i++)
        {
            m_Lights[i].intensity = _startIntensities[i];
        }

        for (int i = 0; i < _orbs.Count; i++)
        {
            _orbs[i].gameObject.SetActive(true);
        }
        
        Player.Instance.Motor.SetPosition(_startPosition);
        Player.Instance.transform.rotation = _startRotation;
        Player.Instance.MotorController.RegenStamina();
        Player.Instance.FreezePlayer(false, true);
    }

    private async UniTask InitialDatamosh()
    {
        // Holds the datamosh effect off for 1.5 s after the start, then turns it back on.
        MainCamera.Datamosh.enabled = false;
        await UniTask.Delay(TimeSpan.FromSeconds(1.5));
        MainCamera.Datamosh.enabled = true;
    }

    private IEnumerator FadeLights()
    {
        float time = 0;
        // The duration is captured once, so AddTime has to restart this coroutine for new time to
        // count.
        float duration = _timeLeft;
        while (time < duration)
        {
            for (int i = 0; i < m_Lights.Count; i++)
            {
                m_Lights[i].intensity = Mathf.Lerp(_startIntensities[i], 0f, time / duration);
            }
            time += Time.deltaTime;
            yield return null;
        }
    }
}
