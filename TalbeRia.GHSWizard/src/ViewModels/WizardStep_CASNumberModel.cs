/*
 * Wizard step that takes a CAS number from its search command and moves to the next wizard step
 * with it as a navigation parameter.
 */
using System.Windows.Input;
using TalbeRia.GHSWizard.Services;
using Unity;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Regions;

namespace TalbeRia.GHSWizard.ViewModels
{
	public class WizardStep_CASNumberModel : WizardStepViewModel
	{
        ICommand searchCommand;

        public WizardStep_CASNumberModel()
		{
            // Only creates the command; the injected navigation service is read when the command
            // executes, after property injection has run.
            searchCommand = new DelegateCommand<string>(Search_Executed);
		}

        public ICommand SearchCommand => searchCommand;

        void Search_Executed(string casNumber)
        {
            NavigationParameters parameters = new NavigationParameters();
            // The command argument is passed on unchecked, null or empty included, under the
            // CASNumber key.
            parameters.Add(NavigationParameterKeys.CASNumber, casNumber);

            WizardNavigationService.GoToNextStep(parameters);
        }
	}
}
