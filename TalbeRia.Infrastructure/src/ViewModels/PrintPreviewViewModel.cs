/*
 * Backs a print preview screen for a label template: navigation hands in the label, its file name
 * and flags, and the label's diagram document is shown page by page. A print range, a copy count
 * and the selected printer decide what is sent. Printing goes through a command whose handler
 * checks printability itself. When that check fails, it raises popups for a missing printer, a
 * printer choice or a label that does not fit, and retries after the user answers. The printer
 * comes from a shared context whose change event re-checks label bounds, while a timer polls queue
 * status between OnNavigatedTo and OnNavigatedFrom. Page selection is pushed to the diagram as
 * page-changed messages, and the diagram's print-started message triggers an info notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using TalbeRia.Controls;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Shared;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Messaging;
using TalbeRia.Infrastructure.Properties;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using Unity;
using System.IO;

namespace TalbeRia.Infrastructure.ViewModels
{
    /// <summary>
    /// It keeps no printer of its own and reads the current one from the injected printer context
    /// on each access.
    /// </summary>
    public class PrintPreviewViewModel : HeaderedViewModel
    {
        /// <summary>
        /// Polls the selected printer's queue status; it is started in OnNavigatedTo and stopped in
        /// OnNavigatedFrom, so it only ticks while the preview is shown.
        /// </summary>
        private DispatcherTimer _printerCheckTimer;
        /// <summary>
        /// Starts at one and is only replaced when navigation passes a "copies" parameter, so the
        /// value from an earlier visit stays when the parameter is absent.
        /// </summary>
        private int _copies = 1;
        private ICommand _printCommand;
        private ICommand _printerCommand;
        /// <summary>
        /// Shared printer context rather than a printer: SelectedPrinter reads its current printer,
        /// and its change event drives the bounds check and any pending print retry.
        /// </summary>
        private IPrinterSettingsContext _selectedPrinter;
        private IPrinterManagementService _printService;
        private IUnityContainer _container;
        private IAppSettingsService _appSettingsService;

        //Print Panel
        private bool _isPrinterConnected;

        //special
        private bool _isOpenedFromDesigner;

        //Notification Interaction Requests
        private ViewNotification _printNotification;
        /// <summary>
        /// Each request is raised here and answered by the view; the callbacks passed to Raise
        /// continue the print, export or printer-selection flow.
        /// </summary>
        private InteractionRequest<Notification> _printJobSentNotification;
        private InteractionRequest<PrinterSelectInteraction> _selectPrinterInteractionRequest;
        private InteractionRequest<BarcodeWarningConfirmation> _barcodeWarningNotification;
        private InteractionRequest<FileDialogInteractionRequest> _fileDialogRequest;
        private InteractionRequest<MissingPrinterWarningConfirmation> _missingPrinterWarning;
        private InteractionRequest<IncompatiblePrinterWarningConfirmation> _incompatiblePrinterWarning;

        //Label Model
        private IxtaVexTemplate _label;
        /// <summary>
        /// Its graph's message event is hooked only while the document is assigned here, see the
        /// Document setter.
        /// </summary>
        private DiagramDocument _document;
        private Brush _surfaceBackground;

        //Print Range
        private long _selectedPage;
        /// <summary>
        /// StartingPage and EndingPage are one-based inclusive bounds that only take effect on the
        /// job when _customPrintRange is true.
        /// </summary>
        private long _startingPage;
        private long _endingPage;
        private bool _customPrintRange;

        //print status
        private bool _isPrinting;
        /// <summary>
        /// Cached result of CheckPrinterBounds and part of CanPrint, so it must be refreshed
        /// whenever the label or the printer changes.
        /// </summary>
        private bool _isLabelPrintableOnSelectedPrinter;

        private string _templateFileName;
        private string _printPrinterStatus;
        private IConfirmNavigationRequest _cancel;
        private IAppTracker _appTracker;
        /// <summary>
        /// Last one-shot retry handler registered by Print, kept so the next Print can detach it
        /// before adding a new one.
        /// </summary>
        private Action<IxtaVexSuitePrinter> _pendingPrintRetry;

        public string PrinterStatus { get { return _printPrinterStatus; } set { SetProperty(ref _printPrinterStatus, value, "PrinterStatus"); } }

        #region Public Properties

        public ICommand PrintCommand
        {
            get { return _printCommand; }
        }

        public ICommand PrinterSettingsCommand
        {
            get { return _printerCommand; }
        }

        /// <summary>
        /// The diagram document to display
        /// </summary>
        public DiagramDocument Document
        {
            get { return _document; }
            set
            {
                //remove handler from previous document instance
                if (_document != null)
                {
                    // Detaching before the assignment keeps the outgoing document from delivering
                    // messages to this view model after it is replaced or cleared.
                    _document.Graph.MessageReceived -= OnDiagramMessageReceived;
                }

                if (SetProperty(ref _document, value, "Document"))
                {
                    //calculate number of pages required for printing
                    _document?.ComputePageCount().ContinueWith(c =>
                    {
                        RaisePropertyChanged("SelectedPage");
                        RaisePropertyChanged("PageCount");
                        CustomPrintRange = false;
                        StartingPage = 1;
                        EndingPage = AvailablePages;
                    }, TaskScheduler.FromCurrentSynchronizationContext());

                    //register message handler to new document instance
                    if (_document != null)
                    {
                        _document.Graph.MessageReceived += OnDiagramMessageReceived;
                    }
                }
            }
        }

        public Brush SurfaceBackground
        {
            get { return _surfaceBackground; }
            set { SetProperty(ref _surfaceBackground, value, "SurfaceBackground"); }
        }

        public IViewNotification PrintNotification
        {
            get { return _printNotification; }
        }

        public IInteractionRequest SelectPrinterRequest
        {
            get { return _selectPrinterInteractionRequest; }
        }

        public IInteractionRequest PrintJobSentNotification
        {
            get { return _printJobSentNotification; }
        }

        public IInteractionRequest BarcodeWarningNotification
        {
            get { return _barcodeWarningNotification; }
        }

        public IInteractionRequest FileDialogRequest
        {
            get { return _fileDialogRequest; }
        }

        public IInteractionRequest MissingPrinterWarningNotification
        {
            get { return _missingPrinterWarning; }
        }

        public IInteractionRequest IncompatiblePrinterWarningNotification
        {
            get { return _incompatiblePrinterWarning; }
        }

        /// <summary>
        /// Contains a reference to the printer that will receive print jobs
        /// </summary>
        public IxtaVexSuitePrinter SelectedPrinter
        {
            get { return _selectedPrinter.SelectedPrinter; }
        }

        /// <summary>
        /// returns the total number of pages of the document
        /// </summary>
        public long AvailablePages
        {
            // Reads the count cached by the last ComputePageCount; with no document it reports 1,
            // so range defaults fall back to 1..1.
            get
            {
                //do not call document.ComputePageCount as this function is asynchronous, 
                //and will get stuck in an infinte loop
                return _document?.PageCount ?? 1;
            }
        }

        /// <summary>
        /// return the number of pages which will be printed; if CustomPrintRange is true
        /// then it equal to the range between StartingPage and EndingPage; if not AvaialablePages
        /// </summary>
        public long PageCount
        {
            get
            {
                // Inclusive range length: StartingPage 3 and EndingPage 7 give 7 - 3 + 1 = 5
                // pages.
                return _customPrintRange ? _endingPage - _startingPage + 1 : AvailablePages;
            }
        }

        /// <summary>
        /// One-based position of the selected page counted from the start of the print range. With
        /// StartingPage 3 and SelectedPage 5 it reads 3, and setting it to 3 maps back to
        /// SelectedPage 5.
        /// </summary>
        public long VirtualSelectedPage
        {
            get
            {
                return _selectedPage - _startingPage + 1;
            }
            set
            {
                SelectedPage = value + _startingPage - 1;
            }
        }

        /// <summary>
        /// index to the page within the document which will be printed
        /// </summary>
        public long SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                if (SetProperty(ref _selectedPage, value, "SelectedPage"))
                {
                    // Without a document nothing is dispatched, which is why OnNavigatedFrom can
                    // reset SelectedPage to 0 after clearing Document without sending a page
                    // message.
                    if (_document != null)
                    {
                        RaisePropertyChanged("VirtualSelectedPage");

                        // The message carries a zero-based index, so SelectedPage 4 is sent as
                        // page 3 with the text "Page 3".
                        long page = (_selectedPage - 1);
                        PayloadMessage<long> message = new PayloadMessage<long>(
                            DiagramMessage.PageChangedMessageId,
                            string.Format("Page {0}", page),
                            page);
                        _document.Graph.DispatchMessage(message);
                    }
                }
            }
        }

        /// <summary>
        /// returns true if a print job is being submitted / spooled.
        /// otherwise returns false. This value determines if certain
        /// UI elements are available for user interaction
        /// </summary>
        public bool IsPrinting
        {
            get { return _isPrinting; }
            private set { SetProperty(ref _isPrinting, value, "IsPrinting"); }
        }

        public bool IsLabelPrintableOnSelectedPrinter
        {
            get { return _isLabelPrintableOnSelectedPrinter; }
            private set { SetProperty(ref _isLabelPrintableOnSelectedPrinter, value, "IsLabelPrintableOnSelectedPrinter"); }
        }

        /// <summary>
        /// returns true if a printer is currently selected and connected.
        /// otherwise returns false. This value determines if certain UI elements
        /// are available for user interaction.
        /// </summary>
        public bool PrinterConnected
        {
            get { return _isPrinterConnected; }
            private set { SetProperty(ref _isPrinterConnected, value, "PrinterConnected"); }
        }

        /// <summary>
        /// the number of copies that should be sent to the selected printer (CAUTION: not all
        /// printers are implementing this; it seems to be an undocumented feature)
        /// </summary>
        public int Copies
        {
            get { return _copies; }
            set { SetProperty(ref _copies, value, "Copies"); }
        }

        public long StartingPage
        {
            get { return _startingPage; }
            set
            {
                if (SetProperty(ref _startingPage, value, "StartingPage"))
                {
                    RaisePropertyChanged("PageCount");
                    // Moving the start also moves the preview to the first page of the new range;
                    // EndingPage leaves the selection where it is.
                    SelectedPage = value;
                }
            }
        }

        public long EndingPage
        {
            get { return _endingPage; }
            set
            {
                if (SetProperty(ref _endingPage, value, "EndingPage"))
                {
                    RaisePropertyChanged("PageCount");
                }
            }
        }

        public bool CustomPrintRange
        {
            get { return _customPrintRange; }
            set
            {
                if (SetProperty(ref _customPrintRange, value, "CustomPrintRange"))
                {
                    // Switching the custom range on or off restarts from the full document range,
                    // so a range entered earlier is replaced when the option is toggled.
                    StartingPage = 1;
                    EndingPage = AvailablePages;
                    RaisePropertyChanged("PageCount");
                }
            }
        }

        #endregion

        public PrintPreviewViewModel(
            IRegionManager regionManager, 
            IAppSettingsService settingsService,
            IUnityContainer container,
            IPrinterSettingsContext printerContext,
            IPrinterManagementService printService,
            IAppTracker appTracker)
            : base(regionManager)
        {
            _appSettingsService = settingsService;
            _container = container;
            _selectedPrinter = printerContext;
            _appTracker = appTracker;
            printerContext.SelectedPrinterChanged += (p) => OnSelectedPrinterChanged(p);
            _printService = printService;

            _printNotification = new ViewNotification();
            _selectPrinterInteractionRequest = new InteractionRequest<PrinterSelectInteraction>();
            _printJobSentNotification = new InteractionRequest<Notification>();
            _barcodeWarningNotification = new InteractionRequest<BarcodeWarningConfirmation>();
            _fileDialogRequest = new InteractionRequest<FileDialogInteractionRequest>();
            _missingPrinterWarning = new InteractionRequest<MissingPrinterWarningConfirmation>();
            _incompatiblePrinterWarning = new InteractionRequest<IncompatiblePrinterWarningConfirmation>();

            // No can-execute delegate is passed, so the command stays executable. The observed
            // properties only raise CanExecuteChanged, and Print itself decides between printing
            // and showing warnings.
            _printCommand = new DelegateCommand(Print).ObservesProperty(() => SelectedPrinter).ObservesProperty(() => Document).ObservesProperty(() => IsPrinting);
            _printerCommand = new DelegateCommand(OpenPrinterSelectPopup);
            _printerCheckTimer = new DispatcherTimer();
            // Two-second polling of the printer queue status; a DispatcherTimer ticks on the UI
            // thread, so the tick handler can set bound properties directly.
            _printerCheckTimer.Interval = TimeSpan.FromMilliseconds(2000);
            _printerCheckTimer.Tick += _printerCheckTimer_Tick;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            _printerCheckTimer.Start();

            // Resetting to page 1 here covers labels without a document; when a document is
            // assigned below, its page-count continuation resets the range again.
            this.SelectedPage = 1;
            RaisePropertyChanged("VirtualSelectedPage");

            //see if the navigation context contains a label object
            _label = navigationContext.Parameters["label"] as IxtaVexTemplate;
            _templateFileName = navigationContext.Parameters["filename"] as string;
            // Convert.ToBoolean returns false for a missing parameter, so only an explicit true
            // makes GoHome step back first.
            _isOpenedFromDesigner = Convert.ToBoolean(navigationContext.Parameters["openedFromDesigner"]);
            _cancel = navigationContext.Parameters["forcedAbortRequest"] as IConfirmNavigationRequest;
            if (_label != null)
            {
                //generate a document for the selected label
                Document = _label.DiagramDocument;

                if (Document != null)
                {
                    // Paired with PrepareDocumentForPrint(..., false) in OnNavigatedFrom, which
                    // reverses this preparation when the view is left.
                    DiagramViewerUtils.PrepareDocumentForPrint(Document, true);
                }

                //try to update the surface icon with a fancy label background
                SupplyInfo supply = (_label as BrarelioLabelTemplate)?.Supply;
                if (supply != null)
                {
                    IxtaVexManagementService labelService = _container.Resolve<IxtaVexManagementService>();
                    labelService.GetLabelBackground(supply, _label.Orientation)
                                .ContinueWith(t => SurfaceBackground = t.Result ?? Brushes.White, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }

            // Runs after _label is set, so IsLabelPrintableOnSelectedPrinter reflects the new
            // label against the current printer.
            CheckPrinterBounds();

            //fetching the copies
            object copies = navigationContext.Parameters["copies"];
            if (copies != null)
            {
                //the following cast will work on WPF (which uses int as the type)
                this.Copies = (int)copies;
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Stopping the timer ends status polling while the preview is not shown.
            _printerCheckTimer.Stop();
            base.OnNavigatedFrom(navigationContext);
            _label = null;
            if (_document != null)
            {
                // Print preparation is reversed before Document = null, which also detaches the
                // message handler from this document.
                DiagramViewerUtils.PrepareDocumentForPrint(_document, false);
            }
            Document = null;
            _isOpenedFromDesigner = false;
            SurfaceBackground = null;
            // Runs after Document is null, so the reset to 0 dispatches no page message.
            SelectedPage = 0;
        }

        protected override void GoHome()
        {
            // A preview opened from the designer calls GoBack and then still calls base.GoHome.
            if (_isOpenedFromDesigner)
            {
                GoBack();
            }
            base.GoHome();
        }

        /// <summary>
        /// All four must hold: a label, a selected printer, a label that fits that printer, and no
        /// print job in progress.
        /// </summary>
        private bool CanPrint()
        {
            return _label != null &&
                    SelectedPrinter != null &&
                    this.IsLabelPrintableOnSelectedPrinter &&
                    !IsPrinting;
        }

        private void Print()
        {
            // The three checks below are separate ifs, not a chain. The first two exclude each
            // other through the printer count, and the last two through SelectedPrinter. A printer
            // still selected while no printers are listed can raise both the missing-printer and
            // the incompatible-printer warnings.
            if (!CanPrint())
            {
                if (_printService.AvailablePrinters == null || _printService.AvailablePrinters.Count == 0)
                {
                    //missing printer warning
                    var missingPrinterWarning = new MissingPrinterWarningConfirmation { Title = Properties.Resources.PrintPreviewView_Notification_TitleText };
                    var context = TaskScheduler.FromCurrentSynchronizationContext();
                    // Choosing preview in the missing-printer warning offers a PDF export instead
                    // of printing.
                    _missingPrinterWarning.Raise(missingPrinterWarning, (res) =>
                    {
                        if (res.CreatePreview)
                        {
                            // The export is started as a task on the UI context captured before
                            // Raise, so the save dialog is raised on the UI thread.
                            Task.Factory.StartNew(() => this.CreatePdfFromDocument(), System.Threading.CancellationToken.None, TaskCreationOptions.None, context);
                        }
                    });
                }

                if (_printService.AvailablePrinters != null && _printService.AvailablePrinters.Count != 0 && SelectedPrinter == null)
                {
                    //automatically print if printer availability changes
                    Action<IxtaVexSuitePrinter> retryPrint = null;
                    // One-shot handler that removes itself before retrying. Without that, every
                    // later printer change would start another print. It replaces the one that a
                    // cancelled printer choice left behind.
                    _selectedPrinter.SelectedPrinterChanged -= _pendingPrintRetry;
                    retryPrint = (p) =>
                    {
                        //unregister
                        _selectedPrinter.SelectedPrinterChanged -= retryPrint;

                        //repeat print again
                        Print();
                    };
                    _pendingPrintRetry = retryPrint;
                    _selectedPrinter.SelectedPrinterChanged += retryPrint;

                    //issue select printer screen
                    OpenPrinterSelectPopup();
                }

                // A selected printer that the label does not fit gets a warning; confirming with a
                // printer picked re-enters Print, which checks CanPrint again.
                if (SelectedPrinter != null && !SelectedPrinter.IsLabelWithinBounds(_label))
                {
                    //printer chnaged to one where the lable doesn't fit impressum
                    var incompatiblePrinterWarning = new IncompatiblePrinterWarningConfirmation { Title = Resources.PrintPreviewView_Notification_TitleText, TargetLabel = _label };
                    _incompatiblePrinterWarning.Raise(incompatiblePrinterWarning, (res) =>
                    {
                        if (res.Confirmed && res.SelectedPrinter != null)
                        {
                            //retry printing
                            Print();
                        }
                    });
                }
            }
            else
            {
                //check for invalid barcodes
                var invalidBarcodes = _label.DiagramDocument.Graph.GetInvalidBarcodes();
                // If any barcode fails validation, the user must confirm before ProcessPrint runs;
                // declining ends the print with no further action.
                if (invalidBarcodes.Any())
                {
                    //some of the barcodes either contain too many or no symbols
                    var barcodeNotification = new BarcodeWarningConfirmation { Title = Resources.PrintPreviewView_Notification_TitleText, BarcodeValidationResults = invalidBarcodes };
                    _barcodeWarningNotification.Raise(barcodeNotification, (res) =>
                    {
                        if (res.Confirmed)
                        {
                            //continue with printing
                            ProcessPrint();
                        }
                    });
                }
                else
                {
                    //all is fine, proceed with print
                    ProcessPrint();
                }
            }
        }

        private void ProcessPrint()
        {
            //anonymously track
            _appTracker.TrackEvent("Printing", "LabelTemplatePrinted", "SelectedPrinterName",
                new KeyValuePair<int, string>(1, _templateFileName));

            //set required print info
            var ticket = SelectedPrinter.CreatePrintTicket(_label, _copies);                
            // A null range sends no page range with the job; the custom bounds are narrowed from
            // long to int for PageRange.
            PageRange? pageRange = null;
            if (_customPrintRange)
            {
                pageRange = new PageRange((int)_startingPage, (int)_endingPage);
            }
            // The callback receives the running print task. IsPrinting stays true while it is
            // awaited, and the finally resets it even when the task faults, re-enabling the UI.
            _printNotification.Raise(new PrintEventArgs(ticket, SelectedPrinter, _label.Title, async (printTask) =>
            {
                //set IsPrinting property
                IsPrinting = true;
                try
                {
                    await printTask;
                }
                finally
                {
                    IsPrinting = false;
                }
            }, pageRange));
        }

        private void OpenPrinterSelectPopup()
        {
            // The popup starts with the current printer preselected.
            var popup = new PrinterSelectInteraction { Title = Properties.Resources.PrintPreviewView_PrinterSelect_TitleText, SelectedPrinter = this.SelectedPrinter };
            _selectPrinterInteractionRequest.Raise(popup, (p) =>
            {
                // The callback does not check Confirmed, so the popup's printer, which starts as
                // the current one, is written back to the shared context whenever the popup
                // closes.
                _selectedPrinter.SelectedPrinter = p.SelectedPrinter;

                var settings = _appSettingsService.GetSettings();
                ApplicationSettings.ApplicationSettingsBuilder settingsBuilder = new ApplicationSettings.ApplicationSettingsBuilder();
                // The printer's full name, or null when none is chosen, is persisted;
                // UpdateSettings is only called when the built settings compare unequal to the
                // current ones.
                var newSettings = settingsBuilder.CopyFrom(settings).SetSelectedPrinter(p.SelectedPrinter?.FullName).Build();
                if (newSettings != settings)
                {
                    _appSettingsService.UpdateSettings(newSettings);
                }
            });
        }

        /// <summary>
        /// displayes a FileSaveDialog for exporting PDF versions of labels
        /// </summary>
        private void CreatePdfFromDocument()
        {
            FileDialogInteractionRequest dialog = new FileDialogInteractionRequest();
            // The suggested name keeps only the label's file name with a .pdf extension, e.g.
            // labels/box.lbx becomes box.pdf.
            dialog.Filename = Path.GetFileName(Path.ChangeExtension(_label.Filename, ".pdf"));
            dialog.DialogType = FileDialogInteractionRequest.FileDialogType.Save;
            dialog.Filters.Add(new FileDialogFilter(Resources.FileDialog_DisplayText_PortableDocumentFormat, new[] {".pdf"}));
            _fileDialogRequest.Raise(dialog, (f) =>
            {
                if (f.Confirmed)
                {
                    // IsPrinting doubles as the busy flag for the export, so the same UI elements
                    // are unavailable until the export task's continuation clears it.
                    IsPrinting = true;
                    _label?.DiagramDocument?.Presenter?.ExportAsPDF(f.Filename)
                        .ContinueWith(t => IsPrinting = false, TaskScheduler.FromCurrentSynchronizationContext());
                }
            });
        }

        private void OnDiagramMessageReceived(DiagramMessage message)
        {
            // Only the print-started message is handled; the notice shows the label title, and
            // string.Format renders a missing label's title as empty.
            if (message.Id == DiagramMessage.PrintStartedMessageId)
            {
                _printJobSentNotification.Raise(new Notification
                {
                    Title = "Info",
                    Content = string.Format(Resources.PrintPreviewView_Notification_Message, _label?.Title)
                });
            }
        }

        private void OnSelectedPrinterChanged(IxtaVexSuitePrinter printer)
        {
            // Re-checking bounds before raising SelectedPrinter means listeners, including the
            // PrintCommand observer, see the updated printability flag.
            CheckPrinterBounds();
            RaisePropertyChanged("SelectedPrinter");
        }

        private void CheckPrinterBounds()
        {
            // False whenever the printer or the label is missing, so CanPrint fails until both
            // exist and the label fits.
            this.IsLabelPrintableOnSelectedPrinter = this.SelectedPrinter != null && 
                _label != null && this.SelectedPrinter.IsLabelWithinBounds(_label);
        }

        private void _printerCheckTimer_Tick(object sender, EventArgs e)
        {
            // SelectedPrinter is read from the shared context on each tick, so a printer change
            // made elsewhere shows within one interval.
            if (SelectedPrinter != null)
            {
                // The queue status is shown as its text value. PrintQueueStatus.None is treated as
                // nothing to report, which hides the status line.
                string printStatus = SelectedPrinter.Printer.QueueStatus.ToString();
                if(printStatus == "None")
                {
                    PrinterStatus = null;
                }
                else
                {
                    PrinterStatus = printStatus;
                }
            
            }
            else
            {
                PrinterStatus = Properties.Resources.PrintPreviewView_NoPrinterSelected;
            }
        }
    }

    /// <summary>
    /// Popup payload that carries the printer chosen in the printer selection dialog; it also
    /// implements IPrinterSettingsContext with an explicitly implemented change event.
    /// </summary>
    public class PrinterSelectInteraction : Confirmation, IPrinterSettingsContext
    {
        event Action<IxtaVexSuitePrinter> IPrinterSettingsContext.SelectedPrinterChanged
        {
            // Add and remove lock a private object because combining delegates into the field is a
            // read-modify-write that concurrent subscribers could otherwise overwrite.
            add { lock (_selectedPrinterEventSync) { _selectedPrinterChanged += value; } }
            remove { lock (_selectedPrinterEventSync) { _selectedPrinterChanged -= value; } }
        }

        private Action<IxtaVexSuitePrinter> _selectedPrinterChanged;
        private Object _selectedPrinterEventSync = new Object();

        private IxtaVexSuitePrinter _selectedPrinter;
        /// <summary>
        /// Only stores the value; OpenPrinterSelectPopup sets it before raising the popup and reads
        /// it back in the Raise callback.
        /// </summary>
        public IxtaVexSuitePrinter SelectedPrinter 
        {
            get
            {
                return _selectedPrinter;
            }
            set
            {
                _selectedPrinter = value;
            }
        }

    }
}
