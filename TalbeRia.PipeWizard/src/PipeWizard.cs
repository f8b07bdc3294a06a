/*
 * Exposes the general pipe wizard as an IxtaVexWizard with a localized name and a shared icon;
 * starting it loads PipeWizardModule, then navigates the main region to that module's view by
 * name.
 */
using System.Windows;
using System.Windows.Media;

using Prism.Commands;
using Prism.Modularity;
using Prism.Regions;
using Unity;
using Prism.Events;
using TalbeRia.PipeWizard;
using TalbeRia.Infrastructure;
using TalbeRia.Shared;

namespace TalbeRia.PipeWizard
{
    public class PipeWizard : IxtaVexWizard
    {
        private IRegionManager m_RegionManager;
        private IModuleManager m_ModuleManager;
        private ImageSource m_Icon;

        public PipeWizard(IRegionManager regionManager, IModuleManager moduleManager)
        {
            m_RegionManager = regionManager;
            m_ModuleManager = moduleManager;
            // Looked up once, so Application.Current must exist; a missing or non-ImageSource
            // resource leaves Icon null.
            m_Icon = Application.Current.TryFindResource("ico_tools_24") as ImageSource;
        }

        public string Name
        {
            get { return Properties.Resources.LabelWizard_Pipe; }
        }

        public ImageSource Icon
        {
            get { return m_Icon; }
        }


        public void Start(string region)
        {
            // The module must load first, because its Initialize adds the view under the name
            // navigated to below.
            m_ModuleManager.LoadModule(ModuleNames.PipeWizardModule);
            m_RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.PipeWizardView, new NavigationParameters());
        }
    }
}
