/*
 * Describes one unlockable extra whose unlock condition reads arcade progress from GameState.
 * IsUnlocked checks the condition, and GetUnlockLabel builds the localized text that explains how
 * to unlock it. Because of ExecuteAlways, OnEnable also sets the localized name label in edit
 * mode.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using STR;
using TMPro;
using UnityEngine;

[ExecuteAlways]
public class Extras : MonoBehaviour
{
    /// <summary>
    /// Each value maps to exactly one check in IsUnlocked; the two negative-score values test
    /// separate achievement flags.
    /// </summary>
    public enum UnlockCondition
    {
        Story,
        Score,
        ArcadeDifficulty,
        NegativeScore,
        DemonDifficulty, NegativeScore2
    }
    public string _name;
    public string _nameElement;
    public UnlockCondition _condition;
    public int _scoreToUnlock;
    public TinkyDifficulty _difficulty;
    public TMP_Text _label;

    public ExcelElement _storyLabel;
    public ExcelElement _scoreLabel;
    public ExcelElement _difficultyLabel;
    public ExcelElement _negativeScore;

    public ExcelElement _demon;

    private void OnEnable()
    {
        // The label is optional; without one, nothing is written.
        if (_label )
        {
            _label.text = Localization.FindText(_nameElement);
        }
    }

    public bool IsUnlocked()
    {
        switch (_condition)
        {
            case UnlockCondition.Story:
                return true;
            case UnlockCondition.Score:
                // Inclusive: a _scoreToUnlock of 1000 unlocks at a best score of exactly 1000.
                return GameState.gameplay.arcade.bestScore >= _scoreToUnlock;
            case UnlockCondition.ArcadeDifficulty:
                return (GameState.gameplay.arcade.achievements & ArcadeAchievement.HighDifficulty) != 0;
            case UnlockCondition.NegativeScore:
                return (GameState.gameplay.arcade.achievements & ArcadeAchievement.NegativeScore) != 0;
            case UnlockCondition.NegativeScore2:
                return (GameState.gameplay.arcade.achievements & ArcadeAchievement.NegativeScore2) != 0;
            case UnlockCondition.DemonDifficulty:
                return (GameState.gameplay.arcade.achievements & ArcadeAchievement.DemonDifficulty) != 0;
            default:
                // A condition value outside the enum throws.
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public string GetUnlockLabel()
    {
        // Story and any unknown value use _storyLabel. The other labels are format strings with
        // {0} set to a number or a difficulty name; the difficulty labels also get 7 or 8 as {1}.
        switch (_condition)
        {
            case UnlockCondition.Story:
            default:
                return _storyLabel.ReadLocalized(0);
            case UnlockCondition.Score:
                return string.Format(_scoreLabel.ReadLocalized(0), _scoreToUnlock);
            case UnlockCondition.ArcadeDifficulty:
                return string.Format(_difficultyLabel.ReadLocalized(0), 
                    Localization.GetDifficultyElement(_difficulty).ReadLocalized(0),
                    7);
            case UnlockCondition.NegativeScore:
                // Both negative-score conditions share one format and differ only in the number,
                // 500 or 1000.
                return string.Format(_negativeScore.ReadLocalized(0), 500);
            case UnlockCondition.NegativeScore2:
                return string.Format(_negativeScore.ReadLocalized(0), 1000);
            case UnlockCondition.DemonDifficulty:
                return string.Format(_difficultyLabel.ReadLocalized(0),
                    Localization.GetDifficultyElement(TinkyDifficulty.Demon).ReadLocalized(0),
                    8);
        }
    }
}
