/*
 * Base view model for wizard steps. Unity injects the navigation service through the
 * Dependency-marked property after construction. The INavigationAware members are virtual no-ops
 * that derived steps override, and each instance accepts reuse as the navigation target.
 */
using TalbeRia.GHSWizard.Services;
using Unity;
using Prism.Mvvm;
using Prism.Regions;

namespace TalbeRia.GHSWizard.ViewModels
{
	public class WizardStepViewModel : BindableBase, INavigationAware
	{
        private IWizardNavigationService wizardNavigationService;

		/// <summary>
		/// Being property-injected, the service is still null inside constructors, including
		/// derived ones.
		/// </summary>
		[Dependency]
		public IWizardNavigationService WizardNavigationService
		{
            get { return wizardNavigationService; }
            set { wizardNavigationService = value; }
		}

        #region INavigationAware

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public virtual void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public virtual void OnNavigatedTo(NavigationContext navigationContext)
		{
		}

		#endregion
	}
}
