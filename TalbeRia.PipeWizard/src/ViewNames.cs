namespace TalbeRia.PipeWizard
{
    /// <summary>
    /// These strings name views on both add and navigate; changing one breaks navigation to it.
    /// </summary>
    public static class ViewNames
    {
        public static readonly string PipeWizardView = "PipeWizardView";

        public static readonly string AmmoniaWizardView = "AmmoniaWizardView";

        // The application's views that the wizards navigate to, named as in the shared ViewNames
        // that this class hides.
        public static readonly string PrintPreviewView = Shared.ViewNames.PrintPreviewView;

        public static readonly string EditView = Shared.ViewNames.EditView;
    }
}
