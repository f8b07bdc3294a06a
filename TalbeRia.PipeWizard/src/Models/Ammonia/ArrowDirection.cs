namespace TalbeRia.PipeWizard.Models.Ammonia
{
    /// <summary>
    /// Only a single direction is chosen, so this is not a flags enum. Left is pinned to zero and
    /// Right follows as one.
    /// </summary>
    public enum ArrowDirection
    {
        /// <summary>
        /// PWIZARD_LeftArrowDir - Program Label Resource
        /// Left
        /// </summary>
        Left = 0,

        /// <summary>
        /// PWIZARD_RightArrowDir - Program Label Resource
        /// Right
        /// </summary>
        Right,
    }
}
