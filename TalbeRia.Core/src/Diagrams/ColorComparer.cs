/*
 * Treats colors as equal when red, green and blue match, ignoring alpha; the XOR hash also skips
 * alpha, so it stays consistent with Equals.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TalbeRia.Core.Diagrams
{
    public class ColorComparer : IEqualityComparer<Color>
    {
        public bool Equals(Color x, Color y)
        {
            return x.R == y.R && x.G == y.G && x.B == y.B;
        }

        public int GetHashCode(Color obj)
        {
            return obj.R ^ obj.G ^ obj.B;
        }
    }
}
