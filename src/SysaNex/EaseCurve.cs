/*
 * Wraps an easing function that is either a built-in curve type or a custom AnimationCurve. The
 * implicit conversions let either form be assigned directly where an EaseCurve is expected.
 */
using System;
using UnityEngine;

namespace SysaNex
{
    [Serializable]
    public struct EaseCurve
    {
        public EaseCurveType curveType;
        [AnimationCurveLimit]
        public AnimationCurve customCurve;

        public EaseCurve(EaseCurveType type) { curveType = type; customCurve = null; }
        public EaseCurve(AnimationCurve curve) { curveType = EaseCurveType.Custom; customCurve = curve; }

        /// <summary>
        /// Custom reads customCurve; every other type is handed to CurveExtensions.Evaluate.
        /// </summary>
        public float Evaluate(float t)
        {
            if (curveType == EaseCurveType.Custom)
                return customCurve.Evaluate(t);
            return CurveExtensions.Evaluate(curveType, t);
        }

        public static implicit operator EaseCurve(EaseCurveType type) => new EaseCurve { curveType = type };
        public static implicit operator EaseCurve(AnimationCurve curve) => new EaseCurve { curveType = EaseCurveType.Custom, customCurve = curve };
    }
}
