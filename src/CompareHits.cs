/*
 * Sorts raycast hits by ascending distance, nearest first, through one shared Instance.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CompareHits : Comparer<RaycastHit>
{
    public static readonly CompareHits Instance = new CompareHits();

    public override int Compare(RaycastHit x, RaycastHit y)
    {
        return x.distance.CompareTo(y.distance);
    }
}
