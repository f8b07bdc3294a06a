using System;

namespace TalbeRia.GHSWizard
{
    /// <summary>
    /// Navigation targets used with the region manager.
    /// </summary>
    public static class ViewNames
    {
        public static readonly Uri GhsWizardView = new Uri("GhsWizardView", UriKind.Relative);
    }
}
