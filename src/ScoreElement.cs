/*
 * Shows a score as a number or a time, formatted with _displayFormat in the invariant culture,
 * plus an optional multiplier label. Outside play mode it shows _testValue every frame for
 * previewing. In play mode the value is set through Value or SetValue, which both refresh the
 * text.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using STR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;

[ExecuteAlways]
public class ScoreElement : MonoBehaviour
{
    public enum ScoreType { Number, Time }

    public TMP_Text _label;
    public TMP_Text _value;
    public TMP_Text _multiplier;

    public ScoreType _displayType;
    public float _testValue;
    /// <summary>
    /// Used as a numeric format for numbers and as a TimeSpan custom format for times, so it must
    /// suit _displayType. "###00" turns 7 into "07".
    /// </summary>
    public string _displayFormat = "###00";

    [Min(0f)]
    public float _animationTime = 3.5f;
    // Animation
    float animTime;
    float startValue; float endValue; float currentValue;

    public float Value { get { return currentValue; } set { currentValue = value; RefreshText(); } }

    void Start()
    {
        // Resets the value without refreshing the text.
        currentValue = 0f;
    }

    void Update()
    {
        if (Application.isPlaying == false)
        {
            currentValue = _testValue;
            // In the editor the text is refreshed only when a value label is assigned.
            if (_value)
            {
                RefreshText();
            }
        }
    }

    public void SetValue(float t)
    {
        currentValue = t;
        RefreshText();
    }

    public void SetMultiplier(int mult)
    {
        if (mult > 0)
        {
            // A positive multiplier shows as "x3". Zero or a negative value clears the label.
            _multiplier.text = string.Format("x{0}", mult);
        }
        else
        {
            _multiplier.text = "";
        }
    }

    void RefreshText()
    {
        switch (_displayType)
        {
        case ScoreType.Number:
        {
            _value.text = currentValue.ToString(_displayFormat, CultureInfo.InvariantCulture);
        } break;
        case ScoreType.Time:
        {
            // Seconds become a TimeSpan; 75 with the format @"mm\:ss" shows "01:15".
            TimeSpan timeSpan = System.TimeSpan.FromSeconds(currentValue);
            string timeText = timeSpan.ToString(_displayFormat, CultureInfo.InvariantCulture);
            _value.text = timeText;
        } break;
        default: throw new ArgumentOutOfRangeException();
        }
    }

    void Reset()
    {
        // When the component is reset, it adds a LocalizeLabel to the object unless one is already
        // there.
        if (!TryGetComponent(out LocalizeLabel loc))
        {
            loc = gameObject.AddComponent<LocalizeLabel>();
        }
    }
}
