/*
 * A wizard entry named "Generic" that, when started, loads the generic label assistant module on
 * demand and navigates the main region to its view.
 */
namespace TalbeRia.GenericLabelWizard
{
    using TalbeRia.App;
    using TalbeRia.Infrastructure;
    using TalbeRia.Shared;
    using Prism.Modularity;
    using Prism.Regions;
    using System.Windows;
    using System.Windows.Media;

    public class GenericLabelWizard : IxtaVexWizard
    {
        private IRegionManager _regionManager;
        private IModuleManager _moduleManager;
        private ImageSource image;

        public GenericLabelWizard(IRegionManager regionManager, IModuleManager moduleManager)
        {
            _regionManager = regionManager;
            _moduleManager = moduleManager;
            // TryFindResource returns null when the resource is missing, so Icon can be null.
            image = Application.Current.TryFindResource(Constants.SSLEditorShapeIcon) as ImageSource;
        }

        public string Name
        {
            get
            {
                return "Generic";
            }
        }

        public ImageSource Icon => image;

        public void Start(string region)
        {
            _moduleManager.LoadModule(ModuleNames.GenericLabelAssistantModule);
            NavigationParameters parameters = new NavigationParameters();
            // Navigation always targets MainRegion with empty parameters, whatever region Start
            // receives.
            _regionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.GenericLabelAssistantView, parameters);
        }
    }
}
