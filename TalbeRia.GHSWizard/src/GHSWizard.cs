/*
 * Wizard entry for GHS labels. It offers a localized name and an icon looked up once from
 * application resources. On start it loads the wizard module, then asks the region manager to show
 * the wizard view in the main region.
 */
using System.Windows.Media;

using Prism.Regions;
using Prism.Modularity;
using TalbeRia.Infrastructure;

namespace TalbeRia.GHSWizard
{
    public class GHSWizard : IxtaVexWizard
    {
        IRegionManager _regionManager = null;
        IModuleManager _moduleManager = null;
        ImageSource _icon = null;

        public GHSWizard(IRegionManager regionManager, IModuleManager moduleManager)
        {
            _regionManager = regionManager;
            _moduleManager = moduleManager;

            // TryFindResource returns null when the key is absent, so the icon may be null.
            _icon = System.Windows.Application.Current.TryFindResource("TalbeRia.GHSWizard.Images.GHSlogo.png") as ImageSource;
        }

        public string Name => Properties.Resources.LabelWizard_GHS;

        public ImageSource Icon => _icon;

        public void Start(string region)
        {
            // Loading comes first because the module's Initialize registers the services and
            // places the wizard view that the navigation below relies on.
            _moduleManager.LoadModule(Shared.ModuleNames.GhsWizardModule);
            _regionManager.RequestNavigate(Shared.RegionNames.MainRegion, ViewNames.GhsWizardView);
        }
    }
}
