/*
 * Drives the substance editing view inside the wizard. A product arrives through navigation
 * parameters and is watched for validation errors, which decide whether saving is enabled; the
 * product is then saved or deleted through the repository. Saving validates first and may ask the
 * user to fill extra precautionary statement text. It then stores the product while a progress
 * notification is shown, and the store continuation closes that notification and navigates. Every
 * assignment to Product goes through its setter, which moves the ErrorsChanged subscription, so
 * the save command's enabled state stays current, including when Product is set to null on
 * navigating away.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Interactivity.InteractionRequest;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using TalbeRia.GHSWizard.DataAccess;
using System.Windows.Input;
using System.ComponentModel;
using TalbeRia.GHSWizard.Models;
using Prism.Events;
using TalbeRia.GHSWizard.Events;
using TalbeRia.Shared;
using TalbeRia.Infrastructure.Model;
using TalbeRia.GHSWizard.Services;
using TalbeRia.GHSWizard.Views;
using Prism.Logging;

namespace TalbeRia.GHSWizard.ViewModels
{
	public class EditSubstanceViewModel : BindableBase, INavigationAware
	{
		#region members

        DelegateCommand cancelCommand;
        DelegateCommand saveCommand;
        DelegateCommand deleteItemCommand;

        IEventAggregator eventAggrergator;

        IGhsRepository repository;

        /// <summary>
        /// Looked up once in the constructor; a completed deletion returns the wizard to this step.
        /// </summary>
        WizardStep selectStep;

        IWizardNavigationService wizardNavigationService;

        InteractionRequest<Confirmation> confirmDeletionRequest;
        InteractionRequest<ProcessNotification> savingNotificationRequest;
        InteractionRequest<AdditionalPrecautionaryStatementsFillRequest> additionalTextFillRequest;

        Product product;

        ILoggerFacade logger;
        /// <summary>
        /// Raised on each navigation that carries parameters, just before the new product is
        /// assigned.
        /// </summary>
        ViewNotification resetViewNotification;

        #endregion

		#region constructors

		public EditSubstanceViewModel(IWizardNavigationService wizardNavigationService, IGhsRepository ghsRepo, ILoggerFacade logger, IEventAggregator eventAggregator)
		{
			this.wizardNavigationService = wizardNavigationService;
            selectStep = this.wizardNavigationService.FindStep(GhsWizardView.SubstanceSelectStep);
            this.repository = ghsRepo;
            this.eventAggrergator = eventAggregator;

            this.cancelCommand = new DelegateCommand(CancelCommand_Executed);
            this.saveCommand = new DelegateCommand(SaveCommand_Executed, SaveCommand_CanExecute);
            // ObservesProperty re-queries delete availability whenever Product raises
            // PropertyChanged, so only the save command needs manual RaiseCanExecuteChanged calls.
            this.deleteItemCommand = new DelegateCommand(DeleteProduct_Executed, DeleteProduct_CanExecute)
                .ObservesProperty(() => Product);

            this.confirmDeletionRequest = new InteractionRequest<Confirmation>();
            this.additionalTextFillRequest = new InteractionRequest<AdditionalPrecautionaryStatementsFillRequest>();
            this.savingNotificationRequest = new InteractionRequest<ProcessNotification>();

            this.resetViewNotification = new ViewNotification();

            this.logger = logger;
        }

		#endregion

		#region public properties

		public Product Product
		{
            get { return product; }
            private set
            {
                // The old value is captured before SetProperty overwrites the field, so its
                // ErrorsChanged handler can be detached and a replaced product stops re-querying
                // the save command.
                var oldValue = product;

                // SetProperty returns false for the same instance, so reassigning it does not
                // attach the handler a second time.
                if (SetProperty(ref product, value, nameof(Product)))
                {
                    if (oldValue != null)
                        oldValue.ErrorsChanged -= Entity_ErrorsChanged;
                    if (product != null)
                        product.ErrorsChanged += Entity_ErrorsChanged;

                    ((DelegateCommandBase)saveCommand).RaiseCanExecuteChanged();
                }
            }
		}

        public ICommand CancelCommand => cancelCommand;

        public ICommand SaveCommand => saveCommand;

        public ICommand DeleteProductCommand => deleteItemCommand;

        public IInteractionRequest ConfirmDeletionRequest => confirmDeletionRequest;

        public IInteractionRequest AdditionalTextFillRequest => additionalTextFillRequest;

        public IInteractionRequest SavingNotification => savingNotificationRequest;

        public IViewNotification ResetViewNotification => resetViewNotification;

		#endregion

        #region private functions

        /// <summary>
        /// Re-enters the current step with no parameters; the edited product is not stored.
        /// </summary>
        void CancelCommand_Executed()
        {
            wizardNavigationService.GoToCurrentStep(null);
        }

        void SaveCommand_Executed()
        {
            // Validation runs before the event is published, so subscribers see current errors;
            // the event is published even when errors then stop the save.
            product.Validate();
            eventAggrergator.GetEvent<ProductSavingEvent>().Publish(product);

            if (product.HasErrors)
                return;

            // Where is lazy, so Any and OrderBy each evaluate the current NeedsAdditionalText
            // flags.
            var missingPrecautionaryStatements = product.PrecautionaryStatements.Where(p => p.NeedsAdditionalText);

            if (missingPrecautionaryStatements.Any())
            {
                var fillRequest = new AdditionalPrecautionaryStatementsFillRequest()
                {
                    Title = Properties.Resources.EditSubstanceView_AdditionalPrecautionaryStatementsFillRequest_Title,
                    ProductPrecautionaryStatements = missingPrecautionaryStatements.OrderBy(c => c.PrecautionaryStatement.PrecautionaryStatementCode).ToArray()
                };

                // StoreProduct runs whenever the dialog finishes; the callback does not inspect r.
                this.additionalTextFillRequest.Raise(fillRequest,
                    r =>
                    {
                        StoreProduct();
                    });
            }
            else
            {
                StoreProduct();
            }
        }

        void StoreProduct()
        {
            var notification = new ProcessNotification { Title = Properties.Resources.EditSubstanceViewEditStep_ItemsSavingNotification_Title, Content = Properties.Resources.EditSubstanceViewEditStep_ItemsSavingNotification_Message };
            // FromCurrentSynchronizationContext needs a current context, so this must be called on
            // the UI thread; the continuation then runs there and can navigate.
            repository.StoreProduct(product)
                .ContinueWith(antc =>
                {
                    // Done raises OnDone, which ProcessNotificationViewModel turns into
                    // FinishInteraction; it runs first so the progress dialog closes on failure as
                    // well as success.
                    notification.Done();
                    if (antc.IsFaulted)
                    {
                        logger.Log("Error while saving substance" + antc.Exception.Flatten().ToString(), Prism.Logging.Category.Exception, Prism.Logging.Priority.Medium);
                        // On failure the error is logged and the wizard goes back; no update event
                        // is published.
                        wizardNavigationService.GoBack();
                        return;
                    }

                    var entityChange = antc.Result;
                    var entity = entityChange.Entity;

                    // The third placeholder is empty when IsSuccessful is true and "not"
                    // otherwise.
                    logger.Log(string.Format("Stored product '{0}'. Action: {1}. Action successful: {2}. Product ID: {3}.", entity.Name, entityChange.Action, entityChange.IsSuccessful ? string.Empty : "not", entity.ID), Prism.Logging.Category.Info, Prism.Logging.Priority.None);

                    eventAggrergator.GetEvent<ProductUpdatedEvent>().Publish(entity);

                    // The entity from the repository result becomes the selected item when the
                    // current step is re-entered.
                    NavigationParameters parameters = new NavigationParameters();
                    parameters.Add(NavigationParameterKeys.SelectedItem, entity);

                    wizardNavigationService.GoToCurrentStep(parameters);
                },
                TaskScheduler.FromCurrentSynchronizationContext());

            // Shows the progress dialog, which stays open until the continuation calls Done.
            savingNotificationRequest.Raise(notification);
        }

        bool DeleteProduct_CanExecute()
        {
            // Null, unsaved (IsNew) and stock products cannot be deleted.
            return product != null && !product.IsNew && !product.IsStock;
        }

        void DeleteProduct_Executed()
        {
            var confirmation = new Confirmation { Title = Properties.Resources.EditSubstanceView_DeleteConfirmation_Title, Content = string.Format(Properties.Resources.EditSubstanceView_DeleteConfirmation_Message, product.Name) };
            confirmDeletionRequest.Raise(confirmation, c => {
                if (!c.Confirmed)
                    return;

                // Navigation to the selection step runs on the UI context whether or not the
                // delete task faulted.
                repository.DeleteProduct(product).ContinueWith(antc => wizardNavigationService.GoToStep(selectStep, null),
                    TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        #endregion

		#region INavigationAware

        public void OnNavigatedTo(NavigationContext navigationContext)
		{
			var parameters = navigationContext.Parameters;

            // A navigation without parameters keeps the current product and does not reset the
            // view.
            if (parameters == null || !parameters.Any())
				return;

            resetViewNotification.Raise();

            // The as cast yields null when the item is not a Product, which disables save and
            // delete.
            Product = navigationContext.Parameters[NavigationParameterKeys.SelectedItem] as Product;
        }

        /// <summary>
        /// Returning true lets the region reuse this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Going through the setter also detaches the ErrorsChanged handler from the product
            // being left.
            Product = null;
        }

		#endregion

		private void Entity_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
		{
			((DelegateCommandBase)saveCommand).RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Re-queried by the Product setter and by Entity_ErrorsChanged.
		/// </summary>
		private bool SaveCommand_CanExecute()
		{
            if (product == null)
                return false;

			return !product.HasErrors;
		}
	}
}
