/*
 * Shows the campaign objectives on a diary prop. Enabling it plays the opening animation,
 * subscribes to objective and language changes, and rebuilds the text; disabling it unsubscribes.
 * Unequip plays the closing animation while the object is still active. When a bunny is carried,
 * enabling crossfades it to the holstered state and disabling plays its pull-out.
 */
using SysaNex;
using STR;
using TMPro;
using UnityEngine;

public class Diary : Item
{
    Animator _animator;

    [SerializeField]
    TMP_Text m_DiaryObjectivesText;
    [SerializeField]
    Objectives m_ObjectivesSource;

    [SerializeField]
    TMP_FontAsset m_DerrickScriptAsset;
    [SerializeField]
    string[] m_DerrickScriptLanguages;
    [SerializeField]
    TMP_FontAsset m_CaveatAsset;

    /// <summary>
    /// Reused across rebuilds; Clear keeps its capacity.
    /// </summary>
    System.Text.StringBuilder _objectiveTextBuilder = new System.Text.StringBuilder(512);

    void Awake() {
        _animator = GetComponent<Animator>();
    }

    void OnEnable()
    {
        _animator.Play("DiaryArmatureOpening");

        Objectives.ObjectivesChanged += UpdateObjectivesText;
        Localization.OnLanguageChanged += UpdateObjectivesText;

        UpdateObjectivesText();
        if (Player.Instance.Inventory.HasBunny())
            Player.Instance.Inventory.HideBunny(false);
    }

    public override void Unequip()
    {
        base.Unequip();
        _animator.Play("DiaryArmatureClosing");
    }

    void OnDisable()
    {
        Localization.OnLanguageChanged -= UpdateObjectivesText;
        Objectives.ObjectivesChanged -= UpdateObjectivesText;

        if (Player.Instance.Inventory.HasBunny())
            Player.Instance.Inventory.HideBunny(true);
    }

    public override void EquipmentUpdate(EquipmentItemEvent evt)
    {
        if (evt == EquipmentItemEvent.Equipped)
        {
            // Pings the health display every frame the diary is equipped.
            HealthGUI.PingHealth();
        }
    }

    private void UpdateObjectivesText()
    {
        if (!m_ObjectivesSource) return;

        _objectiveTextBuilder.Clear();

        // The bound is inclusive, so maxObjective is the last index read.
        for (int i = 0; i <= m_ObjectivesSource.maxObjective; i++)
        {
            var objective = m_ObjectivesSource.objectives[i];

            // Unset objectives are left out; completed ones are struck through with TextMeshPro
            // <s> tags.
            if (objective.state != CampaignObjective.State.None)
            {
                if (objective.state == CampaignObjective.State.Completed)
                    _objectiveTextBuilder.Append("<s>");

                string text = objective.text.ReadLocalized();

                // An optional formatFunc post-processes the localized text before it is appended.
                if (objective.formatFunc != null)
                {
                    text = objective.formatFunc(text);
                }

                _objectiveTextBuilder.Append(text);

                if (objective.state == CampaignObjective.State.Completed)
                    _objectiveTextBuilder.Append("</s>");

                _objectiveTextBuilder.Append("\n");
            }
        }

        bool engLang = false;

        // The script font is used only when the current language appears in
        // m_DerrickScriptLanguages; any other language, or an empty list, gets the Caveat font.
        for (int i = 0; i < m_DerrickScriptLanguages.Length; i++)
        {
            if (GameState.userSettings.language == m_DerrickScriptLanguages[i])
            {
                engLang = true;
                break;
            }
        }

        m_DiaryObjectivesText.font = engLang ? m_DerrickScriptAsset : m_CaveatAsset;
        // The reused builder is passed directly, so no new string is built per rebuild.
        m_DiaryObjectivesText.SetText(_objectiveTextBuilder);
    }
}
