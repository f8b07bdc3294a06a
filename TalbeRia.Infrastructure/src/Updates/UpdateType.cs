namespace TalbeRia.Infrastructure.Updates
{
    /// <summary>
    /// Describes the type of update.
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// A new major version.
        /// </summary>
        Major,

        /// <summary>
        /// A minor update within a minor version.
        /// </summary>
        Minor
    }
}
