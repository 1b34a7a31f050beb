/*
 * Runs a red-light/green-light minigame. Start creates four FMOD event instances in InstancesOrder
 * order, so casting the enum gives the list index. StartGame starts music and wheels, the round
 * timer and the light fade. Every frame, Update advances the animator speed ramp and the eye video
 * loop. While the game runs, it counts the timer down, schedules red lights, and calls Jumpscare
 * when the player turns or moves during a red light. ScreamerManager's ScreamerEnded calls
 * Restart, which resets the player and lights and returns to a green light.
 */
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using FMODUnity;
using SysaNex;
using STR;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Video;

public class RedLightGreenLight : MonoBehaviour
{
    /// <summary>
    /// The order matters: values double as indices into _eventInstances, and loops bounded by "&lt;
    /// Ambient" cover only Music and Wheels.
    /// </summary>
    private enum InstancesOrder { Music, Wheels, Ambient, Whining, Count }
    private enum TrackVolume
    {
        FadeIn,
        FadeOut
    }

    /// <summary>
    /// Counts the red lights in the current game and is sent as the LaaLaaDreamStopCount parameter.
    /// StartGame resets it to 0.
    /// </summary>
    private int stopCount;
    
    [Header("Audio")] 
    public EventReference m_MusicReference;
    public EventReference m_WheelsReference;
    public EventReference m_AmbientReference;
    public EventReference m_LaaLaaWhiningReference;
    public EventReference m_MusicStopReference;
    
    [Header("Video")]
    public VideoPlayer m_VideoPlayer;
    public VideoClip m_EyesOpenClip;
    public VideoClip m_EyesOpeningClip;
    public VideoClip m_EyesClosedClip;
    public VideoClip m_EyesClosingClip;
    
    public float m_TimerDuration = 25f;
    /// <summary>
    /// Seconds a red light lasts. Its x component is also the fixed length used by
    /// StopWheelsRoutine.
    /// </summary>
    public Vector2 m_LaaLaaStayRange = new Vector2(1f, 3f);
    /// <summary>
    /// Seconds between a green light and the next red light. Its y component also blocks red lights
    /// late in the round: with a duration of 25 and y of 5, red lights start only while _gameTimer
    /// is below 20.
    /// </summary>
    public Vector2 m_LaaLaaSpawnRange = new Vector2(3f, 5f);
    /// <summary>
    /// Anger added per second of movement during a red light. At 1.2, about 0.83 s of movement
    /// reaches 1 and triggers Jumpscare.
    /// </summary>
    public float m_LaaLaaAngerIncrement = 1.2f;
    
    [Space(10)]
    public List<Light> m_Lights = new List<Light>();
    public List<Animator> m_AnimatedObjects = new List<Animator>();
    
    [Space(10)]
    public EaseCurve m_StartCurve;
    public EaseCurve m_StopCurve;

    private bool _eyesOpen;
    private bool _musicStopped;
    /// <summary>
    /// These fields are the state of the animator speed ramp that StartTransition sets up and
    /// Transition advances.
    /// </summary>
    private float _transitionTime;
    private float _transitionDuration;
    private float _startSpeed;
    private float _targetSpeed;
    private EaseCurve _easeCurve;
    
    private List<EventInstance> _eventInstances = new List<EventInstance>();
    /// <summary>
    /// Starts true, so Update runs only the video and animator logic until StartGame.
    /// </summary>
    private bool _isStopped = true;
    private Vector3 _startPosition;
    private Quaternion _startRotation;
    private Vector3 _redLightStartLookDirection;
    
    private List<float> _startIntensities = new List<float>();
    private float _gameTimer;
    private float _laaLaaAnger;
    /// <summary>
    /// Time.time at which the next red light starts. A value of 0 means none is scheduled.
    /// </summary>
    private float _nextLaaLaaAppear;
    /// <summary>
    /// Time.time at which the current red light ends. A value of 0 means no red light is active.
    /// </summary>
    private float _laaLaaStayTime;

    private void Start()
    {
        for (InstancesOrder i = InstancesOrder.Music; i < InstancesOrder.Count; i++)
        {
            EventReference eventReference = i switch
            {
                InstancesOrder.Music => m_MusicReference,
                InstancesOrder.Wheels => m_WheelsReference,
                InstancesOrder.Ambient => m_AmbientReference,
                InstancesOrder.Whining => m_LaaLaaWhiningReference,
                _ => default
            };
            // Each instance lands at the index equal to its enum value.
            _eventInstances.Add(RuntimeManager.CreateInstance(eventReference));
        }
        
        // The start pose is captured here so Restart can put the player back.
        _startPosition = Player.Instance.transform.position;
        _startRotation = Player.Instance.transform.rotation;
        Player.Instance.MoveMods.SetMoveMod("Infinite run", 1f, MoveModType.InfiniteStamina, float.PositiveInfinity, 1f, 1f);

        for (int i = 0; i < m_Lights.Count; i++)
        {
            // Starting intensities are kept so FadeLights can interpolate from them and Restart
            // can restore them.
            _startIntensities.Add(m_Lights[i].intensity);
        }
    }

    private void OnEnable()
    {
        // Requires ScreamerManager.Instance to exist whenever this component is enabled.
        ScreamerManager.Instance.ScreamerEnded += Restart;
    }

    private void OnDisable()
    {
        ScreamerManager.Instance.ScreamerEnded -= Restart;
    }

    private void OnDestroy()
    {
        for (InstancesOrder i = InstancesOrder.Music; i < InstancesOrder.Count; i++)
        {
            _eventInstances[(int)i].stop(STOP_MODE.IMMEDIATE);
            _eventInstances[(int)i].release();
        }
    }

    /// <summary>
    /// Ends the game. StopAllCoroutines halts FadeLights and any pending RedLightRoutine, but a
    /// running LerpTracks is a UniTask and keeps going. Music and Wheels are muted through the
    /// volume parameter rather than stopped, and the animators ramp toward speed 0 over 3 s.
    /// </summary>
    public void Stop()
    {
        _isStopped = true;
        StopAllCoroutines();
        RuntimeManager.PlayOneShot(m_MusicStopReference);
        for (InstancesOrder i = InstancesOrder.Music; i < InstancesOrder.Ambient; i++)
        {
            _eventInstances[(int)i].setParameterByName("LaaLaaDreamMusicVolume", 0);
            _eventInstances[(int)i].setParameterByName("LaaLaaDreamStopCount", stopCount);
        }
        StartTransition(0f, 3f, m_StopCurve);
    }

    public void StartGame()
    {
        stopCount = 0;
        // Instances that are already playing are skipped, so their volume parameters are left as
        // they are.
        for (InstancesOrder i = InstancesOrder.Music; i < InstancesOrder.Ambient; i++)
        {
            if (_eventInstances[(int)i].IsPlaying())
            {
                continue;
            }

            _eventInstances[(int)i].setParameterByName("LaaLaaDreamMusicVolume", 1);
            _eventInstances[(int)i].setParameterByName("LaaLaaDreamStopCount", stopCount);
            _eventInstances[(int)i].start();
        }

        // Schedules the first red light between m_LaaLaaSpawnRange.x and y seconds from now.
        _nextLaaLaaAppear = Time.time + Random.Range(m_LaaLaaSpawnRange.x, m_LaaLaaSpawnRange.y);
        StartCoroutine(FadeLights());
        _isStopped = false;
    }

    public void StopWheels()
    {
        StartCoroutine(StopWheelsRoutine());
    }

    /// <summary>
    /// Runs a fixed red light lasting m_LaaLaaStayRange.x seconds. On each frame, turning the
    /// camera more than 40° from the recorded direction, or moving at speed 3 or more, calls
    /// Jumpscare and ends the loop early by setting time to the limit. Afterwards it clears the
    /// anger and stay state, restores the wheels and reopens the eyes.
    /// </summary>
    private IEnumerator StopWheelsRoutine()
    {
        _eventInstances[(int)InstancesOrder.Whining].set3DAttributes(Player.Instance.transform.To3DAttributes());
        _eventInstances[(int)InstancesOrder.Whining].start();
        LerpTracks(InstancesOrder.Wheels, TrackVolume.FadeOut, .4f).Forget();
        StartTransition(0f, 3f, m_StopCurve);
        ChangeEyes(false);
        _redLightStartLookDirection = Player.Instance.Camera.transform.forward.X0Z().normalized;
        float time = 0;
        while (time < m_LaaLaaStayRange.x)
        {
            time += Time.deltaTime;
            
            if (Vector3.Angle(Player.Instance.Camera.transform.forward.X0Z().normalized, _redLightStartLookDirection) > 40f
                || Player.Instance.Motor.Velocity.magnitude >= 3f)
            {
                Jumpscare();
                time = m_LaaLaaStayRange.x;
            }
            
            yield return null;
        }
        _laaLaaAnger = 0;
        _laaLaaStayTime = 0;
        _eventInstances[(int)InstancesOrder.Whining].stop(STOP_MODE.ALLOWFADEOUT);
        LerpTracks(InstancesOrder.Wheels, TrackVolume.FadeIn, .4f).Forget();
        StartTransition(1f, 3f, m_StopCurve);
        ChangeEyes(true);
    }

    public void StartWheelsAndAmbient()
    {
        _eventInstances[(int)InstancesOrder.Wheels].setParameterByName("LaaLaaDreamMusicVolume", 1);
        _eventInstances[(int)InstancesOrder.Wheels].start();
        _eventInstances[(int)InstancesOrder.Ambient].start();
    }

    public void Jumpscare()
    {
        Player.Instance.FreezePlayer(true);
        ScreamerManager.Instance.PlaySpecialScreamer(Screamer.LaaLaaFlash, false);
    }

    /// <summary>
    /// Runs when a screamer ends. It resets the round timer and lights, restarts the fade, returns
    /// the player to the start pose and unfreezes them, restarts Music and Wheels at full volume,
    /// and then begins a green light.
    /// </summary>
    private void Restart()
    {
        _gameTimer = 0;
        StopAllCoroutines();
        for (int i = 0; i < m_Lights.Count; i++)
        {
            m_Lights[i].intensity = _startIntensities[i];
        }
        StartCoroutine(FadeLights());
        
        Player.Instance.Motor.SetPosition(_startPosition);
        Player.Instance.transform.rotation = _startRotation;
        Player.Instance.MotorController.RegenStamina();
        Player.Instance.FreezePlayer(false, true);
        
        for (InstancesOrder i = InstancesOrder.Music; i < InstancesOrder.Ambient; i++)
        {
            _eventInstances[(int)i].setParameterByName("LaaLaaDreamMusicVolume", 1);
            _eventInstances[(int)i].start();
        }
        GreenLight();
    }

    private void Update()
    {
        // These two run even when stopped, so eye clips and animator speed ramps finish after
        // Stop.
        PlayLoop();
        Transition();
        if (_isStopped)
        {
            return;
        }
        
        _gameTimer += Time.deltaTime;
        // Once the timer reaches the duration, Jumpscare is called on each frame until Restart
        // resets _gameTimer.
        if (_gameTimer >= m_TimerDuration)
        {
            Jumpscare();
        }

        // Two seconds before the end, the animators ramp down and the eyes close. _musicStopped
        // limits this to one time.
        if (_gameTimer >= m_TimerDuration - 2 && !_musicStopped)
        {
            _musicStopped = true;
            StartTransition(0f, 3f, m_StopCurve);
            ChangeEyes(false);
        }
        
        // Requires that the scheduled time has passed, that a red light is scheduled, and that at
        // least m_LaaLaaSpawnRange.y seconds of the round remain.
        if (Time.time >= _nextLaaLaaAppear && _nextLaaLaaAppear != 0 && _gameTimer < m_TimerDuration - m_LaaLaaSpawnRange.y)
        {
            RedLight();
        }

        // During a red light, turning more than 40° from the recorded look direction calls
        // Jumpscare at once. Any motion adds anger until it reaches 1.
        if (Time.time < _laaLaaStayTime)
        {
            if (Vector3.Angle(Player.Instance.Camera.transform.forward.X0Z().normalized, _redLightStartLookDirection) > 40f)
            {
                Jumpscare();
            }
            if (Player.Instance.Motor.Velocity.magnitude >= 0.01f)
            {
                _laaLaaAnger += Time.deltaTime * m_LaaLaaAngerIncrement;
                if (_laaLaaAnger >= 1)
                {
                    Jumpscare();
                }
            }
        }
        else if (Time.time >= _laaLaaStayTime && _laaLaaStayTime != 0 && !ScreamerManager.Instance.isPlaying)
        {
            GreenLight();
        }
    }

    private void LateUpdate()
    {
        // Keeps the video player at the player's X and Z while keeping its own height.
        Vector3 position = new Vector3(Player.Instance.transform.position.x, m_VideoPlayer.transform.position.y,
            Player.Instance.transform.position.z);
        m_VideoPlayer.transform.position = position;
    }

    public void RedLight()
    {
        StartCoroutine(RedLightRoutine());
    }

    private IEnumerator RedLightRoutine()
    {
        stopCount++;
        // The stay time is set before the 0.4 s wait, so Update's red-light checks start right
        // away.
        _laaLaaStayTime = Time.time + Random.Range(m_LaaLaaStayRange.x, m_LaaLaaStayRange.y);
        // Clearing the schedule stops Update from starting another red light on each frame.
        _nextLaaLaaAppear = 0;
        RuntimeManager.PlayOneShot(m_MusicStopReference);
        yield return new WaitForSeconds(.4f);
        StartTransition(0f, 3f, m_StopCurve);
        _eventInstances[(int)InstancesOrder.Music].setParameterByName("LaaLaaDreamMusicVolume", 0);
        LerpTracks(InstancesOrder.Wheels, TrackVolume.FadeOut, .4f).Forget();
        _eventInstances[(int)InstancesOrder.Whining].set3DAttributes(Player.Instance.transform.To3DAttributes());
        _eventInstances[(int)InstancesOrder.Whining].start();
        ChangeEyes(false);
        _redLightStartLookDirection = Player.Instance.Camera.transform.forward.X0Z().normalized;
    }

    private void GreenLight()
    {
        Debug.Log("Green Light!");
        _laaLaaAnger = 0;
        _laaLaaStayTime = 0;
        // Schedules the next red light between m_LaaLaaSpawnRange.x and y seconds ahead.
        _nextLaaLaaAppear = Time.time + Random.Range(m_LaaLaaSpawnRange.x, m_LaaLaaSpawnRange.y);
        StartTransition(1f, 3f, m_StartCurve);
        LerpTracks(InstancesOrder.Music, TrackVolume.FadeIn, .4f).Forget();
        _eventInstances[(int)InstancesOrder.Whining].stop(STOP_MODE.ALLOWFADEOUT);
        ChangeEyes(true);
    }

    /// <summary>
    /// Plays a one-shot transition clip. When isOpen is false it plays m_EyesOpeningClip, and
    /// PlayLoop then switches to looping m_EyesOpenClip. When isOpen is true it plays
    /// m_EyesClosingClip, followed by looping m_EyesClosedClip.
    /// </summary>
    private void ChangeEyes(bool isOpen)
    {
        m_VideoPlayer.isLooping = false;
        _eyesOpen = isOpen;
        m_VideoPlayer.clip = !_eyesOpen ? m_EyesOpeningClip : m_EyesClosingClip;
        m_VideoPlayer.Play();
    }

    private void PlayLoop()
    {
        if (!_eyesOpen)
        {
            // Reaching frame frameCount - 1 marks the end of the non-looping transition clip.
            if (m_VideoPlayer.clip == m_EyesOpeningClip && m_VideoPlayer.frame >= (long)(m_VideoPlayer.frameCount - 1) )
            {
                m_VideoPlayer.clip = m_EyesOpenClip;
                m_VideoPlayer.isLooping = true;
                m_VideoPlayer.Play();
            }
        }
        else
        {
            if (m_VideoPlayer.clip == m_EyesClosingClip && m_VideoPlayer.frame >= (long)(m_VideoPlayer.frameCount - 1) )
            {
                m_VideoPlayer.clip = m_EyesClosedClip;
                m_VideoPlayer.isLooping = true;
                m_VideoPlayer.Play();
            }
        }
    }

    private void StartTransition(float targetSpeed, float transitionDuration, EaseCurve curveType)
    {
        // Every ramp starts from speed 0. Only the first animator is zeroed here, and Transition
        // then sets all of them from that base.
        _startSpeed = m_AnimatedObjects[0].speed = 0;
        _transitionTime = 0f;
        _easeCurve = curveType;
        _targetSpeed = targetSpeed;
        _transitionDuration = transitionDuration;
    }

    private void Transition()
    {
        if (_transitionTime < _transitionDuration)
        {
            _transitionTime += Time.deltaTime;
            // For example, with a 3 s duration and 1.5 s elapsed, the normalized time is 0.5 and
            // each speed becomes Lerp(0, target, curve(0.5)).
            float normalizedTime = Mathf.Clamp01(_transitionTime / _transitionDuration);
            float easedT = _easeCurve.Evaluate(normalizedTime);
            for (int i = 0; i < m_AnimatedObjects.Count; i++)
            {
                m_AnimatedObjects[i].speed = Mathf.Lerp(_startSpeed, _targetSpeed, easedT);
                
            }
        }
    }

    /// <summary>
    /// Over lerpDuration seconds, sets the volume parameter on each instance from start up to but
    /// not including Ambient. Starting at Music covers Music and Wheels, while starting at Wheels
    /// covers only Wheels. Any instance that is not playing is started. For example, a 0.4 s
    /// fade-out reaches a multiplier of 0.5 after 0.2 s.
    /// </summary>
    private async UniTask LerpTracks(InstancesOrder start, TrackVolume volume, float lerpDuration)
    {
        float time = 0;
        while (time < lerpDuration)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / lerpDuration);
            float volumeMultiplier;
            switch (volume)
            {
                case TrackVolume.FadeIn:
                    volumeMultiplier = Mathf.Lerp(0, 1, t);
                    break;
                default:
                    volumeMultiplier = Mathf.Lerp(1, 0, t);
                    break;
            }

            for (InstancesOrder i = start; i < InstancesOrder.Ambient; i++)
            {
                _eventInstances[(int)i].setParameterByName("LaaLaaDreamMusicVolume", volumeMultiplier);
                _eventInstances[(int)i].setParameterByName("LaaLaaDreamStopCount", stopCount);
                if (!_eventInstances[(int)i].IsPlaying())
                {
                    _eventInstances[(int)i].start();
                }
            }

            await UniTask.Yield();
        }
    }
    
    /// <summary>
    /// Dims each light linearly from its starting intensity toward 0 over m_TimerDuration. With a
    /// duration of 25, a light starting at 2 is at 1 after 12.5 s.
    /// </summary>
    private IEnumerator FadeLights()
    {
        float time = 0;
        while (time < m_TimerDuration)
        {
            for (int i = 0; i < m_Lights.Count; i++)
            {
                m_Lights[i].intensity = Mathf.Lerp(_startIntensities[i], 0f, time / m_TimerDuration);
            }
            time += Time.deltaTime;
            yield return null;
        }
    }
}
