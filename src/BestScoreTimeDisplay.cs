/*
 * Writes the stored best score and the best time for the current custard count into two text
 * fields, on enable and every frame.
 */
using TMPro;
using UnityEngine;

public class BestScoreTimeDisplay : MonoBehaviour
{
    public TMP_Text _score, _time;
    public string _timeFormat;

    void OnEnable()
    {
        RefreshText();
    }

    void Update()
    {
        RefreshText();
    }

    void RefreshText()
    {
        _score.text = STR.GameState.gameplay.arcade.bestScore.ToString();
        var time = System.TimeSpan.FromSeconds(STR.GameState.gameplay.arcade.bestTime.At(STR.GameState.gameplay.arcade.custardCount));
        // Invariant culture keeps the separators the same in every locale.
        _time.text = time.ToString(_timeFormat, System.Globalization.CultureInfo.InvariantCulture);
    }
}
