using System;

namespace TalbeRia.PipeWizard.Models.Pipe
{
    /// <summary>
    /// Flags enum: Left and Right can be combined for arrows at both ends. None is zero, so a
    /// default value shows no arrow, and HasFlag(None) is always true.
    /// </summary>
    [Flags]
    public enum ArrowPosition
    {
        /// <summary>
        /// PWIZARD_NoArrow - Program Label Resource
        /// No Arrow
        /// </summary>
        None = 0b00_000_000,

        /// <summary>
        /// PWIZARD_LeftArrow - Program Label Resource
        /// Left Arrow
        /// </summary>
        Left = 0b00_000_001,

        /// <summary>
        /// PWIZARD_RightArrow - Program Label Resource
        /// Right Arrow
        /// </summary>
        Right = 0b00_000_010,
    }
}
