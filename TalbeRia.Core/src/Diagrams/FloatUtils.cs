/*
 * Float helpers: one flags NaN or infinite values, and two test whether floats differ by strictly
 * less than a given delta.
 */
using System;

namespace TalbeRia.Core.Diagrams
{
    public static class FloatUtils
    {
        public static bool IsNanOrInfinity(float value)
        {
            return Single.IsInfinity(value) || Single.IsNaN(value);
        }

        public static bool AreClose(float value1, float value2, float delta)
        {
            return System.Math.Abs(value1 - value2) < delta;
        }

        public static bool AreClose(this float value1, float value2)
        {
            // Since any nonzero finite difference is at least Single.Epsilon, this is true only
            // for exactly equal finite values; equal infinities give NaN, hence false.
            return AreClose(value1, value2, Single.Epsilon);
        }
    }
}
