/*
 * Attribute that limits an animation curve field to a rectangle of allowed values, with an
 * optional color built from an int hex value.
 */
using UnityEngine;

namespace SysaNex
{
    public class AnimationCurveLimitAttribute : PropertyAttribute
    {
        public AnimationCurveLimitAttribute()
            : this(0, 1, 0, 1)
        {
        }

        public AnimationCurveLimitAttribute(float minX, float maxX, float minY, float maxY)
        {

            // The rectangle is stored as corner plus size, so the default (0, 1, 0, 1) gives x 0,
            // y 0, width 1 and height 1.
            Range = new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        public AnimationCurveLimitAttribute(float minX, float maxX, float minY, float maxY, int color)
        {

            Range = new Rect(minX, minY, maxX - minX, maxY - minY);
            Color = ColorUtils.FromHEX(color);
        }

        public AnimationCurveLimitAttribute(float minX, float maxX)
        {
            // With only an X range, y starts at negative infinity with infinite height, leaving
            // the curve unbounded vertically.
            Range = new Rect(minX, float.NegativeInfinity, maxX - minX, float.PositiveInfinity);
        }

        public AnimationCurveLimitAttribute(float minX, float maxX, int color)
        {
            Range = new Rect(minX, float.NegativeInfinity, maxX - minX, float.PositiveInfinity);
            Color = ColorUtils.FromHEX(color);
        }

        /// <summary>
        /// Stays null whenever a constructor without a color argument was used.
        /// </summary>
        public Color? Color { get; }
        public Rect Range { get; }
    }
}
