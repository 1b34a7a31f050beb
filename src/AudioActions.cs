/*
 * Static, globally shared delegate slot invoked with a float; it stays null until something
 * subscribes.
 */
using System;

public static class AudioActions
{
    public static Action<float> PlayerMadeNoise;
}
