using System;
using System.Collections.Generic;
using Prism.Regions;

namespace TalbeRia.GHSWizard.Services
{
    /// <summary>
    ///     Provides navigation information and services for wizard navigation using the region manager from prism.
    /// </summary>
    public interface IWizardNavigationService
    {
        #region Properties

        /// <summary>
        ///     Gets all known GHSWizard steps.
        /// </summary>
        IReadOnlyCollection<WizardStep> Steps { get; }

        /// <summary>
        ///     Gets the current wizard step.
        /// </summary>
        WizardStep CurrentStep { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        ///     Finds a wizard step by it's view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>The found step or null, if the view doesn't match a state.</returns>
        WizardStep FindStep(Uri view);

        /// <summary>
        ///     Forces navigation to the current step.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        void GoToCurrentStep(NavigationParameters parameters);

        /// <summary>
        ///     Navigates to a step.
        /// </summary>
        /// <param name="step">The step to navigate to.</param>
        /// <param name="parameters">The navigation parameters.</param>
        void GoToStep(WizardStep step, NavigationParameters parameters);

        /// <summary>
        ///     Navigates to the first step in a wizard.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        void GoToFirstStep(NavigationParameters parameters);

        /// <summary>
        ///     Forces navigation to the next step.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        void GoToNextStep(NavigationParameters parameters);

        /// <summary>
        ///     Navigates to the last step in a wizard.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        void GoToLastStep(NavigationParameters parameters);

        /// <summary>
        ///     Navigates to the previous step in a wizard journal.
        /// </summary>
        /// <returns><c>true</c> if the journal had a state to go back to.</returns>
        bool GoBack();

        #endregion Methods
    }
}
