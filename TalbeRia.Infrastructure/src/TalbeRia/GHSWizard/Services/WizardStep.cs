/*
 * Wraps one view and region pair; NavigateToView resolves the region through the given manager and
 * requests Prism navigation to the view's URI with the supplied parameters.
 */
using Prism.Regions;

namespace TalbeRia.GHSWizard.Services
{
    public class WizardStep
    {
        public ViewWrapper View { get; private set; }

        public WizardStep(ViewWrapper view)
        {
            this.View = view;
        }

        public void NavigateToView(IRegionManager regionManager, NavigationParameters parameters)
        {
            View.Region.GetRegion(regionManager).RequestNavigate(View.View, parameters);
        }
    }
}
