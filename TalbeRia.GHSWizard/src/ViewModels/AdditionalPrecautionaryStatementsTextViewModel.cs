/*
 * Backs a Prism interaction popup for adding extra text to the product precautionary statements
 * carried by the request. Each statement is wrapped in its own view model, and each starts on the
 * first entry of AvailableLanguages. The languages load asynchronously from the repository while
 * the request arrives through Notification, and either may come first, so both paths assign the
 * starting language. Saving adds the built texts to each underlying statement, writes the
 * statements back onto the request and ends the interaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;

namespace TalbeRia.GHSWizard.ViewModels
{
	public class AdditionalPrecautionaryStatementsTextViewModel : BindableBase, IInteractionRequestAware
	{
		private IReadOnlyCollection<ProductPrecautionaryStatementViewModel> precautionaryStatements;
		private AdditionalPrecautionaryStatementsFillRequest request;
		private ICommand saveCommand;
		private IEnumerable<TextLanguage> availableLanguages;

		public AdditionalPrecautionaryStatementsTextViewModel(IGhsRepository ghsRepo)
		{
			saveCommand = new DelegateCommand(OnSaveCommand);
			// FromCurrentSynchronizationContext captures the constructing thread's context, so the
			// continuation and the property change it raises run on that thread.
			ghsRepo.GetLanguages().ContinueWith(
				x =>
				{
					// The one-element array adds a null entry ahead of the loaded languages, so
					// three languages from the repository give four TextLanguage items.
					AvailableLanguages = new Language[1].Concat(x.Result).Select(c => new TextLanguage(c)).ToArray();
					// This covers a request that arrived before the languages loaded, because
					// InitializeWithRequest then returned without assigning a language.
					if (precautionaryStatements != null)
						foreach (var statement in precautionaryStatements)
							statement.Language = AvailableLanguages.First();
					return AvailableLanguages;
				},
				TaskScheduler.FromCurrentSynchronizationContext());
		}
		public IEnumerable<TextLanguage> AvailableLanguages
		{
			get { return availableLanguages; }
			private set { SetProperty(ref availableLanguages, value); }
		}
		public IReadOnlyCollection<ProductPrecautionaryStatementViewModel> ProductPrecautionaryStatements
		{
			get { return precautionaryStatements; }
		}
		public ICommand SaveCommand
		{
			get { return saveCommand; }
		}
		public Action FinishInteraction { get; set; }

		public INotification Notification
		{
			get { return request; }
			set
			{
				// A notification of any other type becomes null here, which leaves the statement
				// list null.
				request = value as AdditionalPrecautionaryStatementsFillRequest;
				RaisePropertyChanged("ProductPrecautionaryStatements");
				InitializeWithRequest(request);
			}
		}

		void InitializeWithRequest(AdditionalPrecautionaryStatementsFillRequest request)
		{
			precautionaryStatements = request == null
										? null
										: request.ProductPrecautionaryStatements.Select(x => new ProductPrecautionaryStatementViewModel(x)).ToArray();

			RaisePropertyChanged("ProductPrecautionaryStatements");

			if (precautionaryStatements == null)
				return;

			// Every statement starts on the first language, the one built from null. If the
			// languages are not loaded yet, the load continuation assigns it instead.
			if (AvailableLanguages == null)
				return;
			foreach (var precautionaryStatement in precautionaryStatements)
				precautionaryStatement.Language = AvailableLanguages.First();
		}

		/// <summary>
		/// This needs a request to be set and FinishInteraction to be set through
		/// IInteractionRequestAware, since it writes to both without checks.
		/// </summary>
		void OnSaveCommand()
		{

			/* Add new additional precautionary statements to statement */
			foreach (var statementVM in precautionaryStatements)
				foreach (var model in statementVM.BuildModels())
					statementVM.Statement.AddAdditionalPrecautionaryStatementText(model);

			/* Set property on request then invoke, will close the window */
			request.ProductPrecautionaryStatements = precautionaryStatements.Select(x => x.Statement).ToArray();
			FinishInteraction();

		}

	}
}
