/*
 * Adds and removes precautionary statements on the current product, which stores them as
 * ProductPrecautionaryStatement wrappers. Adding takes catalogue PrecautionaryStatement items and
 * wraps each new one. Deleting takes wrappers and matches them by their underlying statement, not
 * by wrapper identity. The catalogue is loaded from the repository in the background and assigned
 * on the UI context.
 */
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Events;
using TalbeRia.GHSWizard.Models;
using Prism.Commands;
using Prism.Regions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class EditSubstance_PrecautionaryStatementsViewModel : EditSubstanceViewModelBase
    {
        public EditSubstance_PrecautionaryStatementsViewModel(IRegionManager regionManager,
            IGhsRepository ghsRepo,
            IGhsLocalizationProvider localizationProvider)
            : base(regionManager)
        {
            _localizationProvider = localizationProvider;
            _addPrecautionaryStatementCommand = new DelegateCommand<IList>(OnAddPS);
            _deletePrecautionaryStatementCommand = new DelegateCommand<IList>(OnDeletePS);
            ghsRepo.GetPrecautionaryStatements()
                .ContinueWith(t => AvailablePrecautionaryStatements = t.Result, TaskScheduler.FromCurrentSynchronizationContext());
        }

        IEnumerable<PrecautionaryStatement> _availablePrecautionaryStatements;
        readonly ICommand _addPrecautionaryStatementCommand;
        readonly ICommand _deletePrecautionaryStatementCommand;
        private readonly IGhsLocalizationProvider _localizationProvider;

        public ICommand AddPrecautionaryStatementCommand => _addPrecautionaryStatementCommand;
        public ICommand DeletePrecautionaryStatementCommand => _deletePrecautionaryStatementCommand;
        public IEnumerable<PrecautionaryStatement> AvailablePrecautionaryStatements
        {
            get => _availablePrecautionaryStatements;
            private set => SetProperty(ref _availablePrecautionaryStatements, value);
        }


        private void OnAddPS(IList obj)
        {
            var product = Product;
            // Each selected statement is compared with the statement inside every existing
            // wrapper. For example, with wrappers for P1 and P2 and a selection of P1, P3, only P3
            // is wrapped and added.
            var precStatements = obj.Cast<PrecautionaryStatement>().Where(x =>
                !product.PrecautionaryStatements.Select(p => p.PrecautionaryStatement).Contains(x)).ToArray();
            foreach (var p in precStatements)
            {
                // Each new wrapper gets the localization provider and the product's language, so
                // its text is shown in that language.
                var statement = new ProductPrecautionaryStatement(product, p) { LocalizationProvider = _localizationProvider };
                product.PrecautionaryStatements.Add(statement);
                // A product with no current language falls back to Language.Default.
                statement.SetCurrentLanguage(product.CurrentLanguage ?? Language.Default);
            }
        }

        private void OnDeletePS(IList obj)
        {
            // This command receives wrappers, unlike OnAddPS, which receives catalogue statements.
            var selPP = obj.Cast<ProductPrecautionaryStatement>();
            var product = Product;

            // Matching on the underlying statement removes every product wrapper that holds a
            // selected statement. ToArray finishes the query before the collection is modified.
            var toDelete = product.PrecautionaryStatements.Where(p => selPP.Select(pp => pp.PrecautionaryStatement).Contains(p.PrecautionaryStatement)).ToArray();
            foreach (var p in toDelete)
                product.PrecautionaryStatements.Remove(p);
        }

    }
}
