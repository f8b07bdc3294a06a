/*
 * Drives the warning shown for a label that the current printer cannot take, offering only
 * printers for which IsLabelWithinBounds holds for the request's label. While a request is open,
 * the printer-change event refreshes that list. On confirmation, the chosen printer is written to
 * the request, the shared printer context and the saved application settings. The view model is
 * then cleared.
 */
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRia.Infrastructure.ViewModels
{
	public class IncompatiblePrinterWarningViewModel : CancellableNotificationViewModelBase<IncompatiblePrinterWarningConfirmation>
	{
		private IPrinterManagementService printService;
		private IPrinterSettingsContext printerContext;
		private IxtaVexSuitePrinter selectedPrinter;
		private IAppSettingsService settingsService;

		private IReadOnlyCollection<IxtaVexSuitePrinter> availablePrinters;
		private IxtaVexTemplate targetLabel;

		public IncompatiblePrinterWarningViewModel(
			IEventAggregator eventAggregator,
			IPrinterManagementService printService,
			IPrinterSettingsContext printerContext,
			IAppSettingsService settingsService)
		{
			// The printer-change event refreshes the list, filtered for the current label, while a
			// warning is open.
			eventAggregator.GetEvent<AvailablePrintersChanged>().Subscribe(OnPrintersChanged);
			this.printService = printService;
			this.printerContext = printerContext;
			this.settingsService = settingsService;
		}

		public IReadOnlyCollection<IxtaVexSuitePrinter> AvailablePrinters
		{
			get => availablePrinters;
			private set => SetProperty(ref availablePrinters, value);
		}

		public IxtaVexSuitePrinter SelectedPrinter
		{
			get => selectedPrinter;
			set => SetProperty(ref selectedPrinter, value);
		}

		protected override void OnRequestChanged(IncompatiblePrinterWarningConfirmation newNotification)
		{
			// Kept so OnPrintersChanged can apply the same filter; null means no warning is open.
			targetLabel = newNotification.TargetLabel;

			AvailablePrinters = printService.AvailablePrinters
				.Where(p => p.IsLabelWithinBounds(targetLabel))
				.ToArray();
		}

		protected override void BeforeFinishInteraction(IncompatiblePrinterWarningConfirmation request)
		{
			if (request.Confirmed)
			{
				request.SelectedPrinter = SelectedPrinter;
				printerContext.SelectedPrinter = SelectedPrinter;

				var settings = settingsService.GetSettings();
				// The builder copies the current settings and replaces only the selected printer
				// name, which is null when no printer was chosen.
				var newSettings = new ApplicationSettings.ApplicationSettingsBuilder()
					.CopyFrom(settings)
					.SetSelectedPrinter(printerContext.SelectedPrinter?.FullName)
					.Build();

				// Skips the write when the rebuilt settings compare equal to the current ones, for
				// example when the same printer was already saved.
				if (newSettings != settings)
				{
					settingsService.UpdateSettings(newSettings);
				}
			}

			// Runs on cancel too, so later printer-change events are ignored until the next
			// request arrives.
			ResetViewModel();
		}

		private void ResetViewModel()
		{
			targetLabel = null;
			AvailablePrinters = null;
			SelectedPrinter = null;
		}

		private void OnPrintersChanged(IReadOnlyCollection<IxtaVexSuitePrinter> printers)
		{
			if (targetLabel == null)
			{
				return;
			}

			AvailablePrinters = printers
				.Where(p => p.IsLabelWithinBounds(targetLabel))
				.ToArray();
		}
	}

	public class IncompatiblePrinterWarningConfirmation : CancelableConfirmation
	{
		private IxtaVexTemplate targetLabel;
		private IxtaVexSuitePrinter selectedPrinter;

		public IxtaVexTemplate TargetLabel
		{
			get => targetLabel;
			set => targetLabel = value;
		}

		public IxtaVexSuitePrinter SelectedPrinter
		{
			get => selectedPrinter;
			set => selectedPrinter = value;
		}
	}
}
