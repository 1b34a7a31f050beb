/*
 * Debug component with toggles for drawing a navigation path, its tangents, turns and sides, plus
 * editable arrays of path points and tangents. Its spline, turn list and side list are read from
 * an INavigationServerUser component on the same GameObject each time they are accessed.
 */
using SysaNex.Utilities;
using SysaNex.Utilities.Splines;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex
{
    public struct SplineTurn
    {
        public Vector3 inDirection;
        public Vector3 outDirection;
        public int startIndex;
        public int endIndex;
        public float turnDot;

        /// <summary>
        /// Turns the dot product of the in and out directions into degrees, so a dot of 1 gives 0
        /// and a dot of 0 gives 90.
        /// </summary>
        public float TurnAngle => Mathf.Acos(turnDot) * Mathf.Rad2Deg;
    }

    public class TestNavigationServer : MonoBehaviour
    {
        public bool EditTangents;
        public bool ShowMainPath;
        public bool ShowSmoothedPath;
        public bool ShowTurns;
        public bool ShowTangents;
        public bool ShowInOutVectors;
        public bool ShowSides;
        public bool ShowNativeSmoothPath;
        public Vector3[] PathPoints;
        public Vector3[] Tangents;
        public Vector3[] TangentsCopy;

        public NativeHermiteSpline pathSpline => GetComponent<INavigationServerUser>().pathSpline;
        public NativeList<NavPathCorner> pathTurns => GetComponent<INavigationServerUser>().turns;
        public NativeList<float> pathSides => GetComponent<INavigationServerUser>().vertexSides;

        void Update()
        {
        }
    }
}
