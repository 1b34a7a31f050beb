using System;
using Unity.Mathematics;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SysaNex
{
    public static class RandomEx
    {
        public const float GOLDEN_RATIO = 1.618033988749894848204586834366f;

        static System.Random globalRandom = new ();
        
        /// <summary>
        /// Keeps only the fractional part, so the result is in [0, 1). For example 0.5 becomes
        /// 2.118, then 0.118.
        /// </summary>
        public static float NextGoldenSequence(this float v)
        {
            v += GOLDEN_RATIO;
            v -= Mathf.Floor(v);

            return v;
        }

        /// <summary>
        ///  Normalizes a list of percentages (float) dividing each one by the total sum. 
        ///  So, for eg. 3 cells with chance values: 1, 2, 8 would result in: 0.09090909, 0.2727273, 1
        ///  then we iterate the array writing the sum of the current value and the ones above it. We end up with increments 0.1818182, 0.7272727. 
        ///  then this array can be used to select an item as per weighted random.
        /// </summary>
        public static void NormalizeChanceTable(Span<float> chances)
        {
            // If every weight is zero the sum is zero, and every entry becomes NaN.
            float chanceSum = 0;

            for (var i = 0; i < chances.Length; i++)
            {
                chanceSum += chances[i];
            }

            for (var i = 0; i < chances.Length; i++)
            {
                float normalized = chances[i] / chanceSum;
                // Each entry becomes a running total, so the last one ends at 1, up to rounding.
                chances[i] = i == 0 ? normalized : normalized + chances[i - 1];
            }
        }

        public static bool SelectOutcome(float chance)
        {
            return Random.Range(0f, 1f) < chance;
        }

        public static int SelectOutcome(ReadOnlySpan<float> chances)
        {
            // Uses System.Random, so Random.InitState has no effect on this overload.
            return SelectOutcome((float)globalRandom.NextDouble(), chances);
        }

        /// <param name="randomValue">A random value from 0.0f - 1.0f</param>
        /// <param name="chances">A normalized chance buffer as described in NormalizeChanceTable() docs!</param>
        public static int SelectOutcome(float randomValue, ReadOnlySpan<float> chances)
        {
            for (int i = 0; i < chances.Length; i++)
            {
                if (randomValue < chances[i])
                {
                    return i;
                }
            }

            // Reached when the span is empty or randomValue is not below any entry, for example
            // 1.0. The result is then index 0, not the last index.
            return 0;
        }

        public static Vector3 RandomHDir()
        {
            // Yaw around the up axis, so the result is a horizontal unit vector.
            return Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
        }
    }
}
