/*
 * Runs an orb-collecting minigame as a chain of stages held in `_moments`. It starts once the
 * start cutscene ends, or at once if that cutscene is inactive. Each stage activates its orbs, and
 * `CollectOrb` moves to the next stage once the last of them is gone. `MagicOrb` reports back
 * here: a touched orb that fades out counts as collected, while an untouched one that fades out
 * calls `RestartFromCheckpoint`. That call rolls the player, shadow and every orb back to the
 * snapshot taken by `SetCheckpoint`, then replays the saved stage. The `evt_` methods end the
 * sequence and load the versus level.
 */
using UnityEngine;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine.Rendering;
using SysaNex.UI;
using Cysharp.Threading.Tasks;
using UnityEngine.Rendering.PostProcessing;


public class CollectMinigameQuest : MonoBehaviour
{
    /// <summary>
    /// One stage of the minigame; `flags` is a bit mask, so a stage can combine saving, restoring
    /// stamina and playing a screamer.
    /// </summary>
    [System.Serializable]
    public struct OrbMoment
    {
        [System.Flags]
        public enum Flags
        {
            None            = 0,
            Save            = 1 << 0,
            RestoreStamina  = 1 << 1,
            PlayScreamer    = 1 << 2,
        }

        public Flags flags;
        public Screamer videoType;
        public Transform playerTeleportPos;
        public float datamoshTime;
        public MagicOrb[] orbs;
        public bool enableShadow;
    }

    bool isMinigameComplete = false;
    bool playingMusic = false;
    public static CollectMinigameQuest instance;

    // Checkpoint
    int momentIndex;
    Vector3 savedShadowPos;
    Quaternion savedShadowRot;
    bool savedShadowEnable;
    Vector3 savedPlayerPosition;
    Quaternion savedPlayerRotation;
    /// <summary>
    /// Indexed in step with `allOrbs`, so entry i always describes the same orb for both saving and
    /// restoring.
    /// </summary>
    OrbSaveState[] savedOrbStates;
    int savedMomentIndex;

    /// <summary>
    /// Orbs of the current stage that are still to be collected; when it becomes empty, the next
    /// stage begins.
    /// </summary>
    List<MagicOrb> orbsToCollect = new List<MagicOrb>(16);
    MagicOrb[] allOrbs = null;

    public Screamer _deathScreenType = Screamer.CollectMiniGameDeath;
    public GameObject _shadow;
    public Cutscene _startCutscene;
    public OrbMoment[] _moments;

    /// <summary>
    /// Absolute `Time.time` at which the datamosh effect turns on, or zero or less when it should
    /// fade out; `BeginMoment` sets it.
    /// </summary>
    float datamoshTime = 0;

    [Space]
    public FMODUnity.EventReference _finalScreamerSoundRef;

    public FMODUnity.EventReference _musicRef;

    void Awake()
    {
        instance = this;

        // Collects every orb in the scene, including inactive ones, and hides them all, so an orb
        // only appears once a stage activates it.
        allOrbs = FindObjectsByType<MagicOrb>(FindObjectsInactive.Include, FindObjectsSortMode.None);

        savedOrbStates = new OrbSaveState[allOrbs.Length];

        for (int i = 0; i < allOrbs.Length; i++)
        {
            allOrbs[i].gameObject.SetActive(false);
        }
    }

    void Start()
    {

        // With an active start cutscene, `Begin` is deferred to the cutscene's end event.
        if (_startCutscene.gameObject.activeSelf)
        {
            _startCutscene.m_OnEnd.AddListener(Begin);
        }
        else
        {
            Begin();
        }
    }

    void Begin()
    {        
        playingMusic = true;

        BeginMoment(0);
        // Gives the player infinite stamina for the whole minigame, since the duration is
        // infinite.
        Player.Instance.MoveMods.SetMoveMod(
            "COLLECT_MINIGAME",
            1f,
            SysaNex.MoveModType.InfiniteStamina,
            float.PositiveInfinity,
            1f,
            1f);
    }

    void Update()
    {
        // Example: a stage with `datamoshTime` 3 that begins at `Time.time` 10 stores 13, so the
        // effect turns on from second 13 onward. A value of -1 or 0 keeps requesting a fade-out.
        if (datamoshTime <= 0)
        {
            MainCamera.Datamosh.FadeOut = true;
        }
        else if (Time.time > datamoshTime)
        {
            MainCamera.Datamosh.enabled = true;
        }

        if (playingMusic)
        {
            // Requested every frame while `playingMusic` is true; a stage with the `PlayScreamer`
            // flag clears it, and only `Begin` sets it again.
            AudioSystem.PlayMusic(MusicChannel.Base, _musicRef);
        }
    }

    public void CollectOrb(MagicOrb orb)
    {
        // Hiding the orb here triggers its `OnDisable`, which stops its loop sound.
        orbsToCollect.Remove(orb);
        orb.gameObject.SetActive(false);

        if (orbsToCollect.Count == 0)
        {
            // done collecting, move to next moment
            BeginMoment(momentIndex + 1);
        }
    }

    public void SetCheckpoint()
    {

        // save player position
        savedPlayerPosition = Player.Instance.transform.position;
        savedPlayerRotation = Player.Instance.transform.rotation;

        // The shadow's active flag and pose are saved too, because stages can turn it on or off.
        savedShadowEnable = _shadow.gameObject.activeSelf;
        _shadow.transform.GetPositionAndRotation(out savedShadowPos, out savedShadowRot);

        // save orb states
        for (int i = 0; i < allOrbs.Length; i++)
        {
            // Both the visibility and the animation state are saved, so a restore puts each orb
            // back at its float-up and fade progress.
            savedOrbStates[i].enabled = allOrbs[i].gameObject.activeSelf;
            savedOrbStates[i].s = allOrbs[i].state;
        }

        // record current moment
        savedMomentIndex = momentIndex;
    }

    public void RestartFromCheckpoint(bool force = false)
    {
        // `evt_EndDeath` sets the complete flag, which makes orb failures ignored from then on,
        // unless `force` is passed.
        if (isMinigameComplete && !force)
        {
            return; // don't reload if minigame is complete
        }

        Debug.Log("Player died!");

        // play scream
        ScreamerManager.Instance.PlaySpecialScreamer(_deathScreenType);

        // reset player position
        Player.Instance.Motor.SetPosition(savedPlayerPosition, force: true);
        Player.Instance.transform.rotation = savedPlayerRotation;
        Player.Instance.MotorController.RegenStamina();

        // clear all orbs
        for (int i = 0; i < allOrbs.Length; i++)
            allOrbs[i].gameObject.SetActive(false);
        // restore all orb states
        for (int i = 0; i < allOrbs.Length; i++)
        {
            allOrbs[i].gameObject.SetActive(savedOrbStates[i].enabled);
            allOrbs[i].state = savedOrbStates[i].s;
        }

        _shadow.transform.SetPositionAndRotation(savedShadowPos, savedShadowRot);
        _shadow.SetActive(savedShadowEnable);

        // Replaying the saved stage refills `orbsToCollect` and reapplies the stage's teleport,
        // shadow and flags. With the `Save` flag set, this takes a fresh checkpoint.
        BeginMoment(savedMomentIndex);
    }

    void BeginMoment(int index)
    {


        // The index is stored even when it is past the end, so after the last stage no more stages
        // run and `CollectOrb` only keeps advancing the index.
        momentIndex = index;

        if (momentIndex >= _moments.Length)
            return;

        // Taken by `ref` so the struct in the array is read without a copy.
        ref OrbMoment moment = ref _moments[index];

        if (moment.playerTeleportPos)
        {
            Player.Instance.Motor.SetPosition(moment.playerTeleportPos.position, force: true);
            Player.Instance.transform.rotation = moment.playerTeleportPos.rotation;
        }

        if (moment.datamoshTime > 0)
            datamoshTime = Time.time + moment.datamoshTime;
        else
        {
            datamoshTime = -1;
        }

        _shadow.SetActive(moment.enableShadow);

        orbsToCollect.Clear();
        // Activating the orbs runs their `OnEnable`, which plays the spawn sound and restarts the
        // float-up animation.
        orbsToCollect.AddRange(_moments[index].orbs);

        for (int i = 0; i < orbsToCollect.Count; i++)
                orbsToCollect[i].gameObject.SetActive(true);

        if ((moment.flags & OrbMoment.Flags.RestoreStamina) != 0)
        {
            Player.Instance.MotorController.RegenStamina();
        }


        // A screamer is skipped if one is already playing; when one does start, the per-frame
        // music request stops.
        if ((moment.flags & OrbMoment.Flags.PlayScreamer) != 0 && !ScreamerManager.Instance.isPlaying)
        {
            ScreamerManager.Instance.PlaySpecialScreamer(moment.videoType);
            playingMusic = false;
        }

        // Saving comes last, so the checkpoint captures this stage's teleport, shadow and freshly
        // activated orbs.
        if ((moment.flags & OrbMoment.Flags.Save) != 0)
            SetCheckpoint();
    }

    public void evt_BeginVersus()
    {
        BeginVersusRoutine().Forget();
    }

    public void evt_EndDeath()
    {
        isMinigameComplete = true;
    }

    async UniTask BeginVersusRoutine()
    {
        FMODUnity.RuntimeManager.PlayOneShot(_finalScreamerSoundRef, default);

        ScreamerManager.Instance.PlaySpecialScreamer(Screamer.TinkyFlash);
        // Polls once per frame until the flash screamer finishes, and only then starts the fade
        // and the scene load.
        while (ScreamerManager.Instance.isPlaying)
        {
            await UniTask.WaitForEndOfFrame();
        }
        ScreenOverlay.FadeIn(0);
        await STR.GameSceneManager.LoadScenesWithFade(GameLevel.MainlandVersus, 0, 0.5f);
    }
}
