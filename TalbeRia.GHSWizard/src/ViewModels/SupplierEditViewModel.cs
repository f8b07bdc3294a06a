/*
 * Runs the supplier edit dialog shown through an interaction request. The incoming
 * SupplierEditRequest supplies the Supplier, and its validation errors drive whether the save
 * command is enabled. Save validates and stores the supplier, delete asks for confirmation and
 * removes it, and cancel clears it. Each path ends by calling FinishInteraction, on the UI context
 * where a task is involved, so the dialog host must set it before any command runs.
 */
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading.Tasks;
using TalbeRia.Infrastructure.Model;
using Prism.Logging;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class SupplierEditViewModel : BindableBase, IInteractionRequestAware
    {
        IGhsRepository repository;
        ILoggerFacade logger;

        SupplierEditRequest notification;
        Supplier supplier;

        public SupplierEditViewModel(IGhsRepository ghsRepo, ILoggerFacade logger)
        {
            this.saveCommand = new DelegateCommand(Save, CanSave);
            this.cancelCommand = new DelegateCommand(Cancel);
            this.deleteSupplierCommand = new DelegateCommand(DeleteSupplier, CanDeleteSupplier)
                .ObservesProperty(() => Supplier);
            this.repository = ghsRepo;
            this.logger = logger;

            this.confirmDeletionRequest = new InteractionRequest<Confirmation>();
        }

        public Supplier Supplier
        {
            get { return supplier; }
            private set {
                var oldValue = supplier;

                // SetProperty returns false for the same instance, so the handler is attached once
                // per supplier after the old one is detached.
                if (SetProperty(ref supplier, value, nameof(Supplier)))
                {
                    if (oldValue != null)
                        oldValue.ErrorsChanged -= Entity_ErrorsChanged;
                    if (supplier != null)
                        supplier.ErrorsChanged += Entity_ErrorsChanged;

                    ((DelegateCommandBase)saveCommand).RaiseCanExecuteChanged();
                }
            }
        }

        #region IInteractionRequestAware members
        /// <summary>
        /// Supplied by the interaction host and invoked directly by every finishing path.
        /// </summary>
        Action finishInteraction;
        DelegateCommand saveCommand;
        DelegateCommand cancelCommand;
        DelegateCommand deleteSupplierCommand;
        InteractionRequest<Confirmation> confirmDeletionRequest;

        public ICommand SaveCommand
        {
            get { return saveCommand; }
        }
        public ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        public ICommand DeleteSupplierCommand { get { return deleteSupplierCommand; } }

        public IInteractionRequest ConfirmDeletionRequest { get { return confirmDeletionRequest; } }

        public Action FinishInteraction
        {
            get { return finishInteraction; }
            set { finishInteraction = value; }
        }
        public INotification Notification
        {
            get { return notification; }
            set
            {
                // Any notification other than a SupplierEditRequest becomes null and clears
                // Supplier, disabling save and delete.
                notification = value as SupplierEditRequest;
                RaisePropertyChanged("Notification");
                ProcessNotification(notification);
            }
        }
        #endregion

        private void ProcessNotification(SupplierEditRequest notification)
        {
            this.Supplier = notification?.Supplier;
        }

        private void Cancel()
        {
            // Clearing Supplier detaches its ErrorsChanged handler; no edits on the supplier
            // object are reverted.
            this.Supplier = null;
            this.FinishInteraction();
        }

        private void Save()
        {
            // A supplier with errors keeps the dialog open: nothing is stored and
            // FinishInteraction is not called.
            supplier.Validate();
            if (supplier.HasErrors)
                return;

            // The dialog closes after the store task completes, faulted or not, and a failure is
            // only logged; unlike Cancel, Supplier is not cleared.
            repository.StoreSupplier(supplier).ContinueWith(antc =>
            {
                if (antc.IsFaulted)
                {
                    logger.Log("Error while saving supplier" + antc.Exception.Flatten().ToString(), Prism.Logging.Category.Exception, Prism.Logging.Priority.Medium);
                }
                this.FinishInteraction();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private bool CanDeleteSupplier()
        {
            // New and stock suppliers cannot be deleted; ObservesProperty re-queries this when
            // Supplier changes.
            return supplier != null && !supplier.IsNew && !supplier.IsStock;
        }

        private void DeleteSupplier()
        {
            var confirmation = new Confirmation { Title = Properties.Resources.SupplierEditView_DeleteConfirmation_Title, Content = string.Format(Properties.Resources.SupplierEditView_DeleteConfirmation_Message, supplier.Name) };
            confirmDeletionRequest.Raise(confirmation, c => {
                if (!c.Confirmed)
                    return;

                // The dialog closes once deletion completes, without inspecting whether the task
                // faulted.
                repository.DeleteSupplier(supplier).ContinueWith(antc => this.FinishInteraction(),
                    TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        private void Entity_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            saveCommand.RaiseCanExecuteChanged();
        }

        private bool CanSave()
        {
            // With no supplier, supplier?.HasErrors is null, !null is null and null == true is
            // false, so save is disabled; with HasErrors false the result is true.
            return !supplier?.HasErrors == true;
        }
    }
}
