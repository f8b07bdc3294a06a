using System;

namespace TalbeRia.GHSWizard
{
    /// <summary>
    /// Navigation targets used with the region manager.
    /// </summary>
    public static class ViewNames
    {
        public static readonly Uri GhsWizardView = new Uri("GhsWizardView", UriKind.Relative);

        // The application's views that the wizard navigates to, named as in the shared ViewNames
        // that this class hides.
        public static readonly string PrintPreviewView = Shared.ViewNames.PrintPreviewView;

        public static readonly string EditView = Shared.ViewNames.EditView;

        // The supply step is shown inside the wizard view, so returning to it means returning to
        // that view.
        public static readonly string WizardStep_ChooseSupplyView = GhsWizardView.OriginalString;
    }
}
