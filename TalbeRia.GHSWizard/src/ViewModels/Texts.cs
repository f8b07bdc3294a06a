namespace TalbeRia.GHSWizard.ViewModels
{
    /// <summary>
    /// Display names of the supply types offered by the supply step.
    /// </summary>
    public static class Texts
    {
        public const string WizardSupplySingleSheet = "Single labels";

        public const string WizardSupplyRolls = "Rolls";
    }
}
