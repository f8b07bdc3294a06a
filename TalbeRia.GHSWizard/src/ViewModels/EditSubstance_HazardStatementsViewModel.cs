/*
 * Adds and removes hazard statements on the current product. The choices come from a catalogue
 * loaded from the repository in the background and applied on the UI context. Both commands
 * receive the selected items as an IList, cast each one to HazardStatement and test it with
 * Contains against product.HazardStatements. Adding skips statements that are already present, and
 * deleting ignores statements the product lacks.
 */
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using Prism.Commands;
using Prism.Regions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class EditSubstance_HazardStatementsViewModel : EditSubstanceViewModelBase
    {
        public EditSubstance_HazardStatementsViewModel(IRegionManager regionManager,
            IGhsRepository ghsRepo)
            : base(regionManager)
        {
            _addHazardStatementCommand = new DelegateCommand<IList>(OnAddHS);
            _deleteHazardStatementCommand = new DelegateCommand<IList>(OnDeleteHS);
            ghsRepo.GetHazardStatements()
                .ContinueWith(t => AvailableHazardStatements = t.Result, TaskScheduler.FromCurrentSynchronizationContext());
        }

        IEnumerable<HazardStatement> _availableHazardStatements;
        readonly ICommand _addHazardStatementCommand;
        readonly ICommand _deleteHazardStatementCommand;

        public ICommand AddHazardStatementCommand => _addHazardStatementCommand;
        public ICommand DeleteHazardStatementCommand => _deleteHazardStatementCommand;
        public IEnumerable<HazardStatement> AvailableHazardStatements
        {
            get => _availableHazardStatements;
            private set => SetProperty(ref _availableHazardStatements, value);
        }


        private void OnAddHS(IList obj)
        {
            var product = Product;
            // Filtering with Contains keeps statements already on the product from being added
            // again. For example, with H1 present and H1, H2 selected, only H2 is added.
            var hazStatements = obj.Cast<HazardStatement>().Where(x => !product.HazardStatements.Contains(x)).ToArray();
            foreach (var p in hazStatements)
            {
                product.HazardStatements.Add(p);
            }
        }

        private void OnDeleteHS(IList obj)
        {
            var selHS = obj.Cast<HazardStatement>();
            var product = Product;

            // ToArray runs the lazy Where, which reads product.HazardStatements, before anything
            // is removed. Without it the query would enumerate a collection that is being
            // modified.
            var toDelete = selHS.Where(c => product.HazardStatements.Contains(c)).ToArray();
            foreach (var p in toDelete)
                product.HazardStatements.Remove(p);
        }
    }
}
