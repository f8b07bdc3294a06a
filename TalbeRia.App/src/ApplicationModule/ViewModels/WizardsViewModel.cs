/*
 * Lists every wizard registered in the Unity container and starts the chosen one in the main
 * region. A help command opens the help link for the wizards screen.
 */
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.ViewModels;
using TalbeRia.PipeWizard;
using Unity;
using Prism.Commands;
using Prism.Regions;
using System.Linq;
using System.Windows.Input;

using static TalbeRia.Shared.RegionNames;
using static TalbeRia.Shared.Utils.OSUtils;
using static TalbeRia.Shared.HelpLinks;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    public class WizardsViewModel : HeaderedViewModel
    {
        private IxtaVexWizard[] _labelWizards;
        private DelegateCommand<IxtaVexWizard> _startWizardCommand;

        public WizardsViewModel(IUnityContainer container,IRegionManager regionManager) : base(regionManager)
        {
            // Resolves all named IxtaVexWizard registrations once; wizards registered later are not
            // picked up.
            _labelWizards = container.ResolveAll<IxtaVexWizard>().ToArray();
            // The command parameter is the wizard bound in the view, and StartWizard passes the
            // main region name to its Start.
            _startWizardCommand = new DelegateCommand<IxtaVexWizard>(StartWizard);
            _helpCommand = new DelegateCommand(GoToHelpLink);
        }     

        public IxtaVexWizard[] LabelWizards 
        {
            get { return _labelWizards; }
        }

        public ICommand StartWizardCommand 
        {
            get { return _startWizardCommand; }
        }

        private void StartWizard(IxtaVexWizard c) 
        {
            c.Start(MainRegion);
        }

        private void GoToHelpLink() 
        {
            // WIZARDS_VIEW picks the help entry for this screen.
            ShowHelp(WIZARDS_VIEW);
        }

    }
}
