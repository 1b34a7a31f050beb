/*
 * Makes a door react to repeated knocks from the player. Each Interact call plays the knock
 * animation and sound and counts the knock. Once enough knocks land, it starts the dialogue chosen
 * for the current chapter and raises a blocking wall. Update then waits for that dialogue to end
 * to complete the objective. Separately, a short timer hides and then restores the carried bunny
 * around each knock.
 */
using SysaNex.CoreAI;
using UnityEngine;

public class AnnoyWhite : Interactable
{
    /// <summary>
    /// A value of 3 means the third knock starts the dialogue, provided one is assigned for the
    /// current chapter.
    /// </summary>
    public int _knocksForDialog = 3;

    public FMODUnity.EventReference _DoorBangSound;
    public ExcelElement m_Description;

    public float _bunnyUnhideDelay = 0.3f;
    
    public ExcelElement _dayDialog;
    public ExcelElement _duskDialog;
    public ExcelElement _nightDialog;

    public GameObject[] _hm;

    public GameObject _dialogueWall;
    public GameObject _afterDialogueTrigger;

    /// <summary>
    /// Total knocks on this door. It is never reset, so it also drives the check for more than 42
    /// knocks in Interact.
    /// </summary>
    private int knocksCount;
    private bool playedDialog;
    private bool completedObjective;
    /// <summary>
    /// Seconds left before the bunny is handled again. Interact arms it and Update counts it down.
    /// </summary>
    private float bunnyUnhideTime;
    private bool isHidden;

    private static readonly int KnockDoorState = Animator.StringToHash("KnockDoor");

    protected override void Start()
    {
        base.Start();

        // In the NightmareVersus chapter, disabling the component stops Update, so the objective
        // and bunny timer never run.
        if(STR.GameState.gameplay.chapter == STR.GameStoryChapter.NightmareVersus)
        {
            enabled = false;
        }
    }

    protected override void Update()
    {
        base.Update();

        if(!completedObjective)
        {
            // The objective completes on the first frame after the started dialogue has stopped
            // playing.
            if(playedDialog)
            {
                if(!Dialogue.IsPlaying())
                {
                    completedObjective = true;
                    _dialogueWall.SetActive(false);

                    if (STR.GameState.gameplay.level == GameLevel.MainlandDay)
                    {
                        // Only the MainlandDay level reports to the quest line and opens the
                        // follow-up trigger. Other levels only drop the wall.
                        FindObjectOfType<DayQuestLine>().OnFoundWhite();
                        _afterDialogueTrigger.SetActive(true);
                    }
                }
            }
        }

        // While the timer runs, HideBunny(false, true) is repeated every frame. On the first frame
        // after it expires, HideBunny(true, true) is called once and isHidden is cleared. With the
        // default 0.3, this lasts about 0.3 seconds of scaled time.
        if(bunnyUnhideTime > 0f && isHidden)
        {
            bunnyUnhideTime -= Time.deltaTime;
            Player.Instance.Inventory.HideBunny(false, true);
        }
        else
        {
            if(isHidden)
            {
                Player.Instance.Inventory.HideBunny(true, true);
                isHidden = false;
            }
        }
    }

    public override string GetDescription()
    {
        return m_Description.ReadLocalized(0, "MIS//EL");
    }

    public override void Interact()
    {
        // Knocks are ignored while any dialogue is playing, so they neither count nor replay the
        // sound.
        if(Dialogue.IsPlaying())
        {
            return;
        }

        Player.Instance.Body.CrossFadeSynced(KnockDoorState, 0.03f, "Bunny");
        _ = Player.Instance.Body.Animator.GetCurrentAnimatorStateInfo(3);

        // The timer is armed only if the player is carrying the bunny at the moment of the knock.
        if(Player.Instance.Inventory.HasBunny())
        {
            bunnyUnhideTime = _bunnyUnhideDelay;
            isHidden = true;
        }

        FMODUnity.RuntimeManager.PlayOneShot(_DoorBangSound, transform.position);
        knocksCount++;

        // The dialogue starts only once. If the chapter has no dialogue, playedDialog stays false
        // and every later knock tries again.
        if (!playedDialog && knocksCount >= _knocksForDialog)
        {
            ExcelElement dialog;

            switch (STR.GameLevelUtility.ChapterFromLevel(STR.GameState.gameplay.level))
            {
                case STR.GameStoryChapter.Day:
                    dialog = _dayDialog;
                    break;
                case STR.GameStoryChapter.Dusk:
                    dialog = _duskDialog;
                    break;
                case STR.GameStoryChapter.Night:
                    dialog = _nightDialog;
                    break;
                default:
                    dialog = null;
                    break;
            }

            // An unassigned field for the chapter, or the default branch, leaves dialog empty. In
            // that case this test fails and nothing starts.
            if (dialog)
            {
                if(SysaNex.CoreAI.Tinky.instance)
                {
                    SysaNex.CoreAI.Tinky.instance.AFK_Max(20f);
                }

                _dialogueWall.SetActive(true);
                Dialogue.Play(dialog);
                playedDialog = true;
            }
        }

        // From the 43rd knock onward, outside MainlandDay, every knock deactivates all objects in
        // _hm again.
        if(knocksCount > 42 && STR.GameState.gameplay.level != GameLevel.MainlandDay)
        {
            for(int i = 0; i < _hm.Length; i++)
            {
                _hm[i].SetActive(false);
            }
        }
    }
}
