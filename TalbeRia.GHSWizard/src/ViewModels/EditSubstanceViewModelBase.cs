/*
 * Keeps Product in step with the Context of the edit-substance region and gives subclasses a hook
 * each time it changes. The classification view model builds on this: it loads the selectable
 * hazard categories asynchronously and copies selected categories into, or removes them from, the
 * current product's HazardCategories.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class EditSubstanceViewModelBase : BindableBase
    {
        private Product _product;

        public EditSubstanceViewModelBase(IRegionManager regionManager)
        {
            // The region is looked up by name here, so it must already be registered when this
            // view model is constructed.
            regionManager.Regions[GhsWizardModule.EditSubstanceRegion].PropertyChanged += OnRegionManagerPropertyChanged;
        }

        public Product Product
        {
            get
            {
                return _product;
            }
            private set
            {
                // The old value is captured before SetProperty overwrites the field, so
                // OnProductChanged receives both the previous and the new product.
                var oldProduct = _product;
                if (SetProperty(ref _product, value))
                    OnProductChanged(oldProduct, value);
            }
        }

        void OnRegionManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Context")
            {
                // If the new Context is not a Product, the cast yields null and Product becomes
                // null.
                Product = (sender as IRegion).Context as Product;
            }
        }

        /// <summary>
        /// Runs only when SetProperty reports a real change, so assigning the same product again
        /// does not call it.
        /// </summary>
        protected virtual void OnProductChanged(Product oldProduct, Product newProduct)
        {
        }
    }

    public class EditSubstance_ClassificationViewModel : EditSubstanceViewModelBase
    {
        private IEnumerable<HazardCategory> _availableCategories;
        private ICommand _addCommand;
        private ICommand _deleteCommand;

        public EditSubstance_ClassificationViewModel(IRegionManager regionManager, IGhsRepository ghsRepo)
            : base(regionManager)
        {
            _addCommand = new DelegateCommand<System.Collections.IList>(AddCategory);
            _deleteCommand = new DelegateCommand<System.Collections.IList>(DeleteCategory);

            // The continuation runs on the synchronization context captured here, so
            // AvailableCategories is set on the constructing thread. If the load faults, reading
            // Result throws inside the continuation and AvailableCategories stays unset.
            ghsRepo.GetHazardCategories()
                .ContinueWith(c => AvailableCategories = c.Result, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public ICommand AddCategoryCommand
        {
            get
            {
                return _addCommand;
            }
        }

        public ICommand DeleteCategoryCommand
        {
            get
            {
                return _deleteCommand;
            }
        }

        public IEnumerable<HazardCategory> AvailableCategories
        {
            get
            {
                return _availableCategories;
            }
            private set
            {
                SetProperty(ref _availableCategories, value);
            }
        }

        void AddCategory(System.Collections.IList list)
        {
            // Categories already on the product are skipped, so selecting [A, B] when A is present
            // adds only B. ToArray finishes the filtering before the loop changes the collection.
            // Product must be set before this command runs.
            foreach (var item in list.Cast<HazardCategory>().Where(c => !Product.HazardCategories.Contains(c)).ToArray())
            {
                Product.HazardCategories.Add(item);
            }
        }

        void DeleteCategory(System.Collections.IList list)
        {
            // Only categories present on the product are removed, and ToArray finishes the
            // filtering before any removal changes the collection.
            foreach (var item in list.Cast<HazardCategory>().Where(c => Product.HazardCategories.Contains(c)).ToArray())
            {
                Product.HazardCategories.Remove(item);
            }
        }
    }
}
