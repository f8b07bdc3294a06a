using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Events;
using TalbeRia.GHSWizard.Models;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace TalbeRia.GHSWizard.ViewModels
{
    /// <summary>
    /// First step of GHS wizard. This step intends to show the substance search 
    /// field along with a button to add new substance to database (or none if it exists).
    /// 
    /// This viewmodel will also play part in displaying the list of found products.
    /// </summary>
    public class WizardStep_SubstanceSelectModel : WizardStepViewModel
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
        /// Dependency on Prism EventAggregator.
        /// </summary>
        private readonly IEventAggregator _ea;

        /// <summary>
        /// Backing field for <see cref="FoundProducts" /> binding property.
        /// </summary>
        private IReadOnlyCollection<FoundProduct> _substanceFound;

        /// <summary>
        /// Backing field for <see cref="SelectedProduct" /> property.
        /// </summary>
        private FoundProduct _chosenProduct;

        /// <summary>
        /// Last search filter from navigation, kept so repository change events can rerun the same
        /// search.
        /// </summary>
        private string _productFilter;

        /// <summary>
        /// Constructor method for SubstanceSelectModel.
        /// </summary>
        /// <param name="regionManager">Injected IRegionManager.</param>
        /// <param name="ghsRepo">Injected IGhsRepository.</param>
        /// <param name="eventAggregator">Inject Prism's IEventAggregator.</param>
        public WizardStep_SubstanceSelectModel(IRegionManager regionManager, IGhsRepository ghsRepo, IEventAggregator eventAggregator)
        {
            _regionManager    = regionManager;
            _repo             = ghsRepo;
            _ea               = eventAggregator;

            // Add handling for database changes.
            ghsRepo.ProductsChanged  += OnProductsSupplierChanged;
            // Any product or supplier change reruns the current search, so the found list and its
            // first selection refresh while this step exists.
            ghsRepo.SuppliersChanged += OnSuppliersChanged;

            // Define click command.
            MoveToNextStep = new DelegateCommand(NextStep); // no need to check for CanExecute.
            // No CanExecute here either; AddNewSubstance needs no selection, and NextStep checks
            // SelectedProduct itself.
            AddNewSubstanceCommand = new DelegateCommand(AddNewSubstance);
        }

        /// <summary>
        /// Select label command property. Corresponting ICommand will be bound to Select Label button command.
        /// If pressed then wizard will move to next step - generating label.
        /// </summary>
        public ICommand MoveToNextStep { get; }

        /// <summary>
        /// Returns command that shows dialog for inputing new substance details.
        /// </summary>
        public ICommand AddNewSubstanceCommand { get; }

        /// <summary>
        /// Collection of products that are being displayed in autocompletion list.
        /// </summary>
        public IReadOnlyCollection<FoundProduct> FoundProducts
        {
            get => _substanceFound;
            private set => SetProperty(ref _substanceFound, value);
        }

        /// <summary>
        /// Selected product from autocompletion list - each time this changes, listing below
        /// autocompletion list should change as well.
        /// </summary>
        public FoundProduct SelectedProduct
        {
            get => _chosenProduct;
            set => SetProperty(ref _chosenProduct, value);
        }

        /// <summary>
        /// Goes to next wizard step.
        /// </summary>
        private void NextStep()
        {
            // With nothing selected the button does nothing instead of loading a product.
            if (SelectedProduct == null) return;

            // Load selected product.
            _repo.GetProductById(SelectedProduct.Id).ContinueWith(t =>
            {
                // The continuation runs on the UI context, so subscribers and navigation run on
                // the UI thread. A faulted load throws from t.Result here and neither publishes
                // nor navigates.
                _ea.GetEvent<ProductSelectedEvent>().Publish(t.Result);

                // Go to next step.
                var navParams = new NavigationParameters();
                // The same loaded product that was published is passed on under the key the
                // confirm step reads on arrival.
                navParams.Add(Constants.ParameterSelectedProduct, t.Result);
                WizardNavigationService.GoToNextStep(navParams);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Navigates to the edit substance view with a new product.
        /// </summary>
        private void AddNewSubstance()
        {
            var navParams = new NavigationParameters();
            // A new product goes to the edit view under the same key used for editing an existing
            // one, so that view handles both cases through one parameter.
            navParams.Add(Constants.ParameterEditProduct, Product.CreateNew());
            _regionManager.RequestNavigate(GhsWizardModule.GhsContentRegion, GhsWizardModule.EditSubstanceView, navParams);
        }

        // Listen to changes
        private void OnProductsSupplierChanged(IGhsRepository sender, EntityChange<Product> arg)
        {
            // The change details in arg are not used; the whole search is simply repeated.
            FindProducts(_productFilter);
        }

        private void OnSuppliersChanged(IGhsRepository sender, EntityChange<Supplier> arg)
        {
            FindProducts(_productFilter);
        }

        /// <summary>
        /// Navigation without parameters keeps the previous filter and results. A parameter set
        /// without the search key, or with a non-string value, sets the filter to null before
        /// searching.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // If Parameters is not empty then...
            // Proceed with action.
            if (navigationContext.Parameters == null || !navigationContext.Parameters.Any()) return;

            // Pass it over view.
            _productFilter = navigationContext.Parameters[Constants.ParameterSearchedProduct] as string;
            FindProducts(_productFilter);
        }

        private void FindProducts(string filter)
        {
            // Results come back on the UI context because FoundProducts and SelectedProduct are
            // bound to the view.
            _repo.FindProducts(filter).ContinueWith(t =>
            {
                // Check if there was no error.
                if (t.IsFaulted) return;

                // Set sources.
                FoundProducts   = t.Result;
                // Each successful search selects its first result, replacing any earlier user
                // choice; an empty search lists nothing and selects nothing, and a failed one
                // keeps the previous list and selection.
                SelectedProduct = FoundProducts.FirstOrDefault();

            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
