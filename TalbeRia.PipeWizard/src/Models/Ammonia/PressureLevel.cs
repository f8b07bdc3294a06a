namespace TalbeRia.PipeWizard.Models.Ammonia
{
    /// <summary>
    /// Single choice with no combined value. Low is pinned to zero, so a default PressureLevel
    /// means Low.
    /// </summary>
    public enum PressureLevel
    {
        /// <summary>
        /// PWIZARD_LowPressure - Program Label Resource
        /// LOW PRESSURE
        /// </summary>
        Low = 0,

        /// <summary>
        /// PWIZARD_HighPressure - Program Label Resource
        /// HIGH PRESSURE
        /// </summary>
        High,
    }
}
