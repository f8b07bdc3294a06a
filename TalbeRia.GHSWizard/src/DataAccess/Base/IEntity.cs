namespace TalbeRia.GHSWizard.DataAccess.Base
{
    /// <summary>
    ///     Defines a generic entity containing only an id.
    /// </summary>
    public interface IEntity
    {
        #region Properties

        /// <summary>
        ///     Gets id of the entity.
        /// </summary>
        int Id { get; }

        #endregion Properties
    }
}
