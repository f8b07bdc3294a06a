/*
 * Lets the user choose, add or edit the product's supplier, and flags a missing supplier as a
 * validation error. The supplier list is loaded from the repository in the background. It is
 * loaded again each time the repository reports a supplier change, and the result is applied on
 * the UI synchronization context. SelectedSupplier reads and writes Product.Supplier directly, so
 * the view model holds no separate selection. The supplier check runs when the supplier is set and
 * when a ProductSavingEvent is published. ErrorsContainer then raises ErrorsChanged for
 * INotifyDataErrorInfo bindings.
 */
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Events;
using TalbeRia.GHSWizard.Models;
using TalbeRia.Infrastructure.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class EditSubstance_GeneralViewModel : EditSubstanceViewModelBase, INotifyDataErrorInfo
    {
        public EditSubstance_GeneralViewModel(IRegionManager regionManager,
            IGhsRepository ghsRepo,
            IEventAggregator eventAggregator)
            : base(regionManager)
        {
            // Editing is enabled only for a non-stock supplier. CanExecute is not recomputed on
            // its own, so it is re-raised in the SelectedSupplier setter and in OnProductChanged.
            _editSupplierCommand = new DelegateCommand(OnEditSupplier, () => Product?.Supplier != null && !Product.Supplier.IsStock);
            _addSupplirCommand = new DelegateCommand(OnAddSupplier);
            _supplierEditRequest = new InteractionRequest<SupplierEditRequest>();
            // FromCurrentSynchronizationContext captures the constructing thread's context, so
            // AvailableSuppliers is set and its change is raised on that thread. Constructing the
            // view model on a thread with no synchronization context throws.
            ghsRepo.GetSuppliers()
                .ContinueWith(t => AvailableSuppliers = t.Result, TaskScheduler.FromCurrentSynchronizationContext());
            ghsRepo.SuppliersChanged += GhsRepo_SuppliersChanged;
            // The callback receives the property name whose errors changed and forwards it as the
            // ErrorsChanged argument.
            _errorsContainer = new ErrorsContainer<ValidationResult>(p => { ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(p)); });
            eventAggregator.GetEvent<ProductSavingEvent>().Subscribe(OnProductSaving);
        }

        /// <summary>
        /// The current selection is saved before the list is replaced, then looked up again by Id
        /// so it points at the new instance. If the supplier is gone, SingleOrDefault returns null
        /// and the setter clears Product.Supplier.
        /// </summary>
        private void GhsRepo_SuppliersChanged(IGhsRepository arg1, EntityChange<Supplier> arg2)
        {
            arg1.GetSuppliers().ContinueWith(t =>
            {
                var supp = SelectedSupplier;
                AvailableSuppliers = t.Result;
                if (supp != null)
                    SelectedSupplier = AvailableSuppliers.SingleOrDefault(x => x.Id == supp.Id);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        IEnumerable<Supplier> _availableSuppliers;

        private void OnProductSaving(Product obj)
        {
            CheckSupplier();
        }

        /// <summary>
        /// Produces at most one error, when no supplier is chosen. Otherwise it clears any earlier
        /// error for SelectedSupplier.
        /// </summary>
        void CheckSupplier()
        {
            List<ValidationResult> validationResults = new List<ValidationResult>();

            if (SelectedSupplier == null)
            {
                validationResults.Add(new ValidationResult(false, "Please choose a supplier"));
            }

            if (validationResults.Count > 0)
                _errorsContainer.SetErrors(() => SelectedSupplier, validationResults);
            else
                _errorsContainer.ClearErrors(() => SelectedSupplier);
        }

        private readonly DelegateCommand _editSupplierCommand;
        private readonly DelegateCommand _addSupplirCommand;
        private readonly InteractionRequest<SupplierEditRequest> _supplierEditRequest;
        private readonly ErrorsContainer<ValidationResult> _errorsContainer;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public ICommand EditSupplierCommand => _editSupplierCommand;
        public ICommand AddSupplierCommand => _addSupplirCommand;
        public IInteractionRequest SupplierEditRequest => _supplierEditRequest;

        public IEnumerable<Supplier> AvailableSuppliers
        {
            get => _availableSuppliers;
            private set => SetProperty(ref _availableSuppliers, value);
        }

        public Supplier SelectedSupplier
        {
            get => Product?.Supplier;
            set
            {
                // The early return skips notifications and revalidation when there is no product
                // or the same instance is assigned again.
                if (Product == null || Product.Supplier == value)
                    return;
                Product.Supplier = value;
                _editSupplierCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(SelectedSupplier));
                CheckSupplier();
            }
        }

        private void OnAddSupplier()
        {
            var request = new SupplierEditRequest { Supplier = Supplier.CreateNew(), Title = "Add supplier" };
            _supplierEditRequest.Raise(request);
        }
        private void OnEditSupplier()
        {
            // SelectedSupplier is non-null here only because the command's CanExecute requires a
            // supplier.
            var request = new SupplierEditRequest { Supplier = SelectedSupplier.Copy(), Title = "Edit supplier" };
            _supplierEditRequest.Raise(request);
        }

        /// <summary>
        /// Errors from the previous product are cleared without revalidating, so a new product
        /// shows no error until a save or a supplier change.
        /// </summary>
        protected override void OnProductChanged(Product oldProduct, Product newProduct)
        {
            RaisePropertyChanged(nameof(SelectedSupplier));
            _errorsContainer.ClearErrors(() => SelectedSupplier);
            _editSupplierCommand.RaiseCanExecuteChanged();
        }

        public bool HasErrors => _errorsContainer.HasErrors;
        public IEnumerable GetErrors(string propertyName) => _errorsContainer.GetErrors(propertyName);
    }
}
