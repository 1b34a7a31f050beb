/*
 * Provides an inspector attribute holding a minimum value and a serializable min/max float range
 * with order-keeping setters, interpolation, random sampling, clamping and conversions to and from
 * Vector2, tuples and single floats.
 */
using System;
using UnityEngine;
using Unity.Mathematics;

namespace STR
{
    public class FloatRangeMinAttribute : PropertyAttribute
    {
        public FloatRangeMinAttribute(float min = 0f)
        {
            Min = min;
        }

        public float Min { get; }
    }

    [Serializable]
    public struct FloatRange
    {
        [SerializeField]
        float min;

        [SerializeField]
        float max;

        public FloatRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float Min {
            readonly get => min;
            // The setters keep min from passing max: on range (2, 5), setting Min to 7 gives (5,
            // 5) and setting Max to 1 gives (2, 2); the constructor does no such check.
            set => min = Mathf.Min(max, value);
        }

        public float Max {
            readonly get => max;
            set => max = Mathf.Max(min, value);
        }

        public readonly bool MinEqualMax(float epsilon = 1e-6f)
        {
            // Compares with a tolerance because exact float equality rarely holds after
            // arithmetic.
            return math.abs(min - max) < epsilon;
        }

        public readonly float Lerp(float t)
        {
            return Mathf.Lerp(min, max, t);
        }

        public readonly float InverseLerp(float x)
        {
            // Returns 0 to 1 for x between min and max, and 0 when both ends are equal.
            return Mathf.InverseLerp(min, max, x);
        }

        public readonly float Random()
        {
            return UnityEngine.Random.Range(min, max);
        }

        public readonly float Clamp(float value)
        {
            return Mathf.Clamp(value, Min, Max);
        }
        
        public static implicit operator Vector2(FloatRange range) 
            => new Vector2(range.min, range.max);

        /// <summary>
        /// Tuples are sorted, so (5, 2) becomes (2, 5), while the explicit Vector2 conversion
        /// copies x and y as given.
        /// </summary>
        public static implicit operator FloatRange((float, float) range)
            => new FloatRange(
                min: math.min(range.Item1, range.Item2),
                max: math.max(range.Item1, range.Item2)
                );

        public static implicit operator FloatRange(float x) 
            => new FloatRange(x, x);

        public static explicit operator FloatRange(Vector2 x) 
            => new FloatRange(x.x, x.y);

        public static FloatRange operator *(FloatRange r, float x) =>
            new FloatRange(r.min * x, r.max * x);

        public static FloatRange operator *(float x, FloatRange r) =>
            new FloatRange(r.min * x, r.max * x);

        public override string ToString()
            => $"({min}:{max})";
    }
}
