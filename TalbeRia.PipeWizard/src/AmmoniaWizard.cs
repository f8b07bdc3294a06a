/*
 * Exposes the ammonia pipe wizard as an IxtaVexWizard with a localized name and a shared icon;
 * starting it loads AmmoniaWizardModule, then navigates the main region to that module's view by
 * name.
 */
using System.Windows;
using System.Windows.Media;
using Prism.Modularity;
using Prism.Regions;
using Unity;
using TalbeRia.PipeWizard;
using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using TalbeRia.PipeWizard.DataAccess;
using TalbeRia.PipeWizard.Views;

namespace TalbeRia.PipeWizard
{
    public class AmmoniaWizard : IxtaVexWizard
    {
        private IRegionManager m_RegionManager;
        private IModuleManager m_ModuleManager;
        private ImageSource m_Icon;

        public AmmoniaWizard(IRegionManager regionManager, IModuleManager moduleManager)
        {
            m_RegionManager = regionManager;
            m_ModuleManager = moduleManager;
            // Looked up once, so Application.Current must exist; a missing or non-ImageSource
            // resource leaves Icon null.
            m_Icon = Application.Current.TryFindResource("ico_tools_24") as ImageSource;
        }

        public string Name
        {
            get { return Properties.Resources.LabelWizard_Ammonia; }
        }

        public ImageSource Icon
        {
            get { return m_Icon; }
        }


        public void Start(string region)
        {
            // The module must load first, since its Initialize adds the view under the name the
            // navigation below looks up.
            m_ModuleManager.LoadModule(ModuleNames.AmmoniaWizardModule);
            m_RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.AmmoniaWizardView, new NavigationParameters());
        }
    }
}
