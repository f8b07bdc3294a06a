namespace TalbeRia.GHSWizard.DataAccess
{
    /// <summary>
    /// Provides a singleton access instance to the MyChemicals context.
    /// </summary>
    public interface IMyChemicalsManager
    {
        /// <summary>
        /// Gets the context manager instance.
        /// </summary>
        /// <returns>A MyChemicals context.</returns>
        MyChemicalsDb GetContext();
    }
}
