using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Regions;
using TalbeRia.GHSWizard.Views;

namespace TalbeRia.GHSWizard.Services
{
    /// <summary>
    /// Wizard navigation with a fixed sequence of steps, all shown in the GHS content region.
    /// </summary>
    public class WizardNavigationService : IWizardNavigationService
    {
        private readonly WizardNavigator _navigator;

        /// <summary>
        /// Standard constructor of this class
        /// </summary>
        /// <param name="regionManager">region manager used for navigation</param>
        public WizardNavigationService(IRegionManager regionManager)
        {
            _navigator = new WizardNavigator(regionManager);
            BuildWizardNavigation(_navigator);
        }

        /// <summary>
        /// Gets all wizard steps
        /// </summary>
        public IReadOnlyCollection<WizardStep> Steps => _navigator.Steps;

        /// <summary>
        /// Gets the current step
        /// </summary>
        public WizardStep CurrentStep => _navigator.CurrentStep;

        /// <summary>
        /// Searches the step which navigates to the given view.
        /// </summary>
        /// <param name="view">view</param>
        /// <returns>The searched step or <code>NULL</code> if no step can be found</returns>
        public WizardStep FindStep(Uri view)
        {
            // SingleOrDefault throws if two steps share the same view, so each view may be
            // registered only once.
            return Steps.SingleOrDefault(c => c.View.View == view);
        }

       /// <summary>
        /// Navigate to the passed step.
        /// </summary>
        /// <param name="step">Step to navigate</param>
        /// <param name="parameters">pass navigation Parameters</param>
        public void GoToStep(WizardStep step, NavigationParameters parameters)
        {
            _navigator.GoToStep(step, parameters);
        }

        /// <summary>
        /// Navigates to the first step.
        /// </summary>
        /// <param name="parameters">pass navigate Parameters</param>
        public void GoToFirstStep(NavigationParameters parameters)
        {
            _navigator.GoToFirstStep(parameters);
        }

        /// <summary>
        /// Navigates to the last step of the wizard sequence.
        /// </summary>
        /// <param name="parameters">pass navigate Parameters</param>
        public void GoToLastStep(NavigationParameters parameters)
        {
            _navigator.GoToLastStep(parameters);
        }

        /// <summary>
        /// Navigates to the next step.
        /// </summary>
        /// <param name="parameters">pass navigate Parameters</param>
        public void GoToNextStep(NavigationParameters parameters)
        {
            _navigator.GoToNextStep(parameters);
        }
        
        /// <summary>
        /// Refreshes the current step by navigating to its view again.
        /// </summary>
        public void GoToCurrentStep(NavigationParameters parameters)
        {
            // Does nothing when no step is current yet.
            _navigator.CurrentStep?.NavigateToView(_navigator.RegionManager, parameters);
        }

        /// <summary>
        /// Returns the navigator's result, which tells whether a step back was taken.
        /// </summary>
        public bool GoBack()
        {
            return _navigator.GoBack();
        }

        /// <summary>
        /// Adds steps to wizard navigation mechanics
        /// </summary>
        /// <param name="navigator">contains sequence of all steps</param>
        protected virtual void BuildWizardNavigation(WizardNavigator navigator)
        {
            // Step order here sets the wizard's page order: CAS number, substance, label details,
            // then supply.
            var contentRegion = new RegionWrapper(GhsWizardModule.GhsContentRegion);

            navigator.AddStep(new WizardStep(new ViewWrapper(GhsWizardView.CASNumberStep, contentRegion)));
            navigator.AddStep(new WizardStep(new ViewWrapper(GhsWizardView.SubstanceSelectStep, contentRegion)));
            navigator.AddStep(new WizardStep(new ViewWrapper(GhsWizardView.ConfirmLabelDetailsStep, contentRegion)));
            navigator.AddStep(new WizardStep(new ViewWrapper(GhsWizardView.SupplySelectStep, contentRegion)));
        }
    }
}
