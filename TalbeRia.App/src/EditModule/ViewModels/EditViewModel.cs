/*
 * Backs the label editor screen as a Prism view model: it receives an editable template through
 * navigation parameters, attaches to that template's diagram document, and exposes the commands
 * and interaction requests the view binds to. Commands add barcodes, text, paragraphs, images,
 * symbols and shapes through the document's item factory, placing each one next to the current
 * selection and selecting it. Length, orientation and supply changes go through the document's
 * undo/redo service, and their callbacks refresh the page title, the surface size, the background
 * and the printability flag. Saving, printing, PDF or PNG export, printer selection and
 * data-source prompts are raised as interaction requests, and their callbacks continue the work
 * once the view answers. The `label` field is the state shared by nearly every member:
 * OnNavigatedTo sets it and hooks selection and message events through UpdateLabel, and
 * OnNavigatedFrom clears it through UpdateLabel(null), which unhooks them.
 */
using TalbeRia.App.ApplicationModule;
using TalbeRia.App.EditModule.Events;
using TalbeRia.App.EditModule.Models;
using TalbeRia.App.EditModule.Views;
using TalbeRia.App.Model;
using TalbeRia.App.Properties;
using TalbeRia.App.Shared;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Data;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
using TalbeRia.Core.Diagrams.Items.BarcodeValidation;
using TalbeRia.Core.Diagrams.Messaging;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Commands;
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Help;
using TalbeRia.Infrastructure.Model;
using static TalbeRia.Infrastructure.Model.ApplicationSettings;
using TalbeRia.Infrastructure.Utils;
using TalbeRia.Infrastructure.ViewModels;
using TalbeRia.Shared;
using TalbeRia.Shared.Utils;
using Neodynamic.WPF.SDK;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Modularity;
using Prism.Regions;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using FontFamily = System.Drawing.FontFamily;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using SymbolInfo = TalbeRia.App.EditModule.Models.SymbolInfo;

namespace TalbeRia.App.EditModule.ViewModels
{
    /// <summary>
    /// Routes the application-wide Print, PrintPreview, Save and SaveAs commands through
    /// ICommandSink to its own handlers, and uses IConfirmNavigationRequest to ask about unsaved
    /// changes before the editor is left.
    /// </summary>
    public class EditViewModel : BindableBase, IConfirmNavigationRequest, INavigationAware, ICommandSink
    {
        private readonly IRegionManager regionManager;

        private readonly IModuleManager moduleManager;

        private readonly IAppSettingsService settingsService;

        private readonly IPrinterManagementService printService;

        private readonly IxtaVexManagementService labelService;

        private readonly IxtaVexLibraryService labelLibraryService;

        private readonly IEventAggregator aggregator;

        private readonly IPersistanceService persistanceService;

        private readonly ILoggerFacade logger;

        /// <summary>
        /// Holds the currently selected printer; the constructor subscribes to its
        /// SelectedPrinterChanged event, and SelectPrinterExecuted writes the user's choice back
        /// into it.
        /// </summary>
        private readonly IPrinterSettingsContext printerContext;

        private readonly ITemplateConvertor templateConvertor;

        /// <summary>
        /// Maps routed application commands to this class's handlers; the explicit ICommandSink
        /// members forward every query and execution to it.
        /// </summary>
        private readonly CommandSink commandSink;

        private readonly IAppTracker appTracker;

        private readonly ApplicationDirectories applicationDirectories;

        /// <summary>
        /// A single dialog request shared by opening pictures, Save As, and PNG and PDF export;
        /// each caller builds its own FileDialogInteractionRequest and reads the result in its
        /// callback.
        /// </summary>
        private readonly InteractionRequest<FileDialogInteractionRequest> fileDialogRequest;

        private readonly InteractionRequest<Notification> errorNotification;

        private readonly InteractionRequest<ICancelableConfirmation> confirmExitInteractionRequest;

        /// <summary>
        /// Asks the view to let the user pick a data view for a data-source target; RequestDataView
        /// raises it for both the barcode event and the change-data-source command.
        /// </summary>
        private readonly InteractionRequest<DataRequest> dataRetrievalRequest;

        private readonly InteractionRequest<SymbolSelectInteractionRequest> localSymbolSelectRequest;

        private readonly InteractionRequest<SymbolSelectInteractionRequest> onlineSymbolSelectRequest;

        private readonly InteractionRequest<PrinterSelectInteraction> selectPrinterRequest;

        private readonly InteractionRequest<ChangeSupplyOptionsRequest> changeSupplyOptionsRequest;

        private readonly InteractionRequest<ConvertTemplateRequest> convertTemplateRequest;

        /// <summary>
        /// Unlike the other requests, this is a view notification, raised with PrintEventArgs that
        /// carry the ticket, the printer, the page range and the callback that tracks the job.
        /// </summary>
        private readonly ViewNotification printNotification;

        private readonly InteractionRequest<Notification> printJobSentNotification;

        private readonly InteractionRequest<Notification> fitDiagramNotification;

        private readonly InteractionRequest<BarcodeWarningConfirmation> barcodeWarningNotification;

        private readonly InteractionRequest<MissingPrinterWarningConfirmation> missingPrinterWarningNotification;

        private readonly InteractionRequest<IncompatiblePrinterWarningConfirmation> incompatiblePrinterWarningNotification;

        private readonly InteractionRequest<DataSourceOptionsInteraction> dataSourceCreationRequest;

        /// <summary>
        /// Raised once for each data source the loaded label reports as unavailable; it is exposed
        /// to the view as DataSourceRelinkRequest.
        /// </summary>
        private readonly InteractionRequest<DataSourceOptionsInteraction> dataSourceReleaseRequest;



        #region Private Fields

        /// <summary>
        /// Built on first use, when the user opens a picture from disk, so the supported image
        /// formats are only queried once for the lifetime of this view model.
        /// </summary>
        private readonly Lazy<LocalFilters> selectFilterProvider;

        /// <summary>
        /// Null when the current label is not a Brarelio template or has no supply; otherwise it
        /// holds one or two orientations.
        /// </summary>
        private IEnumerable<PageOrientation> availableOrientations;

        /// <summary>
        /// The template being edited; it is null before the first navigation and after
        /// OnNavigatedFrom, and most members dereference it directly.
        /// </summary>
        private IxtaVexTemplate label;

        private Unit displayUnit;

        private float arrowKeyMovement;

        private float shiftArrowKeyMovement;

        private int copies;

        private string title;

        private string initialView;

        private HelpContent helpContent;

        private bool showLayerToolbox;

        /// <summary>
        /// Backs IsShiftModeEnabled, which ApplySettings sets from the configured shift increment.
        /// </summary>
        private bool isRightSiteDown;

        /// <summary>
        /// Native position given to a new item when nothing is selected.
        /// </summary>
        private static readonly Point DefaultPosition = new Point(9.6D, 9.6D);

        /// <summary>
        /// Native offset added to the selection's position, so each newly added item lands
        /// diagonally below and to the right of the previous one.
        /// </summary>
        private static readonly System.Windows.Vector PositionDelta = new System.Windows.Vector(10.0D, 10.0D);

        /// <summary>
        /// Used when the settings have an empty or missing default font.
        /// </summary>
        private const string DefaultFontFamily = "Roboto";

        private bool isPrinting, isLabelPrintableOnSelectedPrinter, canEditTextData, canEditBarcodeData,
                     selectionHasBarcode, canToggleBackground, isAdminMode, canExpandLength, isProtectedLabel,
                     isTextDuplicateEnable, isHelpShown;

        /// <summary>
        /// True or false forces the editor's keep-aspect-ratio option; null lets the selection
        /// decide through KeepTheAspectRatio.
        /// </summary>
        private bool? keepAspectRatio;

        private Brush surfaceBackground;

        /// <summary>
        /// Created only while an expandable Brarelio label is being edited, and detached and
        /// cleared again on navigation away.
        /// </summary>
        private LabelLengthExpander lengthExpander;

        /// <summary>
        /// These three values are pushed to the first selected curved text item by their property
        /// setters.
        /// </summary>
        private double arcSize;
        private double moveUpDownLength;
        private double moveLeftRightLength;

        private IEnumerable<BarcodeInfo> barcodeTypes;

        private IEnumerable<GeometryInfo> geometryTypes;

        private string selectedFont;

        /// <summary>
        /// The ribbon field of a Brarelio template, or null for other templates; the color
        /// properties of newly added items are bound to it so they follow the ribbon.
        /// </summary>
        private Field ribbonField;

        /// <summary>
        /// Taken from the Brarelio template in UpdateLabel, and null for any other template.
        /// </summary>
        private Field supplyBackgroundColorField;

        /// <summary>
        /// Optional print range, checked against AvailablePages by its setter and passed on to
        /// barcode validation and to the print job.
        /// </summary>
        private PageRange? userPageRange;

        private bool isFlipApplicable;

        /// <summary>
        /// Kept from OnNavigatedTo so GoBackExecuted can reach the navigation journal.
        /// </summary>
        private NavigationContext navigationContext;

        /// <summary>
        /// A one-shot SelectedPrinterChanged handler that retries printing once the user has picked
        /// a printer; it is kept here so a repeated print attempt can remove the earlier handler
        /// first.
        /// </summary>
        private Action<IxtaVexSuitePrinter> pendingPrintRetry;
        #endregion

        #region Constructors

        /// <summary>
        /// Sets the defaults, commands, interaction requests, barcode catalog and geometry list;
        /// the public constructor chains to it, so all of these exist before services are stored
        /// and settings are applied.
        /// </summary>
        private EditViewModel()
        {
            this.displayUnit = Unit.Millimeter;
            this.copies = 1;
            this.moveUpDownLength = 200.0;
            this.moveLeftRightLength = 10.0;

            //State management
            commandSink = new CommandSink();
            // Print and PrintPreview are registered without a can-execute check, because
            // PrintExecuted checks for itself and runs recovery dialogs when printing is not
            // possible; Save and SaveAs get guards.
            commandSink.RegisterCommand(ApplicationCommands.Print, this.PrintExecuted);
            commandSink.RegisterCommand(ApplicationCommands.PrintPreview, this.PrintPreviewExecuted);
            commandSink.RegisterCommand(ApplicationCommands.Save, this.SaveCanExecute, this.SaveExecuted);
            commandSink.RegisterCommand(ApplicationCommands.SaveAs, this.SaveAsCanExecute, this.SaveAsExecuted);

            // View management
            this.BrowseHome = new DelegateCommand(this.BrowseHomeExecuted);
            this.ChangePrinterSettingsCommand = new DelegateCommand(this.SelectPrinterExecuted);
            this.ChangeSupplyOptionsCommand = new DelegateCommand(this.ChangeSupplyOptionsExecuted);
            this.GoBackCommand = new DelegateCommand(this.GoBackExecuted);

            // Diagram management
            this.AddPictureCommand = new DelegateCommand<ImageInfo>(this.AddPictureExecuted);
            this.AddShapeCommand = new DelegateCommand<GeometryInfo>(this.AddGeometryExecuted);
            this.AddParagraphCommand = new DelegateCommand(this.AddParagraphExecuted);
            this.AddScalableTextCommand = new DelegateCommand(this.AddScalableTextExecuted);
            this.AddScalableCurvedTextCommand = new DelegateCommand(this.AddScalableCurvedTextExecuted);
            this.AddSymbolCommand = new DelegateCommand<SymbolInfo>(this.AddSymbolExecuted);
            this.AddNewLocalSymbolCommand = new DelegateCommand(this.AddNewLocalSymbolExecuted);
            this.AddNewOnlineSymbolCommand = new DelegateCommand(this.AddNewOnlineSymbolExecuted);
            this.AddBarcodeCommand = new DelegateCommand<BarcodeInfo>(this.AddBarcodeExecuted);
            // ObservesProperty makes Prism re-query CanExecute whenever CanToggleBackground raises
            // PropertyChanged, which happens each time the selection changes.
            this.ToggleBackgroundCommand = new DelegateCommand(this.ToggleBackgroundExecuted, this.ToggleBackgroundCanExecute)
                .ObservesProperty(() => CanToggleBackground);

            // Re-queried whenever CanEditTextData changes, so the command is enabled only while
            // exactly one data-source target is selected.
            this.ChangeDataSourceCommand = new DelegateCommand(this.ChangeDataSourceExecuted, ChangeDataSourceCanExecute)
                .ObservesProperty(() => CanEditTextData);

            //Utility
            this.ExportToImageCommand = new DelegateCommand(this.ExportToImageExecuted);
            // Screenshots and image export share one handler, so both open the same PNG save
            // dialog.
            this.TakeScreenshotCommand = new DelegateCommand(this.ExportToImageExecuted);
            this.HelpCommand = new DelegateCommand(this.HelpExecuted);

            this.fileDialogRequest = new InteractionRequest<FileDialogInteractionRequest>();
            this.localSymbolSelectRequest = new InteractionRequest<SymbolSelectInteractionRequest>();
            this.onlineSymbolSelectRequest = new InteractionRequest<SymbolSelectInteractionRequest>();
            this.errorNotification = new InteractionRequest<Notification>();
            this.confirmExitInteractionRequest = new InteractionRequest<ICancelableConfirmation>();
            this.dataRetrievalRequest = new InteractionRequest<DataRequest>();
            this.selectPrinterRequest = new InteractionRequest<PrinterSelectInteraction>();
            this.changeSupplyOptionsRequest = new InteractionRequest<ChangeSupplyOptionsRequest>();
            this.convertTemplateRequest = new InteractionRequest<ConvertTemplateRequest>();
            this.dataSourceCreationRequest = new InteractionRequest<DataSourceOptionsInteraction>();

            this.printNotification = new ViewNotification();
            this.printJobSentNotification = new InteractionRequest<Notification>();
            this.fitDiagramNotification = new InteractionRequest<Notification>();
            this.barcodeWarningNotification = new InteractionRequest<BarcodeWarningConfirmation>();
            this.missingPrinterWarningNotification = new InteractionRequest<MissingPrinterWarningConfirmation>();
            this.incompatiblePrinterWarningNotification = new InteractionRequest<IncompatiblePrinterWarningConfirmation>();
            this.dataSourceReleaseRequest = new InteractionRequest<DataSourceOptionsInteraction>();

            // Twelve barcode entries, eight in the 1D group and four in the 2D group; each pairs a
            // localized display name with the symbology key stored on the item, the sample text it
            // starts with, and the optimal size that AddBarcodeExecuted converts with FromNative.
            barcodeTypes = new[]
            {
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("Code128"),"Code128")
                {
                    Text = Resources.File_NewItemThumbnail_BarcodeType,
                    OptimalSize = new Size(121,39),
                    Type = Resources.EditView_Barcodes_1D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("UpcEanExtensions"),"UpcEanExtensions")
                {
                    Text = Resources.File_NewItemThumbnail_BarcodeType,
                    OptimalSize = new Size(174,39),
                    Type = Resources.EditView_Barcodes_1D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("InterleavedTwoOfFive"),"InterleavedTwoOfFive")
                {
                    Text = Resources.Common_Barcode_InterleavedTwoOfFable_SampleValue,
                    OptimalSize = new Size(115,44),
                    Type = Resources.EditView_Barcodes_1D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("Code39"),"Code39")
                {
                    Text = Resources.Common_Barcode_Code39_SampleValue,
                    OptimalSize = new Size(87,44),
                    Type = Resources.EditView_Barcodes_1D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("Code39Extended"),"Code39Extended")
                {
                    Text = Resources.Common_Barcode_Code39Extended_SampleValue,
                    OptimalSize = new Size(115,44),
                    Type = Resources.EditView_Barcodes_1D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("Code39Mod43"),"Code39Mod43")
                {
                    Text = Resources.Common_Barcode_Code39Mod43_SampleValue,
                    OptimalSize = new Size(92,52),
                    Type = Resources.EditView_Barcodes_1D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("Code39ExtendedMod43"),"Code39ExtendedMod43")
                {
                    Text = Resources.Common_Barcode_Code39ExtendedMod43_SampleValue,
                    OptimalSize = new Size(182,55),
                    Type = Resources.EditView_Barcodes_1D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("Code93"),"Code93")
                {
                    Text = Resources.Common_Barcode_InterleavedTwoOfFable_SampleValue,
                    OptimalSize = new Size(132,55),
                    Type = Resources.EditView_Barcodes_1D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("DataMatrix"),"DataMatrix")
                {
                    Text = Resources.File_NewItemThumbnail_BarcodeType,
                    OptimalSize = new Size(131,131),
                    Type = Resources.EditView_Barcodes_2D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("MicroPdf417"),"MicroPdf417")
                {
                    Text = Resources.File_NewItemThumbnail_BarcodeType,
                    OptimalSize = new Size(94,75),
                    Type = Resources.EditView_Barcodes_2D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("Pdf417"),"Pdf417")
                {
                    Text = Resources.File_NewItemThumbnail_BarcodeType,
                    OptimalSize = new Size(133,72),
                    Type = Resources.EditView_Barcodes_2D
                },
                new BarcodeInfo(LocalizationHelper.GetHumanReadableBarcodeSymbology("QRCode"),"QRCode")
                {
                    Text = Resources.Common_Barcode_QRCode_SampleValue,
                    OptimalSize = new Size(96,96),
                    Type = Resources.EditView_Barcodes_2D
                }
            };

            //Load available geometry types
            var geometryInfoSection = ConfigurationManager.GetSection(GeometryConfigurationSection.SectionName) as GeometryConfigurationSection;
            // Geometry shapes are read once from the application configuration section, with one
            // GeometryInfo for each configured instance.
            geometryTypes = geometryInfoSection.Instances.Select(element => new GeometryInfo(element)).ToArray();
            // Deferred until the first open-file request; see the LocalFilters class.
            selectFilterProvider = new Lazy<LocalFilters>(() => new LocalFilters());

        }

        /// <summary>
        /// Stores the services, applies the current settings, subscribes to application events and
        /// loads the history views for images and symbols.
        /// </summary>
        public EditViewModel(IRegionManager regionManager, IModuleManager moduleManager, IAppSettingsService settingsService,
            IPrinterManagementService printService, IxtaVexManagementService labelService, IxtaVexLibraryService labelLibraryService,
            IEventAggregator eventAggregator, ILoggerFacade logger, IPersistanceService persistanceService, ITemplateConvertor templateConvertor,
            ApplicationContext ctx, IPrinterSettingsContext printerContext, ApplicationDirectories applicationDirectories, IAppTracker appTracker)
            : this()
        {
            this.regionManager = regionManager;
            this.moduleManager = moduleManager;
            this.settingsService = settingsService;
            this.printService = printService;
            this.labelService = labelService;
            this.labelLibraryService = labelLibraryService;
            this.persistanceService = persistanceService;
            this.aggregator = eventAggregator;
            this.logger = logger;
            this.printerContext = printerContext;
            // Any printer change re-evaluates printability and also fires a pending print retry,
            // if one is registered.
            this.printerContext.SelectedPrinterChanged += printerContext_OnSelectedPrinterChanged;
            this.templateConvertor = templateConvertor;
            // The initial admin flag comes from the application context; later changes arrive
            // through the AdminModeChanged event.
            this.isAdminMode = ctx.AdminMode;
            this.applicationDirectories = applicationDirectories;
            this.appTracker = appTracker;
            // Applied before the subscription below, so the first values come straight from the
            // stored settings and later ones from ApplicationSettingsUpdatedEvent.
            this.ApplySettings(this.settingsService.GetSettings());

            this.aggregator.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(this.ApplySettings);
            this.aggregator.GetEvent<AppClosingEvent>().Subscribe(this.ApplicationClosing);
            // BarcodeDataRequest carries a target together with a callback, and is answered by the
            // data retrieval dialog.
            this.aggregator.GetEvent<BarcodeDataRequest>().Subscribe(this.RequestDataView);
            this.aggregator.GetEvent<AdminModeChanged>().Subscribe(this.AdminModeChanged);

            // Register Editors Templates
            persistanceService.RegisterCategory(SerializationCategories.Images, 4, 12);
            persistanceService.RegisterCategory(SerializationCategories.Symbols, 4, 12);

            // Load History
            this.RecentImages = persistanceService.GetRecentView(SerializationCategories.Images);
            this.RecentSymbols = persistanceService.GetRecentView(SerializationCategories.Symbols);
            this.PopularSymbols = persistanceService.GetPopularView(SerializationCategories.Symbols);
        }
        #endregion

        #region Public Properties


        /// <summary>
        /// Null whenever no label is loaded; dependent properties use null-conditional access on
        /// it.
        /// </summary>
        public DiagramDocument Document
        {
            get { return label?.DiagramDocument; }
        }


        public IEnumerable<BarcodeInfo> AvailableBarcodeTypes
        {
            get { return barcodeTypes; }
        }


        public IEnumerable<GeometryInfo> AvailableGeometryTypes
        {
            get { return geometryTypes; }
        }


        public IEnumerable<ITimestampItem> RecentImages { get; }


        public IEnumerable<ITimestampItem> RecentSymbols { get; }


        public IEnumerable<ITimestampItem> PopularSymbols { get; }


        /// <summary>
        /// Set by UpdateLabel from the supply's default and alternate orientations.
        /// </summary>
        public IEnumerable<PageOrientation> AvailableOrientations
        {
            get { return availableOrientations; }
            set { SetProperty(ref availableOrientations, value); }
        }


        /// <summary>
        /// Only TacLabelTemplate instances need conversion; saving or changing supply options on
        /// them first goes through RequestLabelConversion.
        /// </summary>
        public bool TemplateNeedsConversion => label is TacLabelTemplate;



        /// <summary>
        /// Re-raised by the selection handler, so the property panel follows the current selection.
        /// </summary>
        public DynamicObject SelectionPropertyInformation => Document?.SelectionPropertyInformation;


        /// <summary>
        /// Forwards to the printer context; the SelectedPrinterChanged handler raises
        /// PropertyChanged for it.
        /// </summary>
        public IxtaVexSuitePrinter SelectedPrinter
        {
            get { return printerContext.SelectedPrinter; }
        }


        public Brush SurfaceBackground
        {
            set { SetProperty(ref surfaceBackground, value); }
            get { return surfaceBackground; }
        }


        public Unit DisplayUnit
        {
            get { return displayUnit; }
            set { SetProperty(ref displayUnit, value); }
        }


        public int Copies
        {
            get { return copies; }
            set { SetProperty(ref copies, value); }
        }


        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }


        public float ArrowKeyMovement
        {
            get { return arrowKeyMovement; }
            set { SetProperty(ref arrowKeyMovement, value); }
        }


        public float ShiftArrowKeyMovement
        {
            get { return shiftArrowKeyMovement; }
            set { SetProperty(ref shiftArrowKeyMovement, value); }
        }
        /// <summary>
        /// True whenever the configured shift increment is a number; ApplySettings treats NaN as
        /// turning shift movement off.
        /// </summary>
        public bool IsShiftModeEnabled
        {
            get { return isRightSiteDown; }
            set { SetProperty(ref isRightSiteDown, value); }
        }


        /// <summary>
        /// True while a print job or a PDF export runs; PrintCanExecute refuses to print while it
        /// is set.
        /// </summary>
        public bool IsPrinting
        {
            get { return isPrinting; }
            private set { SetProperty(ref isPrinting, value); }
        }

        public bool IsTextDuplicateEnable
        {
            get { return isTextDuplicateEnable; }
            set { SetProperty(ref isTextDuplicateEnable, value); }
        }


        /// <summary>
        /// Kept up to date by CheckPrintability: true only when both a printer and a label exist
        /// and the label fits the printer's bounds.
        /// </summary>
        public bool IsLabelPrintableOnSelectedPrinter
        {
            get { return isLabelPrintableOnSelectedPrinter; }
            private set { SetProperty(ref isLabelPrintableOnSelectedPrinter, value); }
        }


        /// <summary>
        /// True only when exactly one item is selected and it is a barcode.
        /// </summary>
        public bool CanEditBarcodeData
        {
            get { return canEditBarcodeData; }
            private set { SetProperty(ref canEditBarcodeData, value); }
        }


        /// <summary>
        /// True when at least one selected item is a barcode.
        /// </summary>
        public bool SelectionHasBarcode
        {
            get { return selectionHasBarcode; }
            private set { SetProperty(ref selectionHasBarcode, value); }
        }


        /// <summary>
        /// True when exactly one selected item is a data-source target, no matter how many other
        /// items are selected.
        /// </summary>
        public bool CanEditTextData
        {
            get { return canEditTextData; }
            private set { SetProperty(ref canEditTextData, value); }
        }


        /// <summary>
        /// True when the selection holds at least one geometry item; the toggle background command
        /// observes it.
        /// </summary>
        public bool CanToggleBackground
        {
            get { return canToggleBackground; }
            private set { SetProperty(ref canToggleBackground, value); }
        }


        /// <summary>
        /// When the value actually changes and a graph exists, it is written into the editor
        /// options; setting it to null at once recomputes the automatic choice for the current
        /// selection.
        /// </summary>
        public bool? KeepAspectRatio
        {
            get { return keepAspectRatio; }
            set
            {
                if (SetProperty(ref keepAspectRatio, value))
                {
                    var editorOptions = label?.DiagramDocument?.Graph?.EditorOptions;
                    if (editorOptions == null) return;

                    editorOptions.KeepAspectRatio = value ?? KeepTheAspectRatio(label.DiagramDocument.SelectionService.Selection);
                }
            }
        }


        /// <summary>
        /// The stored value always changes, but it only reaches an item when the first selected
        /// child is a WpfScalableCurvedTextDiagramItem.
        /// </summary>
        public double ArcSize
        {
            get { return arcSize; }
            set
            {
                if (SetProperty(ref arcSize, value))
                {
                    // The interface check comes first, and the cast to the WPF type that exposes
                    // ArcSize comes second; any other first child leaves the items untouched.
                    var ret = label.DiagramDocument.SelectionService.Selection.Children.FirstOrDefault() as IScalableCurvedTextDiagramItem;
                    if (ret != null)
                    {
                        var item = ret as WpfScalableCurvedTextDiagramItem;
                        if (item != null)
                        {
                            item.ArcSize = value;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as ArcSize: the new value goes to the first selected curved text item when
        /// it is the WPF implementation.
        /// </summary>
        public double MoveUpDownLength
        {
            get { return moveUpDownLength; }
            set
            {
                if (SetProperty(ref moveUpDownLength, value))
                {
                    var ret = label.DiagramDocument.SelectionService.Selection.Children.FirstOrDefault() as IScalableCurvedTextDiagramItem;
                    if (ret != null)
                    {
                        var item = ret as WpfScalableCurvedTextDiagramItem;
                        if (item != null)
                        {
                            item.MoveUpDownLength = value;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as ArcSize, for the horizontal move length of the first selected curved
        /// text item.
        /// </summary>
        public double MoveLeftRightLength
        {
            get { return moveLeftRightLength; }
            set
            {
                if (SetProperty(ref moveLeftRightLength, value))
                {
                    var ret = label.DiagramDocument.SelectionService.Selection.Children.FirstOrDefault() as IScalableCurvedTextDiagramItem;
                    if (ret != null)
                    {
                        var item = ret as WpfScalableCurvedTextDiagramItem;
                        if (item != null)
                        {
                            item.MoveLeftRightLength = value;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Builds the choices 1 to 99, which is 99 entries, as a new list each time it is called.
        /// </summary>
        private static List<int> textDuplicateCount()
        {
            var supportedTextDpulicateCoountFormats = new List<int>();

            for (int count = 1; count <= 99; count++)
            {
                supportedTextDpulicateCoountFormats.Add(count);
            }

            return supportedTextDpulicateCoountFormats;
        }

        /// <summary>
        /// A new list is built on every read, because the property calls the builder each time.
        /// </summary>
        public List<int> TextDuplicateCount => textDuplicateCount();

        public bool ShowLayerToolbox
        {
            get { return showLayerToolbox; }
            set { SetProperty(ref showLayerToolbox, value); }
        }


        public string SelectedFont
        {
            get { return selectedFont; }
            set { SetProperty(ref selectedFont, value); }
        }


        /// <summary>
        /// Groups the symbology of every selected barcode. For example, two Code128 items and one
        /// QRCode make two groups and give the multiple-types text; two Code128 items make one
        /// group and give the localized Code128 name; a selection without barcodes, or no document,
        /// gives null.
        /// </summary>
        public string BarcodeSymbology
        {
            get
            {
                var distinctValues = Document?.SelectionService.Selection
                    .OfType<IBarcodeDiagramItem>()
                    .Select(c => c.Type)
                    .GroupBy(c => c);

                if (distinctValues == null || !distinctValues.Any())
                {
                    return null;
                }

                if (distinctValues.Count() > 1)
                {
                    return TalbeRia.App.Properties.Resources.EditView_Barcodes_MultipleTypes;
                }

                return LocalizationHelper.GetHumanReadableBarcodeSymbology(distinctValues.Single().Key);
            }
        }


        /// <summary>
        /// A new BarcodeDataViewModel is created on each read when exactly one barcode is selected;
        /// with zero or several barcodes the result is null.
        /// </summary>
        public BarcodeDataViewModel BarcodeData
        {
            get
            {
                var barcodes = Document?.SelectionService.Selection.OfType<IBarcodeDiagramItem>();
                if (barcodes == null || barcodes.Count() != 1) return null;

                return new BarcodeDataViewModel(barcodes.Single(), this.aggregator);
            }
        }


        /// <summary>
        /// Falls back to 1 when no document is loaded; OnRibbonViewChanged raises its change after
        /// the page count has been computed.
        /// </summary>
        public long AvailablePages => Document?.PageCount ?? 1;


        /// <summary>
        /// A non-null range is checked before it is stored, so an invalid range is never kept. For
        /// example, with 3 pages, 0–1 fails the greater-than-zero check, 3–2 fails the order check,
        /// and 2–5 exceeds the pages; null clears the range.
        /// </summary>
        public PageRange? UserPageRange
        {
            get { return userPageRange; }
            set
            {
                if (value != null)
                {
                    if (value.Value.PageFrom <= 0)
                    {
                        throw new Exception(TalbeRia.App.Properties.Resources.PrintPreviewView_Error_RangeMustBeGreaterThanZero);
                    }
                    if (value.Value.PageFrom > value.Value.PageTo)
                    {
                        throw new Exception(TalbeRia.App.Properties.Resources.PrintPreviewView_Error_RangeMustBeOrdered);
                    }
                    if (value.Value.PageTo > AvailablePages)
                    {
                        throw new Exception(TalbeRia.App.Properties.Resources.PrintPreviewView_Error_RangeExceedsAvailablePages);
                    }
                }
                SetProperty(ref userPageRange, value);
            }
        }


        /// <summary>
        /// Set by the selection handler when any image, geometry or symbol item is selected.
        /// </summary>
        public bool IsFlipApplicable
        {
            get { return isFlipApplicable; }
            set { SetProperty(ref isFlipApplicable, value); }
        }


        /// <summary>
        /// Loaded lazily by LoadHelp and kept afterwards.
        /// </summary>
        public HelpContent HelpContent
        {
            get { return helpContent; }
            set { SetProperty(ref helpContent, value); }
        }
        #endregion

        #region Exposed Commands

        /// <summary>
        /// Shows the help panel; LoadHelp sets it once content is available.
        /// </summary>
        public bool IsHelpShown
        {
            get { return isHelpShown; }
            set { SetProperty(ref isHelpShown, value); }
        }

        public ICommand HelpCommand { get; }

        public ICommand BrowseHome { get; }

        public ICommand AddPictureCommand { get; }

        public ICommand AddShapeCommand { get; }

        public ICommand AddParagraphCommand { get; }

        public ICommand AddScalableTextCommand { get; }

        public ICommand AddScalableCurvedTextCommand { get; }

        public ICommand AddSymbolCommand { get; }

        public ICommand AddNewLocalSymbolCommand { get; }

        public ICommand AddNewOnlineSymbolCommand { get; }

        public ICommand AddBarcodeCommand { get; }

        public ICommand ToggleBackgroundCommand { get; }

        public ICommand ChangePrinterSettingsCommand { get; }

        public ICommand ChangeSupplyOptionsCommand { get; }

        /// <summary>
        /// Enabled only while CanEditTextData is true.
        /// </summary>
        public ICommand ChangeDataSourceCommand { get; }

        public ICommand ExportToImageCommand { get; }

        #endregion

        #region Requests

        /// <summary>
        /// The requests are exposed through the IInteractionRequest interface, so the view's
        /// triggers can subscribe while only this class can raise them.
        /// </summary>
        public IInteractionRequest FileDialogRequest => fileDialogRequest;


        public IInteractionRequest ErrorNotificationRequest => errorNotification;


        public IInteractionRequest ConfirmExitInteractionRequest => confirmExitInteractionRequest;


        public IInteractionRequest DataRetrievalRequest => dataRetrievalRequest;


        public IInteractionRequest LocalSymbolSelectRequest => localSymbolSelectRequest;


        public IInteractionRequest OnlineSymbolSelectRequest => onlineSymbolSelectRequest;


        public IInteractionRequest SelectPrinterRequest => selectPrinterRequest;


        public IInteractionRequest ChangeSupplyOptionsRequest => changeSupplyOptionsRequest;


        public IInteractionRequest ConvertTemplateRequest => convertTemplateRequest;


        public IInteractionRequest PrintJobSentNotification => printJobSentNotification;


        public IInteractionRequest FitDiagramNotification => fitDiagramNotification;


        public IInteractionRequest BarcodeWarningNotification => barcodeWarningNotification;


        public IInteractionRequest DataSourceCreationRequest => dataSourceCreationRequest;


        public IInteractionRequest MissingPrinterWarningNotification => missingPrinterWarningNotification;


        public IInteractionRequest IncompatiblePrinterWarningNotification => incompatiblePrinterWarningNotification;


        /// <summary>
        /// Backed by dataSourceReleaseRequest, which CheckDataSources raises for each unavailable
        /// data source.
        /// </summary>
        public IInteractionRequest DataSourceRelinkRequest => this.dataSourceReleaseRequest;
        #endregion

        #region Public Methods


        public IxtaVexTemplate Label
        {
            get { return label; }
        }


        public ICommand GoBackCommand { get; }


        public ICommand TakeScreenshotCommand { get; }


        public IViewNotification PrintNotification => printNotification;


        /// <summary>
        /// Reads zero without a label. Setting it does nothing when there is no label or the value
        /// is unchanged; otherwise it runs an undoable command built with the current and requested
        /// lengths, whose callback refreshes the dependent state.
        /// </summary>
        public decimal LabelLength
        {
            get { return label?.ActualLength ?? decimal.Zero; }
            set
            {
                if (label is null || label.ActualLength == value) return;
                var command = new UndoableValueDelegateCommand<IxtaVexTemplate, decimal>(LabelPropertyIds.Length, label, (labelTemplate, v) =>
                    {
                        // When the template refuses the length, the callback stops here, so no
                        // notification, title, surface size or printability update follows.
                        if (!labelTemplate.TryChangeLength(v)) return;

                        RaisePropertyChanged(nameof(LabelLength));
                        this.UpdatePageTitle(labelTemplate);
                        this.CalculateOriginLimits(labelTemplate);
                        this.CheckPrintability();
                    },
                    label.ActualLength, value);
                label.DiagramDocument.UndoRedoService.Execute(command);
            }
        }


        /// <summary>
        /// This works like LabelLength: an undoable change whose callback also rebuilds the
        /// background, but only for Brarelio templates, because only those have a supply.
        /// </summary>
        public PageOrientation LabelOrientation
        {
            // Reads Unknown when no label is loaded.
            get { return label?.Orientation ?? PageOrientation.Unknown; }
            set
            {
                // A missing label or an unchanged value skips the command, so no empty undo step
                // is recorded.
                if (label is null || label.Orientation == value) return;
                var command = new UndoableValueDelegateCommand<IxtaVexTemplate, PageOrientation>(LabelPropertyIds.Orientation, label, (labelTemplate, v) =>
                {
                    if (!labelTemplate.TryChangeOrientation(v)) return;

                    RaisePropertyChanged(nameof(LabelOrientation));
                    this.CalculateOriginLimits(labelTemplate);
                    if (labelTemplate is BrarelioLabelTemplate) this.UpdateDiagramBackground((BrarelioLabelTemplate)labelTemplate);
                },
                    label.Orientation, value);
                label.DiagramDocument.UndoRedoService.Execute(command);
            }
        }


        /// <summary>
        /// Both supply and ribbon are only available on Brarelio templates and read null for any
        /// other template.
        /// </summary>
        public SupplyInfo LabelSupply => (label as BrarelioLabelTemplate)?.Supply;


        public RibbonInfo LabelRibbon => (label as BrarelioLabelTemplate)?.Ribbon;
        #endregion

        #region Editor Interfaces Implementation


        /// <summary>
        /// This must attach the ribbon handler again on every visit, because OnNavigatedFrom
        /// removes it. The length expander is created only for expandable Brarelio labels.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Kept for GoBackExecuted, which needs the navigation journal.
            this.navigationContext = navigationContext;
            // Resets Copies to 1 and activates the first ribbon view before the label arrives.
            this.LoadButtonsFromRegion();

            label = navigationContext.Parameters[EditModule.Label] as IxtaVexTemplate;
            // Convert.ToBoolean returns false for a missing (null) parameter, so both flags
            // default to off.
            canExpandLength = Convert.ToBoolean(navigationContext.Parameters[EditModule.CanExpandLength]);
            isProtectedLabel = Convert.ToBoolean(navigationContext.Parameters[EditModule.IsProtected]);
            initialView = navigationContext.Parameters[EditModule.InitialView] as string;
            appTracker.TrackScreenView(EditModule.FeatureViewNames.Edit, new[] { new KeyValuePair<int, string>(1, initialView) });

            //Font Property
            string defaultFont = settingsService.GetSettings().DefaultFont;
            if (string.IsNullOrEmpty(defaultFont))
            {
                defaultFont = DefaultFontFamily;
            }
            this.SelectedFont = defaultFont;
            // UpdateLabel is async void, so the lines below run as soon as it reaches its first
            // await; its selection and message hooks are attached after the background has loaded.
            this.UpdateLabel(label);

            var tacLabel = label as BrarelioLabelTemplate;
            // Other templates, or a label that may not expand, get no expander, so
            // LabelLengthChanged never fires for them.
            if (canExpandLength && tacLabel != null)
            {
                lengthExpander = new LabelLengthExpander();
                lengthExpander.Attach(tacLabel);
                lengthExpander.LengthChanged += this.LabelLengthChanged;
            }

            this.regionManager.Regions.SingleOrDefault(c => c.Name == EditModule.RibbonRegion).ActiveViews.CollectionChanged += OnRibbonViewChanged;
        }


        /// <summary>
        /// The same view model instance is reused for every navigation to the edit view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }


        /// <summary>
        /// Mirrors OnNavigatedTo: it releases the label and its event hooks, the length expander
        /// and the ribbon region handler, and hides the layer toolbox.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Passing null makes UpdateLabel unhook the previous label's selection and message
            // events and clear the editing flags.
            this.UpdateLabel(null);
            if (lengthExpander != null)
            {
                lengthExpander.Detach();
                lengthExpander.LengthChanged -= this.LabelLengthChanged;
                lengthExpander = null;
            }

            ShowLayerToolbox = false;
            this.regionManager.Regions.SingleOrDefault(c => c.Name == EditModule.RibbonRegion).ActiveViews.CollectionChanged -= OnRibbonViewChanged;
        }

        #region Confirm Navigation
        /// <summary>
        /// Reports no change when there is no label or it cannot be saved. Otherwise it reports a
        /// change unless the label has a filename, that file exists and the label compares equal to
        /// it; a new label that was never saved therefore always counts as changed.
        /// </summary>
        private async Task<bool> IsLabelChanged()
        {
            if (label == null || label.CanSave == false)
                return false;
            else
                return !(label != null && label.CanSave && string.IsNullOrEmpty(label.Filename) == false && File.Exists(label.Filename) && await label.Equals(label.Filename));
        }


        /// <summary>
        /// Allows navigation straight away when it targets print preview or nothing changed.
        /// Otherwise it asks: cancel keeps the editor open, declining leaves without saving, and
        /// confirming saves first. When only Save As applies, SaveLabel returns after raising the
        /// file dialog, so navigation continues before the user has chosen a file.
        /// </summary>
        public async void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            if (navigationContext?.Uri?.Equals(ViewNames.PrintPreviewView) == true || await IsLabelChanged() == false)
            {
                continuationCallback(true);
                return;
            }

            this.confirmExitInteractionRequest.Raise(new CancelableConfirmation()
            {
                Title = Resources.EditView_UnsavedChanges_Title,
                Content = Resources.EditView_UnsavedChanges_Message
            }, async res =>
            {
                if (res.Canceled)
                {
                    continuationCallback(false);
                    return;
                }

                if (!res.Confirmed)
                {
                    continuationCallback(true);
                    return;
                }

                await SaveLabel();
                continuationCallback(true);
            });
        }

        #endregion
        #endregion

        #region Event Handlers

        void ICommandSink.ExecuteCommand(ICommand command, object parameter, out bool handled)
        {
            commandSink.ExecuteCommand(command, parameter, out handled);
        }

        bool ICommandSink.CanExecuteCommand(ICommand command, object parameter, out bool handled)
        {
            return commandSink.CanExecuteCommand(command, parameter, out handled);
        }

        /// <summary>
        /// Reuses the navigation confirmation with no context; the callback sets Cancel on the
        /// closing event when the user chooses to stay.
        /// </summary>
        private void ApplicationClosing(CancelEventArgs cancel)
        {
            this.ConfirmNavigationRequest(null, res => cancel.Cancel = !res);
        }

        /// <summary>
        /// Unpacks the event payload into a target and the callback that receives the chosen data
        /// view.
        /// </summary>
        private void RequestDataView(Tuple<IDataSourceTarget, Action<DataView>> request)
        {
            this.RequestDataView(request.Item1, request.Item2);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The callback runs only when the user confirms, so a cancelled dialog leaves the target
        /// unchanged.
        /// </summary>
        private void RequestDataView(IDataSourceTarget target, Action<DataView> callback)
        {
            var request = new DataRequest()
            {
                Title = Resources.EditView_ExportData_Title,
                Label = this.label,
                Target = target
            };

            this.dataRetrievalRequest.Raise(request, res =>
            {
                if (res.Confirmed)
                    callback(res.DataView);
            });
        }


        /// <summary>
        /// The page title carries the admin mode marker, so it is rebuilt whenever the mode
        /// changes.
        /// </summary>
        private void AdminModeChanged(bool adminMode)
        {
            this.isAdminMode = adminMode;
            this.UpdatePageTitle(this.label);
        }
        /// <summary>
        /// Raised by the length expander when the label grows, so the bound length and the title
        /// follow without an undo step.
        /// </summary>
        private void LabelLengthChanged(decimal newLength)
        {
            this.RaisePropertyChanged(nameof(LabelLength));
            this.UpdatePageTitle(this.label);
        }

        /// <summary>
        /// A NaN shift increment turns shift mode off while the value itself is still stored.
        /// </summary>
        private void ApplySettings(IApplicationSettings settings)
        {
            DisplayUnit = settings.DisplayUnit;
            IsShiftModeEnabled = !float.IsNaN(settings.ShiftKeyMovementIncrement);
            ArrowKeyMovement = settings.ArrowKeyMovementIncrement;
            ShiftArrowKeyMovement = settings.ShiftKeyMovementIncrement;
        }

        /// <summary>
        /// A printer change can make the current label printable or unprintable, so the flag is
        /// recomputed before the property notification.
        /// </summary>
        private void printerContext_OnSelectedPrinterChanged(IxtaVexSuitePrinter printer)
        {
            this.CheckPrintability();
            this.RaisePropertyChanged(nameof(this.SelectedPrinter));
        }

        private bool ToggleBackgroundCanExecute()
        {
            return CanToggleBackground;
        }

        #region Buttons Handlers

        /// <summary>
        /// The application module is loaded first, so the start view is registered before the main
        /// region navigates to it.
        /// </summary>
        private void BrowseHomeExecuted()
        {
            this.moduleManager.LoadModule(ModuleNames.ApplicationModule);
            this.regionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.StartView);
        }

        /// <summary>
        /// Does nothing when the journal has no earlier entry.
        /// </summary>
        private void GoBackExecuted()
        {
            if (navigationContext.NavigationService.Journal.CanGoBack)
            {
                navigationContext.NavigationService.Journal.GoBack();
            }
        }

        /// <summary>
        /// Runs only for templates that need conversion. On confirmation the template is converted
        /// with the chosen supply, ribbon and orientation, replaces the current label through
        /// UpdateLabel, and then onCompleted runs; a cancelled dialog never calls onCompleted.
        /// </summary>
        private void RequestLabelConversion(System.Action onCompleted)
        {
            if (!TemplateNeedsConversion) return;

            //Label needs conversion; request data from user.
            var request = new ConvertTemplateRequest()
            {
                Title = TalbeRia.App.Properties.Resources.Common_LabelConversion_Title,
                Template = label as TacLabelTemplate
            };

            this.convertTemplateRequest.Raise(request, res =>
            {
                if (!res.Confirmed) return;

                var convertedLabel = this.templateConvertor.ConvertTemplate(res.Template, res.Supply, res.Ribbon, res.Orientation);

                this.UpdateLabel(convertedLabel);
                onCompleted?.Invoke();
            });
        }

        /// <summary>
        /// A label that is not a Brarelio template has no supply options, so the command offers
        /// conversion instead, with nothing to run afterwards.
        /// </summary>
        private void ChangeSupplyOptionsExecuted()
        {
            var brarelioLabel = label as BrarelioLabelTemplate;
            if (brarelioLabel == null)
            {
                this.RequestLabelConversion(null);
                return;
            }

            var request = new ChangeSupplyOptionsRequest()
            {
                Title = TalbeRia.App.Properties.Resources.EditView_ChangeSupplyOptions_Title,
                Supply = brarelioLabel.Supply,
                Ribbon = brarelioLabel.Ribbon,
                Orientation = brarelioLabel.Orientation
            };

            this.changeSupplyOptionsRequest.Raise(request, res =>
            {
                // The && binds tighter than ||, so the dialog result is ignored when it was not
                // confirmed or when supply, ribbon and orientation all equal the current values.
                if (!res.Confirmed || brarelioLabel.Supply == res.Supply && brarelioLabel.Ribbon == res.Ribbon && brarelioLabel.Orientation == res.Orientation) return;
                var command = this.CreateChangeSupplyOptionsCommand(brarelioLabel, res);
                brarelioLabel.DiagramDocument.UndoRedoService.Execute(command);
            });
        }

        /// <summary>
        /// Builds an undoable command from a snapshot of the current supply, ribbon and orientation
        /// and from the requested ones; the same callback applies whichever set it receives.
        /// </summary>
        private IUndoableCommand CreateChangeSupplyOptionsCommand(BrarelioLabelTemplate target,
                                                                  ChangeSupplyOptionsRequest request)
        {
            return new UndoableValueDelegateCommand<BrarelioLabelTemplate, ChangeSupplyOptionsRequest>(LabelPropertyIds.SupplyOptions,
                target, (label, details) =>
                {
                    var raiseChanged = false;
                    // The length is captured before the supply changes and applied again
                    // afterwards, so the label keeps its length whenever the new supply accepts
                    // it.
                    var actualLength = target.ActualLength;

                    if (label.TryChangeSupply(details.Supply))
                    {
                        label.TryChangeLength(actualLength);
                        RaisePropertyChanged(nameof(this.LabelSupply));
                        raiseChanged = true;
                    }

                    if (label.TryChangeRibbon(details.Ribbon))
                    {
                        RaisePropertyChanged(nameof(this.LabelRibbon));
                    }

                    if (label.TryChangeOrientation(details.Orientation))
                    {
                        RaisePropertyChanged(nameof(this.LabelOrientation));
                        raiseChanged = true;
                    }

                    // A ribbon change alone only raises LabelRibbon; surface size, background and
                    // title are rebuilt only when the supply or orientation changed.
                    if (raiseChanged)
                    {
                        this.CalculateOriginLimits(label);
                        this.UpdateDiagramBackground(label);
                        this.UpdatePageTitle(label);
                    }
                },
                new ChangeSupplyOptionsRequest()
                {
                    Supply = target.Supply,
                    Ribbon = target.Ribbon,
                    Orientation = target.Orientation
                },
                request);
        }

        #region File Handling

        /// <summary>
        /// Save needs everything Save As needs, plus a label loaded from disk with a filename, and
        /// a protected label additionally needs admin mode. For example, a protected label in
        /// normal mode can still use Save As but not Save.
        /// </summary>
        private bool SaveCanExecute(object obj)
        {
            return this.SaveAsCanExecute(obj) && label?.IsFromDisk == true && !string.IsNullOrEmpty(label?.Filename)
                && (!isProtectedLabel || isAdminMode);
        }

        /// <summary>
        /// A template that needs conversion counts as savable, because saving it goes through the
        /// conversion dialog first.
        /// </summary>
        private bool SaveAsCanExecute(object obj)
        {
            return label?.CanSave == true || this.TemplateNeedsConversion;
        }

        private async void SaveExecuted(object obj)
        {
            if (!SaveCanExecute(obj)) return;

            await this.SaveLabel(label.Filename);
        }

        private void SaveAsExecuted(object obj)
        {
            if (!SaveAsCanExecute(obj)) return;

            this.SaveLabelAs();
        }

        /// <summary>
        /// Used by the unsaved-changes prompt: it saves in place when Save is allowed, falls back
        /// to Save As when only that is allowed, and otherwise does nothing.
        /// </summary>
        private async Task SaveLabel()
        {
            if (this.SaveCanExecute(null))
            {
                await this.SaveLabel(label.Filename);
                return;
            }

            if (this.SaveAsCanExecute(null))
            {
                this.SaveLabelAs();
            }
        }

        private async Task SaveLabel(string filename)
        {
            // A template that needs conversion is converted first; the completion callback calls
            // this method again with the label file extension, and by then the label no longer
            // needs conversion, so it gets saved.
            if (this.TemplateNeedsConversion)
            {
                var convertedFilename = Path.ChangeExtension(filename, Constants.LabelFileExtension);
                this.RequestLabelConversion(async () => await this.SaveLabel(convertedFilename));
                return;
            }

            // An empty filename skips saving without any notification.
            if (string.IsNullOrEmpty(filename)) return;

            try
            {
                await this.label.Save(filename);
            }
            catch (UnauthorizedAccessException e)
            {
                // Access-denied errors are logged as warnings and shown with the exception's own
                // message; every other failure is logged as an exception and shown with a generic
                // message.
                this.logger.Log(Resources.EditView_FailedToSave + e, Category.Warn, Priority.Medium);
                var notification = new Notification
                {
                    Title = Resources.EditView_AccessDeniedSaving_Title,
                    Content = e.Message
                };
                errorNotification.Raise(notification);
            }
            catch (Exception dex)
            {
                this.logger.Log(Resources.EditView_FailedToSave + dex, Category.Exception, Priority.Medium);
                var notification = new Notification
                {
                    Title = Resources.EditView_FailedToSaveTitle,
                    Content = Resources.EditView_FailedToSaveNotification
                };
                errorNotification.Raise(notification);
            }
        }

        /// <summary>
        /// Suggests the current file name with the label extension, opening in the custom Save As
        /// folder when one is set and in the saved labels folder otherwise. When the library is not
        /// accessible an error is shown and the initial directory is cleared. After confirmation
        /// the title and remembered folder are updated before the save.
        /// </summary>
        private void SaveLabelAs()
        {
            var request = new FileDialogInteractionRequest
            {
                Filename = System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(label.Filename, Constants.LabelFileExtension)),
                InitialDirectory =
                    string.IsNullOrEmpty(applicationDirectories.CustomSaveAsLocation)
                        ? Path.Combine(applicationDirectories.SavedLabels)
                        : applicationDirectories.CustomSaveAsLocation,
                DialogType = FileDialogInteractionRequest.FileDialogType.Save
            };
            request.Filters.Add(new FileDialogFilter(Resources.EditView_FileDialog_Filters_FilterTalbeRiaFiles,
                Constants.LabelFileExtension));

            if (!this.labelLibraryService.CheckAccessToLibrary())
            {
                errorNotification.Raise(new Notification
                {
                    Title = Resources.File_AccessDeniedNotificationTitle,
                    Content = Resources.General_AccessDeniedNotificationContent
                });

                request.InitialDirectory = null;
            }

            this.fileDialogRequest.Raise(request, async res =>
            {
                if (!res.Confirmed) return;

                // The title is set to the chosen file name, extension included, before the page
                // title is rebuilt.
                label.Title = Path.GetFileName(res.Filename);
                // Remembered so the next Save As dialog opens in the folder chosen this time.
                this.applicationDirectories.CustomSaveAsLocation = Path.GetDirectoryName(res.Filename);
                this.UpdatePageTitle(label);

                await this.SaveLabel(res.Filename);
            });
        }

        #endregion



        #region Add Items

        /// <summary>
        /// A null item means browsing the disk for a new file; a non-null item comes from the image
        /// history, gets its last-open time refreshed, and is added at a size that fits the
        /// surface.
        /// </summary>
        private void AddPictureExecuted(ImageInfo item)
        {
            if (item == null)
            {
                var request = selectFilterProvider.Value.CreateOpenFileRequest(Resources.EditView_FileDialog_AddImage);
                this.fileDialogRequest.Raise(request, res =>
                {
                    if (!res.Confirmed) return;
                    // SVG is checked before images because LocalFilters also puts .svg among the
                    // image extensions; without this order SVG files would be loaded as bitmaps.
                    if (selectFilterProvider.Value.IsSymbolSupported(res.Filename))
                    {
                        this.AddSymbol(res.Filename);
                        return;
                    }
                    else if (selectFilterProvider.Value.IsImageSupported(res.Filename))
                    {
                        this.AddImage(res.Filename);
                        return;
                    }

                    var notification = new Notification
                    {
                        Title = Resources.EditView_UnsupportedFile_Title,
                        Content = Resources.EditView_UnsupportedFile_Message
                    };
                    errorNotification.Raise(notification);
                });

                return;
            }

            // Refreshing the timestamp keeps the recent images view ordered by last use.
            item.Timestamp.LastOpenTime = DateTime.Now;
            var diagramArea = this.Document.SurfaceAreaSize;

            SizeF fit = FitInSize(item.Image.Width, item.Image.Height,
                                  diagramArea.Width, diagramArea.Height);
            AddImage(item, fit);
        }

        /// <summary>
        /// Adds a symbol picked from the recent or popular lists, sized to fit the surface, and
        /// records it again under its own category.
        /// </summary>
        private async void AddSymbolExecuted(SymbolInfo symbol)
        {
            symbol.Timestamp.LastOpenTime = DateTime.Now;
            // A symbol of the history is rebuilt unloaded in a new session, and its size is read
            // from its content.
            if (!symbol.IsLoaded)
                await symbol.Load();
            var diagramArea = this.Document.SurfaceAreaSize;

            SizeF fit = FitInSize(symbol.SvgSize.Width, symbol.SvgSize.Height,
                                  diagramArea.Width, diagramArea.Height);
            AddSymbol(symbol, fit);
            // Records the symbol under the category it already carries, unlike dialog-picked
            // symbols, which are recorded under Symbols.
            this.persistanceService.AddItem(symbol.Category, symbol);
        }

        private void AddNewLocalSymbolExecuted()
        {
            this.AddSymbol(this.localSymbolSelectRequest);
        }

        private void AddNewOnlineSymbolExecuted()
        {
            this.AddSymbol(this.onlineSymbolSelectRequest);
        }

        /// <summary>
        /// Shared by the local and online symbol pickers; only the interaction request differs. A
        /// cancelled dialog or an empty selection adds nothing.
        /// </summary>
        private void AddSymbol(InteractionRequest<SymbolSelectInteractionRequest> interActions)
        {
            var request = new SymbolSelectInteractionRequest
            {
                Title = Resources.EditView_ImportGraphics_Title
            };
            interActions.Raise(request, res =>
            {
                if (!res.Confirmed || res.SelectedSymbol is null) return;
                this.AddSymbol(res.SelectedSymbol, SerializationCategories.Symbols);
            });
        }

        /// <summary>
        /// Loads the image and computes its fitted size on a worker thread, then adds it on the
        /// synchronization context captured at this call, normally the UI thread. A failed load is
        /// logged and reported, and no item is added.
        /// </summary>
        private void AddImage(string filename)
        {
            Task.Run(async () =>
            {
                var loader = new ImageInfo(filename);
                await loader.Load();

                var diagramArea = this.Document.SurfaceAreaSize;
                var fit = FitInSize(loader.Image.Width, loader.Image.Height, diagramArea.Width, diagramArea.Height);

                return Tuple.Create(loader, fit);
            }).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    this.logger.Log("Error loading image: " + task.Exception.Flatten(), Category.Exception, Priority.Medium);
                    var n = new Notification
                    {
                        Title = Resources.EditView_ErrorLoadingImage_Title,
                        Content = Resources.EditView_ErrorLoadingImage_Message
                    };
                    this.errorNotification.Raise(n);
                    return;
                }

                this.AddImage(task.Result.Item1, task.Result.Item2);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// A file chosen through the picture dialog is added as a symbol but recorded under the
        /// Images category.
        /// </summary>
        private void AddSymbol(string filename)
        {
            var symbol = new FileSymbol(filename);
            this.AddSymbol(symbol, SerializationCategories.Images);
        }

        /// <summary>
        /// Wraps the symbol with a timestamp keyed by its identifier, loads it to learn its SVG
        /// size, fits it to the surface, adds it, and records it under the given category.
        /// </summary>
        private async void AddSymbol(ISymbol symbol, string category)
        {
            var symbolInfo = new SymbolInfo(symbol, category, new ItemTimestamp(symbol.Identifier, SerializationCategories.Default));

            await symbolInfo.Load();
            var diagramArea = this.Document.SurfaceAreaSize;

            var fit = FitInSize(symbolInfo.SvgSize.Width, symbolInfo.SvgSize.Height, diagramArea.Width, diagramArea.Height);

            this.AddSymbol(symbolInfo, fit);
            this.persistanceService.AddItem(category, symbolInfo);
        }

        /// <summary>
        /// Places the barcode at the next position with its catalog size and symbology, filled with
        /// the catalog sample text as a single value source.
        /// </summary>
        private void AddBarcodeExecuted(BarcodeInfo barcode)
        {
            var pos = new RectangleF(this.NextItemPosition(), barcode.OptimalSize.FromNative());
            var item = Document.ItemFactory.CreateBarcodeDiagramItem();
            item.ApplyState(item.UpdateBounds(pos));
            item.Type = barcode.Symbology;
            item.Source = new SingleValueBarcodeDataSource(barcode.Text);

            // Only barcodes that expose a font family get the default text font; both changes are
            // collected and executed together as one batch.
            if (item.AvailableProperties.Contains(FontProperties.FontFamily))
            {
                var aggregator = new CommandAggregator();
                ((ICommandExecutor)item).ExecuteCommand(EditingCommands.ChangeFontFamilyCommand, new FontFamily("arial"), aggregator);
                ((ICommandExecutor)item).ExecuteCommand(EditingCommands.ChangeFontSizeCommand, 8.0, aggregator);
                aggregator.Execute();
            }

            // Binding the font color to the ribbon field makes the human-readable text follow the
            // ribbon color.
            if (ribbonField != null)
            {
                item.BindPropertyToField(FontProperties.FontColor, ribbonField);
            }

            AddItem(item);
        }

        /// <summary>
        /// New scalable text starts at 96 by 48 units, bold and centered, in the selected font.
        /// </summary>
        private void AddScalableTextExecuted()
        {
            var pos = new RectangleF(this.NextItemPosition(), new SizeF(96f, 48f));
            var item = Document.ItemFactory.CreateScalableTextDiagramItem();
            item.ApplyState(item.UpdateBounds(pos));
            item.FontFamily = SelectedFont;
            item.Text = Resources.EditView_ScalableText_Text;
            item.IsBold = true;
            item.TextAlignment = TextAlignment.Center;

            if (ribbonField != null)
            {
                // Text and border colors follow the ribbon when the template has one; without it
                // the item keeps its defaults.
                item.BindPropertyToField(nameof(IScalableTextDiagramItem.TextColor), ribbonField);
                item.BindPropertyToField(nameof(IGeometryDiagramItem.BorderColor), ribbonField);
            }

            this.AddItem(item);
        }

        /// <summary>
        /// Same as scalable text, except that curved text starts left-aligned.
        /// </summary>
        private void AddScalableCurvedTextExecuted()
        {
            var pos = new RectangleF(this.NextItemPosition(), new SizeF(96f, 48f));
            var item = Document.ItemFactory.CreateScalableCurvedTextDiagramItem();
            item.ApplyState(item.UpdateBounds(pos));
            item.FontFamily = SelectedFont;
            item.Text = Resources.EditView_ScalableCurvedText_Text;
            item.IsBold = true;
            item.TextAlignment = TextAlignment.Left;

            if (ribbonField != null)
            {
                item.BindPropertyToField(nameof(IScalableTextDiagramItem.TextColor), ribbonField);
                item.BindPropertyToField(nameof(IGeometryDiagramItem.BorderColor), ribbonField);
            }

            this.AddItem(item);
        }

        /// <summary>
        /// A paragraph starts at 192 by 96 units with 12-point text in the selected font.
        /// </summary>
        private void AddParagraphExecuted()
        {
            var pos = new RectangleF(this.NextItemPosition(), new SizeF(192f, 96f));
            var item = Document.ItemFactory.CreateParagraphDiagramItem();
            item.ApplyState(item.UpdateBounds(pos));
            item.SetText(Resources.EditView_ScalableText_Text, true, false, false, default(Color), SelectedFont, 12.0, TextAlignment.Left);

            if (ribbonField != null)
            {
                item.BindPropertyToField(FontProperties.FontName, ribbonField);
                item.BindPropertyToField(nameof(IGeometryDiagramItem.BorderColor), ribbonField);
            }

            this.AddItem(item);
        }


        /// <summary>
        /// Every added item goes on the top layer and is then selected, which fires the selection
        /// handler, and scrolled into view.
        /// </summary>
        private void AddItem(IDiagramItem item)
        {
            Document.AddItemToTopLayer(item);
            Document.SelectionService.Select(item);
            Document.MakeVisible(item);
        }

        /// <summary>
        /// Images are recorded in the Images history each time one is placed.
        /// </summary>
        private void AddImage(ImageInfo imageInfo, SizeF size)
        {
            var image = Document.ItemFactory.CreateImageDiagramItem();
            image.ApplyState(image.UpdateBounds(new RectangleF(this.NextItemPosition(), size)));
            image.Source = imageInfo.Image;
            this.AddItem(image);

            this.persistanceService.AddItem(SerializationCategories.Images, imageInfo);
        }

        /// <summary>
        /// Places the symbol and binds its foreground to the ribbon; recording it in the history is
        /// left to the callers.
        /// </summary>
        private void AddSymbol(SymbolInfo symbolInfo, SizeF size)
        {
            var symbol = Document.ItemFactory.CreateSymbolDiagramItem();
            symbol.ApplyState(symbol.UpdateBounds(new RectangleF(this.NextItemPosition(), size)));
            symbol.SvgSymbol = symbolInfo;

            if (ribbonField != null)
            {
                symbol.BindPropertyToField(nameof(ISymbolDiagramItem.ForegroundColor), ribbonField);
            }

            this.AddItem(symbol);
        }

        /// <summary>
        /// Shapes get a border thickness of 5. With a ribbon field the border, and the fill for
        /// filled shapes, are bound to it; without one they are set to black. Shapes without fill
        /// never get a background.
        /// </summary>
        private void AddGeometryExecuted(GeometryInfo geometry)
        {
            var pos = new RectangleF(this.NextItemPosition(), geometry.PrefferedSize);
            var item = Document.ItemFactory.CreateGeometryDiagramItem();
            item.ApplyState(item.UpdateBounds(pos));
            item.Data = geometry.CoreGeometry;
            item.BorderThickness = 5;

            if (ribbonField != null)
            {
                if (geometry.HasFill)
                {
                    item.BindPropertyToField(nameof(IGeometryDiagramItem.Background), ribbonField);
                }
                item.BindPropertyToField(nameof(IGeometryDiagramItem.BorderColor), ribbonField);
            }
            else
            {
                if (geometry.HasFill)
                {
                    item.Background = Color.Black;
                }
                item.BorderColor = Color.Black;
            }

            this.AddItem(item);
        }
        #endregion

        /// <summary>
        /// Returns null when no document is loaded.
        /// </summary>
        private IEnumerable<IGeometryDiagramItem> GetSelectedGeometryItems()
        {
            return Document?.SelectionService.Selection.OfType<IGeometryDiagramItem>();
        }

        /// <summary>
        /// One selected shape uses a single-command aggregator; several shapes are collected under
        /// the background property id, so every toggle goes through one Execute call on the
        /// undo/redo service.
        /// </summary>
        private void ToggleBackgroundExecuted()
        {
            var targets = this.GetSelectedGeometryItems();

            IUndoableCommandAggregator aggregator = null;
            if (targets.Count() == 1)
            {
                aggregator = new UndoableSingleCommandAggregator(Document.UndoRedoService);
            }
            else
            {
                aggregator = new UndoableCommandAggregator(LabelPropertyIds.Background, Document.UndoRedoService);
            }

            foreach (var target in targets)
            {
                aggregator.Add(target.ToggleBackground());
            }
            aggregator.Execute();
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Fetches the supply's background asynchronously and applies it on the UI context, with
        /// white as the fallback when no brush comes back.
        /// </summary>
        private void UpdateDiagramBackground(BrarelioLabelTemplate label)
        {
            this.labelService.GetLabelBackground(label.Supply, this.label.Orientation).ContinueWith(tsk =>
                this.SurfaceBackground = tsk.Result ?? Brushes.White, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The surface size is derived from the template's width, length and orientation and
        /// written into the current label's graph, which bounds item placement.
        /// </summary>
        private void CalculateOriginLimits(IxtaVexTemplate template)
        {
            this.label.DiagramDocument.Graph.SurfaceAreaSize = TemplateUtils.CalculateDiagramSize(template.ActualWidth, template.ActualLength, template.Orientation);
        }

        /// <summary>
        /// Returns one or two orientations: the supply's default plus its alternate when it has
        /// one, sorted by enum value.
        /// </summary>
        private static IEnumerable<PageOrientation> GetAvailableOrientations(SupplyInfo labelSupply)
        {
            var orientations = new List<PageOrientation>(2);

            orientations.Add(labelSupply.DefaultOrientation);
            if (labelSupply.AlternateOrientation != null)
            {
                orientations.Add(labelSupply.AlternateOrientation.Value);
            }

            orientations.Sort();

            return orientations;
        }

        /// <summary>
        /// Shrinks the limits by 2% for a margin and scales down while keeping the ratio; smaller
        /// images are never enlarged. For example, 400×100 in a 204×204 area gives limits of 200,
        /// so the width is cut to 200 and the result is 200×50; 100×400 fails the height check and
        /// gives 50×200.
        /// </summary>
        private static SizeF FitInSize(float width, float height, float maxWidth, float maxHeight)
        {
            maxWidth /= 1.02f;
            maxHeight /= 1.02f;

            var fittedWidth = width;
            var fittedHeight = height;
            var ratio = width / height;

            if (fittedWidth > maxWidth)
            {
                fittedWidth = maxWidth;
                fittedHeight = maxWidth / ratio;
            }

            if (fittedHeight > maxHeight)
            {
                return new SizeF(maxHeight * ratio, maxHeight);
            }

            return new SizeF(fittedWidth, fittedHeight);
        }

        /// <summary>
        /// Swaps in the new label, resets the selection flags, and raises every label-dependent
        /// property; then, after awaiting the background for Brarelio templates, it moves the
        /// selection and message hooks from the previous label to the new one.
        /// </summary>
        private async void UpdateLabel(IxtaVexTemplate label)
        {
            // Captured before the await, so the handlers are removed from the label that was
            // actually replaced.
            var previousLabel = this.label;

            this.label = label;
            this.CanEditBarcodeData = false;
            this.CanEditTextData = false;
            this.CanToggleBackground = false;
            this.CheckPrintability();
            this.RaisePropertyChanged(nameof(Document));
            this.RaisePropertyChanged(nameof(Label));
            this.RaisePropertyChanged(nameof(LabelLength));
            this.RaisePropertyChanged(nameof(LabelOrientation));
            this.RaisePropertyChanged(nameof(LabelSupply));
            this.RaisePropertyChanged(nameof(LabelRibbon));
            this.RaisePropertyChanged(nameof(UserPageRange));

            var tacLabel = this.label as BrarelioLabelTemplate;

            var background = tacLabel != null
                ? await this.labelService.GetLabelBackground(tacLabel.Supply, this.label.Orientation)
                : null;

            // Non-Brarelio templates clear the ribbon field, so new items keep their own colors.
            this.ribbonField = tacLabel?.RibbonField;
            this.supplyBackgroundColorField = tacLabel?.SupplyBackgroundColorField;

            this.AvailableOrientations = tacLabel?.Supply != null ? GetAvailableOrientations(tacLabel.Supply) : null;

            this.SurfaceBackground = background ?? Brushes.White;

            if (previousLabel != null)
            {
                (previousLabel.DiagramDocument.SelectionService.Selection as INotifyCollectionChanged).CollectionChanged -= DiagramSelection_OnCollectionChanged;
                previousLabel.DiagramDocument.Graph.MessageReceived -= Diagram_OnMessageReceived;
            }

            if (this.label != null)
            {
                (this.label.DiagramDocument.SelectionService.Selection as INotifyCollectionChanged).CollectionChanged += DiagramSelection_OnCollectionChanged;
                this.label.DiagramDocument.Graph.MessageReceived += Diagram_OnMessageReceived;
                this.UpdatePageTitle(this.label);
                // Raised so the view fits the diagram to the new label.
                this.RequestFitDiagram();
                // May raise relink dialogs for missing data sources before editing starts.
                this.CheckDataSources();
                ((this.label.DiagramDocument.Graph as INextRecordController)).UpdateItemsForNextRecordEnabled();
            }
        }

        /// <summary>
        /// Only the print-started message is handled; it shows a notification that names the label
        /// title.
        /// </summary>
        private void Diagram_OnMessageReceived(DiagramMessage message)
        {
            if (message.Id == DiagramMessage.PrintStartedMessageId)
            {
                this.printJobSentNotification.Raise(new Notification()
                {
                    Title = Resources.File_PrintingMessage,
                    Content = string.Format(TalbeRia.Infrastructure.Properties.Resources.PrintPreviewView_Notification_Message, this.label?.Title)
                });
            }
        }

        /// <summary>
        /// Recomputes every selection-dependent flag. For example, a barcode together with an image
        /// gives SelectionHasBarcode and IsFlipApplicable true, while CanEditBarcodeData stays
        /// false because more than one item is selected.
        /// </summary>
        private void DiagramSelection_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var selection = sender as IEnumerable<IDiagramItem>;

            this.SelectionHasBarcode = selection.Count() > 0 && selection.Any(c => c is IBarcodeDiagramItem);
            this.CanEditBarcodeData = selection.Count() == 1 && selection.All(c => c is IBarcodeDiagramItem);
            this.IsFlipApplicable = selection.Count() > 0 && selection.Any(c => c is IImageDiagramItem || c is IGeometryDiagramItem
                                                 || c is ISymbolDiagramItem);
            this.CanEditTextData = selection.Count(c => c is IDataSourceTarget) == 1;
            var graphItem = this.GetSelectedGeometryItems();
            this.CanToggleBackground = graphItem != null && graphItem.Any();

            // The automatic aspect-ratio choice is applied only while the user has not forced a
            // value.
            if (!this.KeepAspectRatio.HasValue)
            {
                this.label.DiagramDocument.Graph.EditorOptions.KeepAspectRatio = KeepTheAspectRatio(selection);
            }

            this.RaisePropertyChanged(nameof(SelectionPropertyInformation));
            this.RaisePropertyChanged(nameof(BarcodeData));
        }

        /// <summary>
        /// True only for a selection of exactly one image or symbol item; any other selection,
        /// including an empty one, does not keep the ratio.
        /// </summary>
        private static bool KeepTheAspectRatio(IEnumerable<IDiagramItem> selection)
        {
            if (selection.Count() == 1)
            {
                return selection.All(c => c is IImageDiagramItem || c is ISymbolDiagramItem);
            }

            return false;
        }

        /// <summary>
        /// Changes the data source of the single selected target to the data view the user picks;
        /// the guard repeats the can-execute check.
        /// </summary>
        private void ChangeDataSourceExecuted()
        {
            if (!CanEditTextData) return;

            var target = this.Document.SelectionService.Selection.OfType<IDataSourceTarget>().SingleOrDefault();

            RequestDataView(target, data =>
            {
                target.ChangeDataSource(data);
            });
        }



        private bool ChangeDataSourceCanExecute()
        {
            return CanEditTextData;
        }

        /// <summary>
        /// Printing needs a label, a selected printer that can hold the label, and no job in
        /// progress.
        /// </summary>
        private bool PrintCanExecute(object parameter)
        {
            return (this.label != null && this.SelectedPrinter != null && this.IsLabelPrintableOnSelectedPrinter && !this.IsPrinting);
        }

        /// <summary>
        /// When printing is not possible, up to three recovery branches run in turn: with no
        /// printers it offers a PDF preview, with printers but none selected it opens printer
        /// selection and retries afterwards, and with a printer that cannot hold the label it warns
        /// and retries. Otherwise invalid barcodes are checked before the job is sent.
        /// </summary>
        private void PrintExecuted(object parameter)
        {
            if (PrintCanExecute(parameter) == false)
            {

                if (printService.AvailablePrinters == null || printService.AvailablePrinters.Count == 0)
                {
                    var warn = new MissingPrinterWarningConfirmation
                    {
                        Title = TalbeRia.App.Properties.Resources.EditView_NoPrintersAvailable_Title
                    };

                    // The scheduler is captured here on the calling thread, so the PDF export
                    // started from the dialog callback runs on it.
                    var scheduler = TaskScheduler.FromCurrentSynchronizationContext();

                    missingPrinterWarningNotification.Raise(warn, res =>
                    {
                        if (!res.CreatePreview) return;

                        Task.Factory.StartNew(this.ExportToPdfExecuted, CancellationToken.None, TaskCreationOptions.None, scheduler);
                    });
                }

                if (printService.AvailablePrinters != null && printService.AvailablePrinters.Count > 0 && this.SelectedPrinter == null)
                {
                    // Removes any earlier retry handler, so repeated print attempts never stack
                    // several retries.
                    if (this.pendingPrintRetry != null)
                    {
                        this.printerContext.SelectedPrinterChanged -= this.pendingPrintRetry;
                    }

                    // Declared as null first so the lambda can refer to itself and unsubscribe
                    // after its first call.
                    Action<IxtaVexSuitePrinter> localCopyofContextUpdate = null;

                    localCopyofContextUpdate = p =>
                    {
                        this.printerContext.SelectedPrinterChanged -= localCopyofContextUpdate;
                        this.pendingPrintRetry = null;
                        this.PrintExecuted(null);
                    };

                    this.pendingPrintRetry = localCopyofContextUpdate;
                    this.printerContext.SelectedPrinterChanged += localCopyofContextUpdate;

                    //Open the dialogue to select the preferred printer.
                    this.SelectPrinterExecuted();
                }

                if (this.SelectedPrinter != null && !this.SelectedPrinter.IsLabelWithinBounds(label))
                {
                    var res = new IncompatiblePrinterWarningConfirmation
                    {
                        Title = TalbeRia.App.Properties.Resources.EditView_PrinterCannotHandlePage_Title,
                        TargetLabel = label
                    };

                    this.incompatiblePrinterWarningNotification.Raise(res, c =>
                    {
                        // The retry runs only when the user confirmed and a printer was chosen in
                        // the warning.
                        if (c.Confirmed == false || c.SelectedPrinter is null) return;

                        this.PrintExecuted(null);
                    });
                }
                return;
            }

            // Null bounds are passed when no page range is set, so barcode validation covers the
            // whole document.
            var validationResults = label.DiagramDocument.Graph
                .GetInvalidBarcodes(UserPageRange?.PageFrom, UserPageRange?.PageTo);

            if (validationResults.Any())
            {
                var res = new BarcodeWarningConfirmation
                {
                    Title = TalbeRia.App.Properties.Resources.EditView_BarcodeWarning_Title,
                    BarcodeValidationResults = validationResults
                };

                // With invalid barcodes the job is sent only after the user confirms the warning.
                barcodeWarningNotification.Raise(res, results =>
                {
                    if (results.Confirmed == false) return;

                    this.PrinterSendJob();
                });
            }
            else
            {
                this.PrinterSendJob();
            }
        }

        /// <summary>
        /// Builds the print ticket for the label and the copy count, tracks the event, and hands
        /// everything to the view, which reports the print task back through NextPrintOptionAction.
        /// </summary>
        private void PrinterSendJob()
        {
            var printTicket = SelectedPrinter.CreatePrintTicket(label, this.Copies);
            appTracker.TrackEvent(TrackingCategories.Print, TrackingActions.Print, EditModule.FeatureViewNames.Edit, new[] { new KeyValuePair<int, string>(1, initialView) });

            printNotification.Raise(new PrintEventArgs(printTicket, SelectedPrinter, label.Title, NextPrintOptionAction, UserPageRange));
        }


        /// <summary>
        /// Keeps IsPrinting set until the print task finishes. Failures are only logged, and the
        /// requery at the end re-enables the print commands.
        /// </summary>
        private async void NextPrintOptionAction(Task printTask)
        {
            this.IsPrinting = true;

            try
            {
                await printTask;
            }
            catch (Exception e)
            {
                this.logger.Log("Print job failed: " + e, Category.Exception, Priority.Medium);
            }
            finally
            {
                this.IsPrinting = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Passes the label, the initial view, the copy count, the unsaved-changes flag and this
        /// view model to the preview; ConfirmNavigationRequest skips its prompt for this target.
        /// </summary>
        private async void PrintPreviewExecuted(object parameter)
        {
            this.moduleManager.LoadModule(ModuleNames.ApplicationModule);
            var parameters = new NavigationParameters();
            parameters.Add(EditModule.Label, this.label);
            parameters.Add(EditModule.InitialView, this.initialView);
            parameters.Add(EditModule.Copies, this.copies);
            parameters.Add(EditModule.HasUnsavedChanges, await this.IsLabelChanged());
            parameters.Add(EditModule.EditViewModel, this);
            this.regionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.PrintPreviewView, parameters);
        }

        /// <summary>
        /// Applies the printer from the dialog to the shared context, which re-checks printability
        /// and fires any pending print retry, and then stores the printer's full name in the
        /// settings when they differ.
        /// </summary>
        private void SelectPrinterExecuted()
        {
            var request = new PrinterSelectInteraction
            {
                Title = Resources.EditView_SelectPrinter_Title,
                SelectedPrinter = this.SelectedPrinter
            };
            this.selectPrinterRequest.Raise(request, res =>
            {
                printerContext.SelectedPrinter = res.SelectedPrinter;

                var settings = settingsService.GetSettings();
                var newSettings = new ApplicationSettingsBuilder()
                                      .CopyFrom(settings)
                                      .SetSelectedPrinter(res.SelectedPrinter?.FullName)
                                      .Build();

                if (newSettings != settings)
                {
                    settingsService.UpdateSettings(newSettings);
                }
            });
        }

        /// <summary>
        /// Exports the diagram as an image and saves it as PNG at the chosen path; nothing happens
        /// when no image could be produced.
        /// </summary>
        private void ExportToImageExecuted()
        {
            var image = this.label?.DiagramDocument?.Presenter?.ExportAsImage();

            if (image == null) return;

            var request = new FileDialogInteractionRequest
            {
                Filename = System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(label.Filename, ".png")),
                DialogType = FileDialogInteractionRequest.FileDialogType.Save
            };
            request.Filters.Add(new FileDialogFilter(
                Resources.EditView_FileDialog_Filters_FilterImageFiles,
                "png"));

            this.fileDialogRequest.Raise(request, result =>
            {
                if (!request.Confirmed) return;

                using (var stream = System.IO.File.Create(request.Filename))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    encoder.Save(stream);
                }
            });
        }

        /// <summary>
        /// Sets IsPrinting while the PDF export runs and clears it in a continuation on the UI
        /// context, which also re-queries command states.
        /// </summary>
        private void ExportToPdfExecuted()
        {
            var request = new FileDialogInteractionRequest
            {
                Filename = System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(label.Filename, ".pdf")),
                DialogType = FileDialogInteractionRequest.FileDialogType.Save
            };
            request.Filters.Add(new FileDialogFilter(Resources.EditView_FileDialog_Filters_FilterPdfFiles, "pdf"));

            this.fileDialogRequest.Raise(request, result =>
            {
                if (!result.Confirmed) return;

                this.IsPrinting = true;

                this.label?.DiagramDocument?.Presenter?.ExportAsPDF(result.Filename)?
                    .ContinueWith(t =>
                    {
                        this.IsPrinting = false;
                        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        /// <summary>
        /// Builds "title WIDTHxLENGTH unit - ", converting to centimeters when millimeters are not
        /// the display unit, and appends the admin mode marker in admin mode. For example, a
        /// template titled Tag that is 50 by 30 millimeters gets "Tag 50x30" followed by the
        /// millimeter unit text.
        /// </summary>
        private void UpdatePageTitle(IxtaVexTemplate template)
        {
            var title = new StringBuilder();

            if (DisplayUnit == Unit.Millimeter)
            {
                title.AppendFormat("{0} {1}x{2} " + Resources.General_UnitMilimeter_Lower, template.Title, template.ActualWidth, template.ActualLength);
            }
            else
            {
                title.AppendFormat("{0} {1}x{2} " + Resources.General_UnitCentimenter_Lower, template.Title, UnitConvert.ToCentimeters(template.ActualWidth),
                    UnitConvert.ToCentimeters(template.ActualLength));
            }

            title.Append(" - ");

            if (isAdminMode)
            {
                title.Append($" [{Resources.EditView_AdminMode}]");
            }

            Title = title.ToString();
        }

        /// <summary>
        /// False when the printer or the label is missing; otherwise it depends on whether the
        /// label lies within the printer's bounds.
        /// </summary>
        private void CheckPrintability()
        {
            this.IsLabelPrintableOnSelectedPrinter = this.SelectedPrinter is object
                && this.label is object
                && this.SelectedPrinter.IsLabelWithinBounds(this.label);
        }

        private void RequestFitDiagram()
        {
            // An empty notification is enough; the view reacts by fitting the diagram to the
            // surface.
            this.fitDiagramNotification.Raise(new Notification());
        }

        /// <summary>
        /// Resets Copies to 1 and, when the ribbon region exists, activates its first view.
        /// </summary>
        private void LoadButtonsFromRegion()
        {
            Copies = 1;
            if (this.regionManager.Regions.ContainsRegionWithName(EditModule.RibbonRegion))
            {
                var region = this.regionManager.Regions[EditModule.RibbonRegion];
                region.Activate(region.Views.First());
            }
        }

        /// <summary>
        /// When the print ribbon view becomes active, the page count is computed asynchronously and
        /// AvailablePages is raised on the UI context, so page-range checks use the current count.
        /// </summary>
        private void OnRibbonViewChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && Document != null && e.NewItems.OfType<RibbonView_Print>().Any())
            {
                Document?.ComputePageCount().ContinueWith(t => RaisePropertyChanged(nameof(AvailablePages)),
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Places a new item 10 native units right of and below the selection's position; the
        /// selection itself is treated as a diagram item for its position. For example, a selection
        /// at native (20, 30) gives (30, 40), and an empty selection gives (9.6, 9.6).
        /// </summary>
        private PointF NextItemPosition()
        {
            var selection = label?.DiagramDocument.SelectionService.Selection;
            var position = selection != null && selection.Any()
                ? ((IDiagramItem)selection).Position.ToNative() + PositionDelta
                : DefaultPosition;

            return position.FromNative();
        }

        #region Data Sources

        /// <summary>
        /// For each unavailable data source the relink request is raised and its availability is
        /// checked again right away; sources that are still missing are collected first and removed
        /// from the graph after the loop, so the lazily filtered collection is not changed while it
        /// is being enumerated.
        /// </summary>
        private void CheckDataSources()
        {
            IEnumerable<IDataSource> unavailableDataSources = this.label.DiagramDocument.Graph.DataSources.Where(c => c.IsAvailable == false);


            if (unavailableDataSources.Any())
            {
                List<IDataSource> unlinkedDataSources = new List<IDataSource>();

                foreach (IDataSource dataSource in unavailableDataSources)
                {
                    DataSourceOptionsInteraction req = new DataSourceOptionsInteraction() { DataSource = dataSource, Title = "Request External Data File" };

                    this.dataSourceReleaseRequest.Raise(req);

                    if (dataSource.IsAvailable == false)
                    {
                        unlinkedDataSources.Add(dataSource);
                    }
                }

                if (unlinkedDataSources.Any())
                {
                    IGraphController graph = this.label.DiagramDocument.Graph;

                    foreach (IDataSource dataSource in unlinkedDataSources)
                    {
                        graph.RemoveDataSource(dataSource);
                    }
                }
            }
        }
        #endregion

        private void HelpExecuted()
        {
            LoadHelp(ViewNames.StartView);
        }
        /// <summary>
        /// Help content is loaded once and cached; later calls only show the panel. When the
        /// provider returns no content the panel stays hidden and the next call tries again.
        /// </summary>
        private void LoadHelp(string name)
        {
            if (HelpContent == null)
            {
                HelpContent = HelpProvider.Instance.GetContent(name);
                if (HelpContent != null)
                {
                    IsHelpShown = true;
                }
                return;
            }
            IsHelpShown = true;
        }
        #endregion
        #endregion

        /// <summary>
        /// Builds the open-file filters for pictures and the extension lookup used to decide
        /// whether a chosen file is added as an image or as a symbol.
        /// </summary>
        private class LocalFilters
        {
            private const string SymbolFilterPattern = "*.svg";

            private const string SymbolFilterExtension = "svg";

            private const string SymbolExtension = ".svg";

            private readonly List<FileDialogFilter> filters;

            private readonly Dictionary<string, string> imageExtensions;

            public LocalFilters()
            {
                // Flattens the extensions of every supported image format and adds the SVG pattern
                // when no entry matches it case-insensitively.
                var extensions = FilterUtils.GetSupportedImageFormatsFilter().SelectMany(filter => filter.Extensions).ToList();
                if (!extensions.Any(x => x.ToLower() == SymbolFilterPattern))
                {
                    extensions.Add(SymbolFilterPattern);
                }

                filters = new List<FileDialogFilter>();
                // Two filters are shown: every supported file, including SVG, and SVG symbols
                // only.
                filters.Add(new FileDialogFilter(Resources.EditView_FileDialog_Filters_FilterSupportedFiles, extensions.ToArray()));
                filters.Add(new FileDialogFilter(Resources.EditView_FileDialog_Filters_FilterSymbolFiles, SymbolFilterExtension));

                // An entry may hold several patterns separated by semicolons; each one is split
                // out and stripped of its asterisk and then keyed case-insensitively, so
                // "*.png;*.jpg" becomes ".png" and ".jpg".
                imageExtensions = extensions
                    .Select(c => c.Split(';'))
                    .SelectMany(c => c)
                    .Select(c => c.TrimStart('*'))
                    .ToDictionary(c => c, StringComparer.InvariantCultureIgnoreCase);
            }

            /// <summary>
            /// Each request gets the same filter instances in the same order, opened in open mode
            /// with the given title.
            /// </summary>
            public FileDialogInteractionRequest CreateOpenFileRequest(string title)
            {
                var request = new FileDialogInteractionRequest();
                foreach (var filter in filters)
                {
                    request.Filters.Add(filter);
                }
                request.DialogType = FileDialogInteractionRequest.FileDialogType.Open;
                request.Title = title;
                return request;
            }

            /// <summary>
            /// Path.GetExtension keeps the leading dot, which matches the keys stored by the
            /// constructor.
            /// </summary>
            public bool IsImageSupported(string filename)
            {
                var extension = Path.GetExtension(filename);
                return imageExtensions.ContainsKey(extension);
            }

            /// <summary>
            /// The comparison ignores case, so both .SVG and .svg count as symbols.
            /// </summary>
            public bool IsSymbolSupported(string filename)
            {
                return Path.GetExtension(filename).Equals(SymbolExtension, StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
