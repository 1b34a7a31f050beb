/*
 * Plays a timeline held by a PlayableDirector on a separate object while the player is frozen,
 * optionally first easing the player to a start pose, and registers itself in a shared static list
 * while it runs. Play is an async UniTask loop that counts frame time up to the timeline asset's
 * duration. Update watches for a one-second hold of space and sets the skip flag that the loop
 * polls. After the timeline ends or is skipped, the player's move modifier, freeze and camera
 * blend are restored, and when a hip transform is set the player is placed on the ground under it.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SysaNex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

public class Cutscene : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance: an entry is added when Play starts and removed when it ends or
    /// when the component is destroyed, so AreAnyPlaying reports whether any cutscene is mid-run.
    /// </summary>
    public static List<Cutscene> playingCutscenes = new(8);

    /// <summary>
    /// Bit flags combined in the inspector; the default enables only skipping.
    /// </summary>
    [Flags]
    public enum CutsceneFlags
    {
        None = 0,
        AllowSkip = 1 << 0,
        PlayOnAwake = 1 << 1,
        UseCutsceneBody = 1 << 2,
    }

    public GameObject m_Director;
    public CutsceneFlags m_Flags = CutsceneFlags.AllowSkip;

    public Transform m_LerpPoint;
    public float m_LerpLength;
    public Transform m_CutscenePlayerHip;

    [Header("Events")] public UnityEvent m_OnStart;
    public UnityEvent m_OnEnd;

    private PlayableDirector director;
    private double cutsceneTime;
    private double sceneLength;

    private float holdingTime;
    public bool isPlaying;
    private bool wantSkip;

    public static bool AreAnyPlaying() => playingCutscenes.Count > 0;

    void Awake()
    {
        director = m_Director.GetComponent<PlayableDirector>();
        // Cached once; Play uses it as the run length instead of reading the director's own time.
        sceneLength = director.playableAsset.duration;
    }

    void OnDestroy()
    {
        playingCutscenes.Remove(this);
    }

    void Start()
    {
        if (m_Flags.HasFlag(CutsceneFlags.PlayOnAwake))
            Play().Forget();
    }

    public void StartCutscene()
    {
        Play().Forget();
    }

    void Update()
    {
        // Skip progress: holdingTime grows by frame time while space is held and drains back after
        // release. Once it reaches one second, wantSkip is set and Play's loop stops on its next
        // check; the GUI receives the raw hold time each frame.
        if (isPlaying && m_Flags.HasFlag(CutsceneFlags.AllowSkip))
        {
            if (InputManager.Instance.PressingSpace && m_Flags.HasFlag(CutsceneFlags.AllowSkip))
            {
                holdingTime += Time.deltaTime;
                if (holdingTime >= 1f)
                {
                    wantSkip = true;
                }
            }
            else if (holdingTime > 0f)
            {
                holdingTime -= Time.deltaTime;
            }

            SkipCutsceneGUI.instance.UpdateGUI(holdingTime);
        }
    }

    async UniTask Play()
    {
        // Clears any skip left from an earlier run, then rewinds the director to zero before
        // anything is played.
        wantSkip = false;
        m_Director.SetActive(true);
        playingCutscenes.Add(this);
        director.Stop();
        director.time = 0;
        if (m_Flags.HasFlag(CutsceneFlags.AllowSkip))
        {
            SkipCutsceneGUI.instance.ResetGUI();
        }

        if (Player.Instance)
        {
            // The lerp length doubles as the camera blend time; it is set back to 0.5 seconds when
            // the cutscene ends.
            Player.Instance.Brain.m_DefaultBlend.m_Time = m_LerpLength;
            Player.Instance.MoveMods.SetMoveMod("CUTSCENE FREEZE", 0,
                MoveModType.CantRotate | MoveModType.CantInteract | MoveModType.CantUseItems,
                float.PositiveInfinity, 1, 1);
            Player.Instance.FreezePlayer(true);
            if (m_Flags.HasFlag(CutsceneFlags.UseCutsceneBody))
            {
                Player.Instance.Body.m_BodyCutscenes.SetActive(true);
            }

            if (m_LerpPoint != null)
            {
                // The timeline stays paused while the player is moved, and with a lerp length of
                // zero or less the loop never runs. Each frame sets position and yaw at the
                // fraction lerpStep / m_LerpLength toward the lerp point, e.g. a length of 2 at
                // 0.5 seconds gives 25%; the last applied fraction is below 1.
                director.Pause();
                var lerpStep = 0f;
                var originalPos = Player.Instance.transform.position;
                var originalRot = Player.Instance.transform.eulerAngles;
                while (lerpStep < m_LerpLength)
                {
                    Player.Instance.Motor.SetPosition(
                        Vector3.Lerp(
                                originalPos,
                                m_LerpPoint.position,
                                lerpStep / m_LerpLength),
                        true);
                    Player.Instance.transform.rotation = Quaternion.Lerp(
                        Quaternion.Euler(originalRot),
                        Quaternion.Euler(0, m_LerpPoint.eulerAngles.y, 0),
                        lerpStep / m_LerpLength);
                    lerpStep += Time.deltaTime;
                    await UniTask.Yield();
                }
            }
        }

        m_OnStart.Invoke();
        isPlaying = true;
        director.Play();
        // Elapsed time is counted from frame deltas, so the wait ends after sceneLength seconds of
        // game time, or earlier once Update sets wantSkip.
        cutsceneTime = 0;
        while (cutsceneTime < sceneLength && !wantSkip)
        {
            cutsceneTime += Time.deltaTime;
            await UniTask.Yield();
        }

        if (wantSkip)
        {
            // On skip the director is moved to its last frame and dialogue is stopped; one frame
            // is yielded before the director object is deactivated below.
            isPlaying = false;
            cutsceneTime = sceneLength;
            director.time = sceneLength;
            Dialogue.StopAllDialogue();
            await UniTask.Yield();
        }

        playingCutscenes.Remove(this);
        m_Director.SetActive(false);
        isPlaying = false;
        m_OnEnd.Invoke();

        // The player is restored only after m_OnEnd runs, so those handlers still see the player
        // frozen.
        if (Player.Instance)
        {
            if (m_CutscenePlayerHip != null)
            {
                Player.Instance.Motor.SetPosition(
                    MoveRealPlayerToCutscenePlayer(),
                    true);
                Player.Instance.transform.rotation = Quaternion.Euler(0, m_CutscenePlayerHip.eulerAngles.y, 0);
            }

            if (m_Flags.HasFlag(CutsceneFlags.UseCutsceneBody))
            {
                Player.Instance.Body.m_BodyCutscenes.SetActive(false);
            }

            Player.Instance.Brain.m_DefaultBlend.m_Time = .5f;
            Player.Instance.MoveMods.RemoveMod("CUTSCENE FREEZE");
            Player.Instance.FreezePlayer(false);
        }
    }

    Vector3 MoveRealPlayerToCutscenePlayer()
    {
        // Moves the director to its end time before the hip position is read. The ray is cast 10
        // units straight down from the hip; with no hit, the hip position itself is used.
        director.time = sceneLength; // warp there

        // hips ray to floor
        if (Physics.Raycast(m_CutscenePlayerHip.position, Vector3.down, out var hit, 10))
        {
            return hit.point;
        }
        else
        {
            return m_CutscenePlayerHip.position;
        }
    }
}
