/*
 * Converts text alignment both ways between the Telerik document layout enum and WPF's
 * TextAlignment, and reaches the label model's alignment through a cast to the WPF enum.
 */
using System.Windows;
using Telerik.Windows.Documents.Layout;

namespace TalbeRia.Controls.Utils
{
    public static class TelerikUtils
    {
        /// <summary>
        /// Each case maps by member name to its counterpart, not by numeric value.
        /// </summary>
        public static TextAlignment ToNative(this RadTextAlignment alignment)
        {
            switch (alignment)
            {
                case RadTextAlignment.Left: return TextAlignment.Left;
                case RadTextAlignment.Right: return TextAlignment.Right;
                case RadTextAlignment.Center: return TextAlignment.Center;
                case RadTextAlignment.Justify: return TextAlignment.Justify;
                // Any value outside the four named cases falls back to Left instead of throwing.
                default:
                    return TextAlignment.Left;
            }
        }

        public static RadTextAlignment FromNative(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Left: return RadTextAlignment.Left;
                case TextAlignment.Right: return RadTextAlignment.Right;
                case TextAlignment.Center: return RadTextAlignment.Center;
                case TextAlignment.Justify: return RadTextAlignment.Justify;
                // The same Left fallback applies to unnamed WPF values, so an out-of-range value
                // cast from the label model also ends up Left.
                default:
                    return RadTextAlignment.Left;
            }
        }

        /// <summary>
        /// The same mapping for the label model's alignment, whose values match the WPF enum's.
        /// </summary>
        public static RadTextAlignment FromNative(this TalbeRia.Core.Diagrams.TextAlignment alignment)
        {
            return ((TextAlignment)alignment).FromNative();
        }
    }
}
