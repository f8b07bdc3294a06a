namespace TalbeRia.GHSWizard.ViewModels
{
    /// <summary>
    /// Keys of the navigation parameters that the wizard steps and the substance editor hand on.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The text searched for (string); the substance step lists the products matching it.
        /// </summary>
        public const string ParameterSearchedProduct = "SearchedProduct";

        /// <summary>
        /// The product chosen in the substance step (Product), shown by the confirm step.
        /// </summary>
        public const string ParameterSelectedProduct = "SelectedProduct";

        /// <summary>
        /// The product opened in the substance editor (Product), and the one the editor hands back
        /// to the current step after saving.
        /// </summary>
        public const string ParameterEditProduct = "EditProduct";
    }
}
