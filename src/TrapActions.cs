/*
 * Static shared delegate slots, one taking three bools and one taking a float.
 */
using System;

public static class TrapActions
{
    public static Action<bool, bool, bool> UpdateTrapGUI;
    public static Action<float> UpdateTrapSlider;
}
