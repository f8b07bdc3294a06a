/*
 * Wizard entry screen. When navigated to, it records a screen view and then steers the wizard
 * service. If the journal's current entry is the wizard view, it starts at the first step;
 * otherwise it resumes the current step. Back asks the wizard service to step back first and falls
 * back to the region journal. Help opens a fixed help page.
 */
using TalbeRia.GHSWizard.Services;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Regions;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class GhsWizardStartViewModel : HeaderedViewModel
	{
		public GhsWizardStartViewModel(IWizardNavigationService wizardNavigationService, IRegionManager regionManager, IAppTracker appTracker)
			: base(regionManager)
		{
			_wizardNavigationService = wizardNavigationService;
			_appTracker = appTracker;
			_helpCommand = new DelegateCommand(OnHelp);
		}

		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			_appTracker.TrackScreenView("ghs-wizard");
			// A null anywhere in the navigation chain makes this comparison false, so the wizard
			// resumes the current step.
			if (navigationContext?.NavigationService?.Journal?.CurrentEntry?.Uri == ViewNames.GhsWizardView)
			{
				_wizardNavigationService.GoToFirstStep(null);
			}
			else
			{
				_wizardNavigationService.GoToCurrentStep(null);
			}
		}

		protected override void GoBack()
		{
			// The region journal is used only when the wizard service reports it could not step
			// back. If the journal cannot go back either, nothing happens.
			if (_wizardNavigationService.GoBack() == false)
			{
				if (NavigationService != null && NavigationService.Journal.CanGoBack)
					NavigationService.Journal.GoBack();
			}
		}

		private readonly IWizardNavigationService _wizardNavigationService;
		private readonly IAppTracker _appTracker;

		private void OnHelp()
		{
			ShowHelp("part3/part3--project-control-centre/ghs-wizard.htm");
		}
	}
}
