/*
 * Binds a horizontal selector to one on/off post-processing setting chosen by _type. Index 0 is
 * the disabled label and 1 the enabled one.
 */
using System;
using SysaNex;
using UnityEngine;

public class PostProcessSelector : MonoBehaviour
{
    public enum Type { AO, MotionBlur }
    public Type _type;
    public HorizontalSelectorPanel _panel;

    void Start()
    {
        _panel.Bind(GetValue, SetValue, new ExcelElement[]
        {
            Localization.FindElement("UI_DISABLED"),
            Localization.FindElement("UI_ENABLED"),
        });
    }

    int GetValue()
    {
        switch (_type)
        {
        // true reads as 1 and false as 0.
        case Type.AO: return STR.GameState.userSettings.ambientOcclusion ? 1 : 0;
        case Type.MotionBlur: return STR.GameState.userSettings.motionBlur ? 1 : 0;
        default: throw new ArgumentOutOfRangeException();
        }
    }

    void SetValue(int value)
    {
        switch (_type)
        {
        // Any nonzero index counts as enabled.
        case Type.AO: STR.GameState.userSettings.ambientOcclusion = value != 0; break;
        case Type.MotionBlur: STR.GameState.userSettings.motionBlur = value != 0; break;
        }

        // Runs even when _type matched no case, in which case nothing is stored.
        STR.GameGraphics.ApplyAllSettings();
    }
}
