/*
 * Backs a printer picker that lists the available printers, opens a settings dialog for the
 * selected printer and launches a diagnostic tool. It also keeps the selection in sync with a
 * printer settings context supplied from outside. Setting Context triggers a printer check and
 * adopts that context's selection, and later selections are pushed back into the context.
 */
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Input;

namespace TalbeRia.Infrastructure.ViewModels
{
	public class PrinterSettingsViewModel : BindableBase
	{
		private DelegateCommand _optionsCommand;
		private DelegateCommand _diagnosticsCommand;
		private IPrinterManagementService printService;
		private IPrinterSettingsContext _settingsContext;
		private IxtaVexSuitePrinter selectedPrinter;
		private IReadOnlyCollection<IxtaVexSuitePrinter> availablePrinters;
		private InteractionRequest<PrinterSettingsInteractionRequest> settingsRequest;
		private ProcessStartInfo processInfo;

		public PrinterSettingsViewModel(IEventAggregator eventAggregator, IPrinterManagementService printService)
		{
			// ObservesProperty re-queries CanOpenSettings whenever SelectedPrinter raises a
			// change, so the command stays disabled while nothing is selected.
			_optionsCommand = new DelegateCommand(OpenSettings, CanOpenSettings).ObservesProperty(() => SelectedPrinter);
			_diagnosticsCommand = new DelegateCommand(OpenDiagnostics);
			settingsRequest = new InteractionRequest<PrinterSettingsInteractionRequest>();
			// The tool's path is resolved from the folder holding the executing assembly, not from
			// the working directory.
			processInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ZebraPrinterTool", "Zebra Printer Diagnostic Tool.exe"));
			eventAggregator.GetEvent<AvailablePrintersChanged>().Subscribe(OnPrintersChanged);

			this.printService = printService;
			AvailablePrinters = printService.AvailablePrinters;
		}

		public ICommand OptionsCommand => _optionsCommand;
		public ICommand DiagnosticsCommand => _diagnosticsCommand;

		public IReadOnlyCollection<IxtaVexSuitePrinter> AvailablePrinters
		{
			get => availablePrinters;
			private set => SetProperty(ref availablePrinters, value);
		}

		public IInteractionRequest PrinterSettingsRequest => settingsRequest;

		public IxtaVexSuitePrinter SelectedPrinter
		{
			get => selectedPrinter;
			set
			{
				// Pushes only real changes, and only once a context is attached.
				if (SetProperty(ref selectedPrinter, value) && _settingsContext != null)
				{
					_settingsContext.SelectedPrinter = value;
				}
			}
		}

		public IPrinterSettingsContext Context
		{
			get => _settingsContext;
			set
			{
				if (SetProperty(ref _settingsContext, value))
				{
					UpdateContext(value);
				}
			}
		}

		private void UpdateContext(IPrinterSettingsContext newContext)
		{
			printService.CheckForPrinters();
			// Context already holds newContext here, so the context's own selection is written
			// back to it unchanged; a null context clears the selection.
			SelectedPrinter = newContext?.SelectedPrinter;
		}

		private void OpenSettings()
		{
			if (SelectedPrinter == null)
				return;

			// Starts from the printer's existing settings, or from new ones when it has none yet.
			var settingsRequest = new PrinterSettingsInteractionRequest()
			{
				Title = "General Printer Settings",
				Settings = SelectedPrinter.Settings ?? SelectedPrinter.CreatePrinterSettings()
			};

			this.settingsRequest.Raise(settingsRequest, OnUserFinished);
		}

		private void OpenDiagnostics()
		{
			Process.Start(processInfo);
		}

		private bool CanOpenSettings() => SelectedPrinter != null;

		private void OnPrintersChanged(IReadOnlyCollection<IxtaVexSuitePrinter> printers)
		{
			AvailablePrinters = printers;
		}

		private void OnUserFinished(PrinterSettingsInteractionRequest args)
		{
			if (args.Confirmed)
			{
				// The dialog's settings are stored on the printer only when the user confirmed;
				// cancelling keeps the old ones.
				SelectedPrinter.Settings = args.Settings;
			}
		}
	}
}
