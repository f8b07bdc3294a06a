/*
 * Keeps wizard steps in insertion order in a linked list and tracks the current node, moving
 * forward, backward or to a chosen step. Each move asks the target step to navigate its view
 * through the shared region manager. Steps must be added with AddStep before any GoTo call,
 * because the navigation methods take their nodes from the list.
 */
using Prism.Regions;
using System.Collections.Generic;

namespace TalbeRia.GHSWizard.Services
{
    public class WizardNavigator
    {
        private LinkedList<WizardStep> _steps;
        private LinkedListNode<WizardStep> _currentStep;
        public IRegionManager RegionManager { get; }
        public WizardStep CurrentStep => _currentStep?.Value;
        public IReadOnlyCollection<WizardStep> Steps => _steps;

        public WizardNavigator(IRegionManager regionManager)
        {
            RegionManager = regionManager;
            _steps = new LinkedList<WizardStep>();
        }

        public void AddStep(WizardStep step)
        {
            _steps.AddLast(step);
        }

        public void GoToStep(WizardStep step, NavigationParameters parameters)
        {
            // Find returns the first node whose step equals the argument, so a step added twice
            // resolves to its first position.
            _currentStep = _steps.Find(step);
            _currentStep.Value.NavigateToView(RegionManager, parameters);
        }

        public void GoToFirstStep(NavigationParameters parameters)
        {
            _currentStep = _steps.First;
            _currentStep.Value.NavigateToView(RegionManager, parameters);
        }

        public void GoToLastStep(NavigationParameters parameters)
        {
            _currentStep = _steps.Last;
            _currentStep.Value.NavigateToView(RegionManager, parameters);
        }

        public void GoToNextStep(NavigationParameters parameters)
        {
            // Does nothing before any step is current or when already at the last step. The
            // current node moves only after the navigation call returns.
            var next = _currentStep?.Next;
            if (next == null)
            {
                return;
            }

            next.Value.NavigateToView(RegionManager, parameters);
            _currentStep = next;
        }

        public bool GoBack()
        {
            if (_currentStep != null && _currentStep.Previous != null)
            {
                _currentStep = _currentStep.Previous;
                // Going back passes no navigation parameters.
                _currentStep.Value.NavigateToView(RegionManager, null);

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
