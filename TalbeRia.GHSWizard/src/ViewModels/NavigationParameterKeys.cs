namespace TalbeRia.GHSWizard.ViewModels
{
    /// <summary>
    /// Keys under which the CAS number step and the substance editor write their navigation
    /// parameters; each is the key its reader looks up.
    /// </summary>
    public static class NavigationParameterKeys
    {
        /// <summary>
        /// The entered search text, read by the substance step.
        /// </summary>
        public const string CASNumber = Constants.ParameterSearchedProduct;

        /// <summary>
        /// The product being edited, read by the editor and, after saving, by the confirm step.
        /// </summary>
        public const string SelectedItem = Constants.ParameterEditProduct;
    }
}
