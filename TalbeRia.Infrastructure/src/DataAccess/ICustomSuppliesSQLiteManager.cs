namespace TalbeRia.Infrastructure.DataAccess
{
    /// <summary>
    /// Interface for an instance that knows how to open a custom supplies database.
    /// </summary>
    public interface ICustomSuppliesSQLiteManager
    {
        /// <summary>
        /// Returns an open database connection.
        /// </summary>
        CustomSuppliesDB GetContext();
    }
}
