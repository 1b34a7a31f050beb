/*
 * Adds an extension that returns a copy of a Color with its alpha replaced.
 */
using UnityEngine;

internal static class GizmosUtility
{
    public static Color WithAlpha(this Color c, float a)
    {
        return new Color(c.r, c.g, c.b, a);
    }
}
