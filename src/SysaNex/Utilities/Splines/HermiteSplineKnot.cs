using System;
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex.Utilities.Splines
{
    [Serializable]
    public struct HermiteSplineKnot
    {
        /// <summary>
        /// A Hermite knot pairs each position with its tangent, which shapes the curve through
        /// neighbouring segments.
        /// </summary>
        public Vector3 position, tangent;

        public HermiteSplineKnot(Vector3 position, Vector3 tangent)
        {
            this.position = position;
            this.tangent = tangent;
        }

        public override string ToString()
        {
            return $"(Position: {position}, Tangent: {tangent})";
        }
    }
    
    [Serializable]
    public struct SplineClosestPoint
    {
        // The interpolation value of the closest point. Can be passed into Evaluate to retrieve the position.
        public float t;
        // Closest point on the spline
        public Vector3 position;
        // The derivative of the spline at the closest point
        public Vector3 derivative;
        // The square distance between the point and the spline.
        public float sqrDistance;
        // The segment index on the spline for _t_.
        public int segmentIndex;

        /// <summary>
        /// Takes the square root on demand, so callers that only compare distances can use
        /// sqrDistance and skip it.
        /// </summary>
        public float distance() => Mathf.Sqrt(sqrDistance);
    }
}
