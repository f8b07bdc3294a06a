using System;

namespace TalbeRia.PipeWizard.Models.Ammonia
{
    /// <summary>
    /// Flags enum: Both is the bitwise OR of Liquid and Vapour, so testing HasFlag(Liquid) on Both
    /// is true. No zero member is defined.
    /// </summary>
    [Flags]
    public enum PhysicalState
    {
        /// <summary>
        /// PWIZARD_LiquidState - Program Label Resource
        /// Liquid
        /// </summary>
        Liquid = 0b00_000_000_001,

        /// <summary>
        /// PWIZARD_VapourState - Program Label Resource
        /// Vapour
        /// </summary>
        Vapour = 0b00_000_010_000,

        /// <summary>
        /// Both liquid and vapour states.
        /// </summary>
        Both = Liquid | Vapour,
    }
}
