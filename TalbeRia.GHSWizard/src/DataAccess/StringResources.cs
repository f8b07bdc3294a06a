namespace TalbeRia.GHSWizard.DataAccess
{
    /// <summary>
    /// Log messages of the data access classes.
    /// </summary>
    public static class StringResources
    {
        /// <summary>
        /// {0} is the path of the database file.
        /// </summary>
        public const string MyChemicalsSQLiteManagerAccessDBMessage = "Initializing database provider for \"{0}\"";

        public const string MyChemicalsSQLiteManagerCreateDBMessage = "Generating tables.";
    }
}
