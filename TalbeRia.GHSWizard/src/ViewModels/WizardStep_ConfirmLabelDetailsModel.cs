using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using TalbeRia.Shared.Utils;
using Prism.Commands;
using Prism.Regions;

namespace TalbeRia.GHSWizard.ViewModels
{
    /// <summary>
    /// Second step of GHS wizard where label information is displayed from the database.
    /// It will also allow to modify the information if needed and regenerate the label.
    /// </summary>
    public class WizardStep_ConfirmLabelDetailsModel : WizardStepViewModel
    {
        /// <summary>
        /// Dependency on IRegionManager.
        /// </summary>
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Dependency on IGhsRepository.
        /// </summary>
        private readonly IGhsRepository _repo;

        /// <summary>
        /// Backing field for <see cref="Product" /> property.
        /// </summary>
        private Product _product;

        /// <summary>
        /// Confirm label details model constructor.
        /// </summary>
        /// <param name="productRepo">Injected IGhsRepository implementation.</param>
        /// <param name="regionManager">Injected IRegionManager.</param>
        public WizardStep_ConfirmLabelDetailsModel(IGhsRepository productRepo, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _repo          = productRepo;

            MoveToNextStep  = new DelegateCommand(NextStep);
            // ObservesProperty re-queries CanEdit whenever Product is replaced, so the Edit button
            // follows the product shown; changes inside the same Product object do not re-query
            // it.
            EditCommand     = new DelegateCommand(Edit, CanEdit).ObservesProperty(() => Product);
            CopyCommand     = new DelegateCommand(Copy);
            // Like EditCommand, CanViewSDS is re-evaluated only when the Product reference
            // changes, not when its SDS is set later.
            ViewSDSCommand  = new DelegateCommand(ViewSDS, CanViewSDS).ObservesProperty(() => Product);
        }

        /// <summary>
        /// Select label command property. Corresponting ICommand will be bound to Select Label button command.
        /// If pressed then wizard will move to next step - generating label.
        /// </summary>
        public ICommand MoveToNextStep { get; }

        /// <summary>
        /// Command to edit existing substance.
        /// </summary>
        public ICommand EditCommand { get; }

        /// <summary>
        /// Command to copy product details.
        /// </summary>
        public ICommand CopyCommand { get; }

        /// <summary>
        /// Command to view SDS document for product.
        /// </summary>
        public ICommand ViewSDSCommand { get; }

        /// <summary>
        /// Product that's being displayed for dosing label.
        /// </summary>
        public Product Product
        {
            get { return _product; }
            set
            {
                // The statement lists are raised only when SetProperty reports a real change;
                // assigning the same instance again leaves the bound lists untouched.
                if (SetProperty(ref _product, value))
                {
                    // Both statement properties are computed from _product on each read, so the
                    // view sees new lists only after these notifications.
                    RaisePropertyChanged(nameof(ProductHazardStatements));
                    RaisePropertyChanged(nameof(ProductPrecautionaryStatements));
                }
            }
        }

        /// <summary>
        /// Source for product hazard statements collection.
        /// </summary>
        public IEnumerable<HazardStatement> ProductHazardStatements =>
            _product?.HazardStatements?.OrderBy(p => p.HazardStatementCode);

        /// <summary>
        /// Source for product precautionary statements collection, with the product's texts in
        /// their placeholders.
        /// </summary>
        public IEnumerable<ProductPrecautionaryStatement> ProductPrecautionaryStatements =>
            _product?.PrecautionaryStatements?.OrderBy(p => p.PrecautionaryStatement.PrecautionaryStatementCode);

        /// <summary>
        /// Performs logic when navigated to this view.
        /// </summary>
        /// <param name="navigationContext">Context in which navigation occured.</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // If Parameters is not empty then...
            // Proceed with action.
            if (navigationContext.Parameters == null || !navigationContext.Parameters.Any()) return;

            // Product.
            if (navigationContext.Parameters[Constants.ParameterSelectedProduct] is Product asProduct) Product = asProduct;

            // Edit product.
            if (navigationContext.Parameters[Constants.ParameterEditProduct] is Product editProduct) Product = editProduct;
        }

        /// <summary>
        /// Goes to next wizard step.
        /// </summary>
        private void NextStep()
        {
            // This step passes no parameters forward; the next step gets nothing from here through
            // navigation.
            WizardNavigationService.GoToNextStep(null);
        }

        /// <summary>
        /// Method to decide whether this product can be edited.
        /// </summary>
        /// <returns>True if edit allowed, false otherwise.</returns>
        private bool CanEdit() => Product?.ID >= 10_000;

        /// <summary>
        /// Method that executes on edit command.
        /// </summary>
        private void Edit()
        {
            var navParams = new NavigationParameters();
            // The edit view gets a copy, so changes there do not touch the Product shown here
            // until it comes back through navigation.
            navParams.Add(Constants.ParameterEditProduct, _product.Copy());
            _regionManager.RequestNavigate(GhsWizardModule.GhsContentRegion, GhsWizardModule.EditSubstanceView, navParams);
        }

        /// <summary>
        /// Method that executes on copy command.
        /// </summary>
        private void Copy()
        {
            // Unlike Edit, which relies on CanEdit, Copy has no CanExecute and so checks for a
            // missing product itself.
            if (_product == null) return;
            var navParams = new NavigationParameters();
            // The copy is given -1, unlike Edit's Copy(), so the edit view receives it as a
            // product separate from the one shown here.
            navParams.Add(Constants.ParameterEditProduct, _product.Copy(-1));
            _regionManager.RequestNavigate(GhsWizardModule.GhsContentRegion, GhsWizardModule.EditSubstanceView, navParams);
        }

        /// <summary>
        /// Command to view SDS document in default browser.
        /// </summary>
        private void ViewSDS()
        {
            // CanViewSDS lets an empty string through, so the empty case is stopped here before
            // the browser is asked to open it.
            if (string.IsNullOrEmpty(_product?.SDS?.Document)) return;
            OSUtils.OpenInDefaultBrowser(_product.SDS.Document);
        }

        /// <summary>
        /// Method to decide whether SDS can be viewed.
        /// </summary>
        /// <returns><c>True</c> if there is URL to SDS document.</returns>
        private bool CanViewSDS() => _product?.SDS?.Document != null;
    }
}
