namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Describes the kind of change that happened to an entity.
    /// </summary>
    public enum EntityChangeAction
    {
        /// <summary>
        /// The entity was added.
        /// </summary>
        Add = 0,

        Added = Add,

        /// <summary>
        /// The entity was updated.
        /// </summary>
        Update = 1,

        /// <summary>
        /// The entity was deleted.
        /// </summary>
        Delete = 2,

        /// <summary>
        /// The entities were refreshed.
        /// </summary>
        Refresh = 3
    }
}
