/*
 * A one-use fuse box. During the Night chapter, using it plays the night subtitles and fires the
 * configured UnityEvents; in any other chapter it only becomes unusable. UseElectricBox moves each
 * affected object along one local axis, plays the box animation and fires the same events.
 */
using STR;
using UnityEngine;
using UnityEngine.Events;

public class ElectricBox : Interactable
{
    public string m_Description;
    public UnityEvent m_InvokeEvents;
    public AffectedObject[] m_AffectedObjects;
    [Space(10)]
    public Subtitle m_CheckSubtitles;
    public Subtitle m_FixSpareSubtitles;
    public Subtitle m_NightSubtitles;
    private Animator animator;
    private int _progress;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        animator = GetComponentInParent<Animator>();
    }

    public override string GetDescription()
    {
        // The description is empty once the box has been used.
        if (!m_IsUsable) return "";
        return m_Description;
    }

    public override void Interact()
    {
        if (!m_IsUsable) return;
        
        if (GameState.gameplay.chapter == GameStoryChapter.Night)
        {
            SubtitleManager.Instance.PlaySubtitle(m_NightSubtitles);
            m_InvokeEvents?.Invoke();
        }
        m_IsUsable = false;
    }

    void UseElectricBox()
    {
        for (int i = 0; i < m_AffectedObjects.Length; i++)
        {
            Vector3 pos = m_AffectedObjects[i].m_Object.localPosition;
            // Only X or Z is replaced with m_NewPosition, and Y is always kept; any Axis value
            // other than X moves the object on Z.
            Vector3 targetPos = m_AffectedObjects[i].m_Axis == Axis.X ? new Vector3(m_AffectedObjects[i].m_NewPosition, pos.y, pos.z) : new Vector3(pos.x, pos.y, m_AffectedObjects[i].m_NewPosition);
            m_AffectedObjects[i].m_Object.localPosition = targetPos;
        }

        animator.Play("BoxUse");
        m_InvokeEvents?.Invoke();
    }
}
