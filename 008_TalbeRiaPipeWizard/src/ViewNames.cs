namespace TalbeRia.PipeWizard
{
    /// <summary>
    /// These strings name views on both add and navigate; changing one breaks navigation to it.
    /// </summary>
    public static class ViewNames
    {
        public static readonly string PipeWizardView = "PipeWizardView";

        public static readonly string AmmoniaWizardView = "AmmoniaWizardView";
    }
}
