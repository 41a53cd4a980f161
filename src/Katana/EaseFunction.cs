/*
 * Maps a progress value t to an eased value: Apply picks a curve by Ease, and the power curves
 * share In, Out and InOut.
 */
using UnityEngine;

namespace Katana
{
    /// <summary>
    /// Evaluates an <see cref="Ease"/> curve: t runs from 0 to 1 and the result starts at 0 and ends at 1.
    /// </summary>
    public static class EaseFunction
    {
        public static float Apply(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.SineIn: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.SineOut: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.SineInOut: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.QuadraticIn: return In(t, 2);
                case Ease.QuadraticOut: return Out(t, 2);
                case Ease.QuadraticInOut: return InOut(t, 2);
                case Ease.CubicIn: return In(t, 3);
                case Ease.CubicOut: return Out(t, 3);
                case Ease.CubicInOut: return InOut(t, 3);
                case Ease.QuarticIn: return In(t, 4);
                case Ease.QuarticOut: return Out(t, 4);
                case Ease.QuarticInOut: return InOut(t, 4);
                case Ease.QuinticIn: return In(t, 5);
                case Ease.QuinticOut: return Out(t, 5);
                case Ease.QuinticInOut: return InOut(t, 5);
                // Any other Ease value returns t unchanged, a straight line.
                default: return t;
            }
        }

        static float In(float t, int power) => Mathf.Pow(t, power);
        /// <summary>
        /// Mirrors In: for t = 0.25 and power 2, 1 - 0.75² = 0.4375, so it rises fast, then slows.
        /// </summary>
        static float Out(float t, int power) => 1f - Mathf.Pow(1f - t, power);
        /// <summary>
        /// In on the first half, its mirror on the second, each halved; t = 0.25 with power 2 gives
        /// 0.125, and both halves meet at 0.5.
        /// </summary>
        static float InOut(float t, int power) => t < 0.5f ? In(t * 2f, power) / 2f : 1f - In((1f - t) * 2f, power) / 2f;
    }
}
