/*
 * Easing curves that map progress x to an eased value, and the event data sent to collision
 * listeners. Over 0..1, the linear, sine, quadratic, cubic, quartic and circular curves run from 0
 * to 1, while the exponential ones stop 2^-10 short of one end. Evaluate picks a curve for an
 * EaseCurveType and falls back to linear for unmatched values; the motor uses it to shape crouch
 * progress. KinematicMotorHit carries the motor, contact point, surface normal, move direction and
 * a float that the motor fills with the remaining move distance.
 */
using System;
using Unity.Burst;
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex
{
    [BurstCompile]
    public static class CurveExtensions
    {
        public const float PI = (float)Math.PI;

        public static float SmoothIn2(float x) => x * x;
        public static float SmoothIn3(float x) => x * x * x;
        public static float SmoothIn4(float x) => x * x * x * x;

        /// <summary>
        /// This mirrors the ease-in curve: 1 - (1-x)^2, so x = 0.5 gives 0.75.
        /// </summary>
        public static float SmoothOut2(float x) => 1 - ((1 - x) * (1 - x));
        public static float SmoothOut3(float x) => 1 - ((1 - x) * (1 - x) * (1 - x));
        public static float SmoothOut4(float x) => 1 - ((1 - x) * (1 - x) * (1 - x) * (1 - x));

        [BurstCompile]
        public static float SmoothInOut2(float x)
        {
            // Blends an ease-in term with a weighted ease-out term; both ends stay at 0 and 1, and
            // 0.5 gives 0.125 + 0.375 = 0.5.
            return x * x * x + (1 - x) * SmoothOut2(x);
        }

        [BurstCompile]
        public static float SmoothInOut3(float x)
        {
            return x * x * x * x + (1 - x) * SmoothOut3(x);
        }
        
        [BurstCompile]
        public static float SmoothInOut4(float x)
        {
            return x * x * x * x * x + (1 - x) * SmoothOut4(x);
        }

        [BurstCompile]
        public static float SmoothInSin(float x)
        {
            // Uses a quarter cosine wave, so x = 0.5 gives about 0.293.
            return 1 - math.cos(x * PI / 2);
        }

        [BurstCompile]
        public static float SmoothOutSin(float x)
        {
            return math.sin(x * PI / 2);
        }

        [BurstCompile]
        public static float SmoothInOutSin(float x)
        {
            return -(math.cos(PI * x) - 1) / 2;
        }

        [BurstCompile]
        public static float SmoothInExp(float x)
        {
            // At x = 0 this gives 2^-10, about 0.001, not exactly 0.
            return math.pow(2, 10 * x - 10);
        }

        [BurstCompile]
        public static float SmoothOutExp(float x)
        {
            return 1 - math.pow(2, -10 * x);
        }

        [BurstCompile]
        public static float SmoothInOutExp(float x)
        {
            // Each half is an exponential scaled into half the range, and both branches give 0.5
            // at x = 0.5.
            return x < 0.5f ? math.pow(2, 20 * x - 10) / 2 : (2 - math.pow(2, -20 * x + 10)) / 2;
        }

        [BurstCompile]
        public static float SmoothInCirc(float x)
        {
            // Outside -1..1 the square root gets a negative argument and the result is NaN.
            return 1 - math.sqrt(1 - (x * x));
        }

        [BurstCompile]
        public static float SmoothOutCirc(float x)
        {
            return math.sqrt(1 - ((x - 1) * (x - 1)));
        }

        [BurstCompile]
        public static float SmoothInOutCirc(float x)
        {
            // The halves meet at 0.5, where each branch gives 0.5.
            return x < 0.5f ? (1 - math.sqrt(1 - 4 * x * x)) / 2 : (math.sqrt(1 - (-2 * x + 2) * (-2 * x + 2)) + 1) / 2;
        }

        [BurstCompile]
        public static float Evaluate(this EaseCurveType curve, float x)
        {
            return curve switch
            {
                EaseCurveType.Linear => x,
                EaseCurveType.EaseInSin => SmoothInSin(x),
                EaseCurveType.EaseOutSin => SmoothOutSin(x),
                EaseCurveType.EaseInOutSin => SmoothInOutSin(x),
                EaseCurveType.EaseInQuad => SmoothIn2(x),
                EaseCurveType.EaseOutQuad => SmoothOut2(x),
                EaseCurveType.EaseInOutQuad => SmoothInOut2(x),
                EaseCurveType.EaseInCubic => SmoothIn3(x),
                EaseCurveType.EaseOutCubic => SmoothOut3(x),
                EaseCurveType.EaseInOutCubic => SmoothInOut3(x),
                EaseCurveType.EaseInQuart => SmoothIn4(x),
                EaseCurveType.EaseOutQuart => SmoothOut4(x),
                EaseCurveType.EaseInOutQuart => SmoothInOut4(x),
                EaseCurveType.EaseInExp => SmoothInExp(x),
                EaseCurveType.EaseOutExp => SmoothOutExp(x),
                EaseCurveType.EaseInOutExp => SmoothInOutExp(x),
                EaseCurveType.EaseInCircle => SmoothInCirc(x),
                EaseCurveType.EaseOutCircle => SmoothOutCirc(x),
                EaseCurveType.EaseInOutCircle => SmoothInOutCirc(x),
                _ => x
            };
        }
    }

    public struct KinematicMotorHit
    {
        public KinematicMotor motor;
        public Vector3        point;
        public Vector3        surfaceNormal;
        public Vector3        moveDirection;
        /// <summary>
        /// Holds the distance still to move when the hit happened, a length rather than a speed.
        /// </summary>
        public float          moveVelocity;

        public KinematicMotorHit(KinematicMotor motor, Vector3 point, Vector3 surfaceNormal, Vector3 moveDirection, float moveVelocity)
        {
            this.motor         = motor;
            this.point         = point;
            this.surfaceNormal = surfaceNormal;
            this.moveDirection = moveDirection;
            this.moveVelocity  = moveVelocity;
        }
    }
}
