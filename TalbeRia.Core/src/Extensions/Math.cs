/*
 * Tests whether two floats differ by less than a small delta.
 */
using KBCsv;
using System;

namespace TalbeRia.Core.Extensions
{
    public static class Math
    {
        public static bool AreClose(float op1, float op2, float delta = 0.0000000000001f) => System.Math.Abs(op2 - op1) < delta;
    }
}
