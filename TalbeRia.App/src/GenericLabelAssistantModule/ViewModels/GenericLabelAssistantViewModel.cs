/*
 * Builds a label template from the supply picked in a SupplyBrowser and places centered uppercase
 * text items on its landscape diagram. Changes to text, length and font size either edit the
 * existing text items directly or ask for a rebuild through a 16 ms DispatcherTimer. The timer's
 * tick recreates the template once a supply and a ribbon are both selected. Supply changes reach
 * this view model only between OnNavigatedTo and OnNavigatedFrom, which attach and detach the
 * browser handler. The finished template goes to the print preview or edit view as a navigation
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RectangleF = System.Drawing.RectangleF;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Printing;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.ViewModels;
using TalbeRia.Shared;
using Prism.Commands;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;
using Splat;
using Telerik.Windows.Documents;

namespace TalbeRia.App.GenericLabelAssistantModule.ViewModels
{
    public class GenericLabelAssistantViewModel : HeaderedViewModel
    {
        #region Private members
        private readonly SupplyBrowser _supplyBrowser;
        private readonly IRegionManager _regionManager;
        private readonly IModuleManager _moduleManager;
        private readonly IPrinterManagementService _printManagementService;
        private readonly IxtaVexManagementService _labelManagementService;
        private readonly IAppTracker _appTracker;
        private readonly IEventAggregator _eventAggregator;

        private IReadOnlyCollection<SupplySensorType> _availableSupplyTypes;
        private SupplySensorType _selectedType;
        private bool _isContinuousTypeSelected;
        private decimal _labelLength;
        private TalbeRia.Controls.Diagrams.Unit _displayUnit;
        private BrarelioLabelTemplate _labelTemplate;
        private DiagramDocument _document;
        private string _labelText;
        /// <summary>
        /// One font is used both to measure text for its bounds and as each item's FontFamily, so
        /// the measured size and the drawn size come from the same face.
        /// </summary>
        private readonly FontFamily _talbeRiaFontFamily;
        /// <summary>
        /// This stays null until LoadReferenceData finishes, and ThrottleLabelUpdate ignores
        /// requests until then.
        /// </summary>
        private DispatcherTimer _printPreviewThrottleTimer;
        private ICommand _printPreviewCommand;
        private ICommand _editLabelCommand;
        private Brush _surfaceBackground;
        private string _blankHeaderLabelText;
        private bool _isBlankHeaderTextSelected;
        private double _fontSize;
        #endregion

        #region Constructors
        public GenericLabelAssistantViewModel(IRegionManager regionManager, IEventAggregator eventAggregator,
            IPrinterManagementService printerManagementService, IModuleManager moduleManager,
            IAppSettingsService settingsService,IxtaVexManagementService labelManagementService, SupplyBrowser supplyBrowser,
            IAppTracker appTracker)
            : base(regionManager)
        {
            _moduleManager = moduleManager;
            _regionManager = regionManager;
            _labelManagementService = labelManagementService;
            _printManagementService = printerManagementService;
            _eventAggregator = eventAggregator;
            _supplyBrowser = supplyBrowser;
            _appTracker = appTracker;
            
            // The unit is read once here; later changes arrive through SetSettings on
            // ApplicationSettingsUpdatedEvent.
            _displayUnit = settingsService.GetSettings().DisplayUnit;
            eventAggregator.GetEvent<ApplicationSettingsUpdatedEvent>()
                .Subscribe(SetSettings);

            // The installed Consolas font is used if present, otherwise a font embedded in the
            // resources assembly.
            _talbeRiaFontFamily = VisualUtils.IsFontInstalled("Consolas", 10f)
                ? new FontFamily("Consolas")
                : new FontFamily(@"TalbeRia.Resources;Component/Resources/#OCR_B_0");

            _printPreviewCommand = new DelegateCommand(PrintPreviewExecute);
            _helpCommand = new DelegateCommand(HelpExecute);
            _editLabelCommand = new DelegateCommand(EditLabelExecute);
            // These setters run before the timer exists, so the rebuilds they request do nothing.
            // Their values are read by the first later CreateLabelFromSupply.
            LabelText = "LABEL";
            BlankHeaderLabelText = LabelText;
            LabelLength = 6;
            FontSize = 20;
            
            // This call is not awaited, so the constructor returns before the supply data, the
            // type list and the timer are ready.
            LoadReferenceData();
        }

        private async Task LoadReferenceData()
        {
            var supplyInfo = await _printManagementService.FindSupplyInfo("CD031");
            await SupplyBrowser.InitializeFromSupply(supplyInfo);
            
            AvailableSupplyTypes = new[]
            {
                new SupplySensorType(SupplyType.Gap, "Gap"),
                new SupplySensorType(SupplyType.Continuous, "Continuous")
            };
            // The last entry is Continuous, so the SelectedType setter starts on a continuous
            // category whose name begins with "CBL", if the browser has one.
            SelectedType = AvailableSupplyTypes.Last();

            // The timer is created disabled and is started by ThrottleLabelUpdate. Several
            // requests made within one interval lead to a single rebuild on the next tick.
            _printPreviewThrottleTimer = new DispatcherTimer(DispatcherPriority.DataBind)
            {
                IsEnabled = false,
                Interval = TimeSpan.FromMilliseconds(16d)
            };
            _printPreviewThrottleTimer.Tick += OnPrintPreviewThrottleTimerTick;
        }
        #endregion

        #region Public properties
        public SupplyBrowser SupplyBrowser => _supplyBrowser;

        public DiagramDocument Document
        {
            get { return _document; }
            private set { SetProperty(ref _document, value); }
        }

        public IReadOnlyCollection<SupplySensorType> AvailableSupplyTypes
        {
            get { return _availableSupplyTypes; }
            private set { SetProperty(ref _availableSupplyTypes, value); }
        }

        public bool IsContinuousTypeSelected
        {
            get { return _isContinuousTypeSelected; }
            private set { SetProperty(ref _isContinuousTypeSelected, value); }
        }
        
        public Brush SurfaceBackground
        {
            get { return _surfaceBackground; }
            private set { SetProperty(ref _surfaceBackground, value); }
        }

        public ICommand EditLabelCommand
        {
            get { return _editLabelCommand; }
        }

        public ICommand PrintPreviewCommand
        {
            get { return _printPreviewCommand; }
        }

        public bool IsBlankHeaderTextSelected
        {
            get { return _isBlankHeaderTextSelected; }
            private set { SetProperty(ref _isBlankHeaderTextSelected, value); }
        }

        public TalbeRia.Controls.Diagrams.Unit DisplayUnit
        {
            get { return _displayUnit; }
            private set { SetProperty(ref _displayUnit, value); }
        }

        public decimal LabelLength
        {
            get { return _labelLength; }
            set
            {
                // Only a real change asks for a rebuild. CreateLabelFromSupply passes the length
                // only for continuous supplies.
                if (SetProperty(ref _labelLength, value))
                {
                    ThrottleLabelUpdate();
                }
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                // Only an upper bound is applied: 1000 is stored as 800. The stored value then
                // sets the measuring size in GetPaddedSizeText.
                if (value > 800)
                    value = 800;
                if (SetProperty(ref _fontSize, value))
                {
                    ThrottleLabelUpdate();
                }
            }
        }

        public SupplySensorType SelectedType
        {
            get { return _selectedType; }
            set
            {
                if (SetProperty(ref _selectedType, value))
                {
                    // A null selection counts as not continuous.
                    IsContinuousTypeSelected = _selectedType?.Type == SupplyType.Continuous;
                    if (_selectedType?.Type == SupplyType.Gap)
                    {
                        // If no category matches, the browser keeps its current category. The same
                        // holds in the else branch.
                        var category = _supplyBrowser.SupplyCategories.FirstOrDefault(x => x.SensorType == SupplyType.Gap && x.Name == "Universal");
                        if (category != null)
                        {
                            _supplyBrowser.SelectedSupplyCategory = category;
                        }
                    }
                    else
                    {
                        // This branch runs for Continuous and also when the selection is null.
                        var category = _supplyBrowser.SupplyCategories.FirstOrDefault(x => x.SensorType == SupplyType.Continuous && x.Name.StartsWith("CBL"));
                        if (category != null)
                        {
                            _supplyBrowser.SelectedSupplyCategory = category;
                        }
                    }
                }
            }
        }

        public string LabelText
        {
            get { return _labelText; }
            set
            {
                if (SetProperty(ref _labelText, value))
                {
                    // The text is edited in place. A full rebuild happens only when no template
                    // exists yet.
                    UpdateHeaderText(value);
                }
            }
        }
        public string BlankHeaderLabelText
        {
            get { return _blankHeaderLabelText; }
            set
            {
                if (SetProperty(ref _blankHeaderLabelText, value))
                {
                    UpdateBlankHeaderText(value);
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Replaces the text of the first scalable text item in the top layer and recomputes its
        /// bounds at the current FontSize. Without a template it asks for a rebuild instead, and
        /// the rebuild reads the new LabelText.
        /// </summary>
        private void UpdateHeaderText(string text)
        {
            if (_labelTemplate == null)
            {
                ThrottleLabelUpdate();
                return;
            }
            // The print preview and edit commands clear Document but keep the template, so this
            // puts the diagram back on the surface.
            if (Document == null)
            {
                Document = _labelTemplate.DiagramDocument;
            }
            var paddedText = PaddedText(text);
            var textBounds = GetPaddedBoundsText(paddedText);
            // CreateLabelFromSupply adds the main text item before any label-number item, so the
            // first match is the main text.
            var item = _labelTemplate.DiagramDocument.Graph.Layers.TopLayer.Items.OfType<IScalableTextDiagramItem>().FirstOrDefault();
            item.Text = paddedText;
            item.ApplyState(item.UpdateBounds(textBounds));
        }
        /// <summary>
        /// Works like UpdateHeaderText but uses the last scalable text item and the fixed-size
        /// blank-header bounds. It returns quietly when the layer has no text item.
        /// </summary>
        private void UpdateBlankHeaderText(string text)
        {
            if (_labelTemplate == null)
            {
                ThrottleLabelUpdate();
                return;
            }
            if (Document == null)
            {
                Document = _labelTemplate.DiagramDocument;
            }
            var paddedText = PaddedText(text);
            var textBounds = GetPaddedBoundsBlankText(paddedText);
            var item = _labelTemplate.DiagramDocument.Graph.Layers.TopLayer.Items.OfType<IScalableTextDiagramItem>().LastOrDefault();
            if (item == null) return;
            item.Text = paddedText;
            item.ApplyState(item.UpdateBounds(textBounds));
        }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            _appTracker.TrackScreenView("Create Label");
            // The handler is attached here and removed in OnNavigatedFrom. Each arrival must be
            // matched by a departure, or the handler runs more than once per change.
            _supplyBrowser.PropertyChanged += HandleSupplyChanged;
            // Asks for a rebuild, so coming back to the view recreates the label from the current
            // property values.
            ThrottleLabelUpdate();
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Dropping the template and the document makes the next visit start from a fresh
            // build.
            _labelTemplate = null;
            Document = null;
            _supplyBrowser.PropertyChanged -= HandleSupplyChanged;
        }

        private void HandleSupplyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedOption")
            {
                // This is true only when the selected option's name is exactly "Label Number". A
                // null option gives false.
                IsBlankHeaderTextSelected = (SupplyBrowser.SelectedOption?.Name=="Label Number") ? true : false;
            }
            if (e.PropertyName == "SelectedSupply")
            {
                // The old template is cleared before the immediate rebuild, so no update method
                // touches items of the previous supply.
                _labelTemplate = null;
                Document = null;
                CreateLabelFromSupply();
                // The background is fetched asynchronously. The continuation runs on the
                // synchronization context captured here, and a null result falls back to white.
                _labelManagementService.GetLabelBackground(_supplyBrowser.SelectedSupply, PageOrientation.Landscape)
                    .ContinueWith(x =>
                    {
                        var brush = x.Result ?? Brushes.White;
                        SurfaceBackground = brush;
                        return brush;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Creates a new landscape template for the selected supply and ribbon and makes its
        /// diagram the Document. It then adds the main text item and, for the "Label Number"
        /// option, a second item with the blank-header text. Both items bind "Content" to the
        /// template's RibbonField.
        /// </summary>
        private void CreateLabelFromSupply()
        {
            // new decimal?() is null, so non-continuous supplies get no length. A continuous
            // supply with LabelLength 6 passes 6.
            decimal? length = _supplyBrowser.SelectedSupply.SensorType == SupplyType.Continuous ? _labelLength : new decimal?();
            _labelTemplate = _labelManagementService.CreateNew(_supplyBrowser.SelectedSupply,
                _supplyBrowser.SelectedRibbon, length, PageOrientation.Landscape );

            Document = _labelTemplate.DiagramDocument;
            var itemFactory = _labelTemplate.DiagramDocument.ItemFactory;
            var headerText = LabelText;
            // The bounds are measured after _labelTemplate is assigned; before that,
            // GetPaddedBoundsText returns RectangleF.Empty.
            var textBounds = GetPaddedBoundsText(headerText);
            var item = itemFactory.CreateScalableTextDiagramItem();
            item.Text = PaddedText(headerText);
            item.ApplyState(item.UpdateBounds(textBounds));
            item.FontFamily = _talbeRiaFontFamily.Source;
            item.LineSpacing = 1f;
            item.KeepTextAspectRatio = false;
            item.BindPropertyToField("Content", _labelTemplate.RibbonField);
            _labelTemplate.DiagramDocument.Graph.AddItem(item);
            // The main item is added first and this one last, which is the order the
            // First/LastOrDefault lookups in the update methods depend on.
            if (SupplyBrowser.SelectedOption.Name == "Label Number")
            {
            var blankHeaderText = BlankHeaderLabelText;
            var blankTextBounds = GetPaddedBoundsBlankText(blankHeaderText);
            var headeritem = itemFactory.CreateScalableTextDiagramItem();
            headeritem.Text = PaddedText(blankHeaderText);
            headeritem.ApplyState(headeritem.UpdateBounds(blankTextBounds));
            headeritem.FontFamily = _talbeRiaFontFamily.Source;
            headeritem.LineSpacing = 1f;
            headeritem.KeepTextAspectRatio = false;
            headeritem.BindPropertyToField("Content", _labelTemplate.RibbonField);
            _labelTemplate.DiagramDocument.Graph.AddItem(headeritem);
            }
        }

        private void SetSettings(IApplicationSettings settings)
        {
            DisplayUnit = settings.DisplayUnit;
        }

        private static string PaddedText(string text)
        {
            // Null becomes "LABEL" and other text is upper-cased, for example "abc" becomes "ABC".
            return (text ?? "LABEL").ToUpper();
        }

        /// <summary>
        /// Measures the text, clamps it to the surface width, trims a margin and centers it
        /// horizontally. Vertically it centers on the whole surface, or, for Gap supplies, on the
        /// area below the header band.
        /// </summary>
        private RectangleF GetPaddedBoundsText(string text)
        {
            if (_labelTemplate == null)
                return RectangleF.Empty;
            var textExtent = GetPaddedSizeText(text);
            var surfaceAreaWidth = _labelTemplate.DiagramDocument.SurfaceAreaSize.Width;
            if (textExtent.Width > surfaceAreaWidth)
                textExtent.Width = surfaceAreaWidth;

            const double submargin = 8;
            // An 8-unit margin is subtracted unless the width is under 8. For example, 300 becomes
            // 292, while 5 stays 5.
            textExtent.Width = textExtent.Width - submargin < 0 ? textExtent.Width : textExtent.Width - submargin;
            // For a surface 600 wide and a width of 292: x = (600 - 292) / 2 = 154.
            var paddedX = (surfaceAreaWidth - textExtent.Width)/2;
            var paddedY = (_labelTemplate.DiagramDocument.SurfaceAreaSize.Height/2) - (textExtent.Height/2);
            if (SelectedType!=null && SelectedType.Type == SupplyType.Gap)
            {
                float height = _labelTemplate.DiagramDocument.SurfaceAreaSize.Height;
                // If the option gives no header height, the fallback is 170 for surfaces taller
                // than 500 units and 96 otherwise.
                decimal headerHeight = SupplyBrowser.SelectedOption.HeaderHeight ?? (height > 500 ? (decimal)170 : (decimal)96);
                double subHeight = height - (double)headerHeight;
                // For height 400 with the 96 fallback, subHeight is 304. A text 40 high then gets
                // y = 96 + 152 - 20 = 228.
                paddedY = (double)headerHeight + (subHeight / 2) - (textExtent.Height / 2);
            }
            return new RectangleF(new Point(paddedX, paddedY).FromNative(), textExtent.FromNative());
        }
        /// <summary>
        /// Same horizontal layout as GetPaddedBoundsText, but the text is measured at a fixed 35
        /// pt. For Gap supplies it is centered inside the header band rather than below it.
        /// </summary>
        private RectangleF GetPaddedBoundsBlankText(string text)
        {
            if (_labelTemplate == null)
                return RectangleF.Empty;
            // 35 points times 96/72 gives about 46.67 device-independent units, whatever FontSize
            // is set to.
            const double fontsize = 35 * 1.3333333333333333;
            var textExtent = VisualUtils.MeasureString(text,_talbeRiaFontFamily,fontsize);
            var surfaceAreaWidth = _labelTemplate.DiagramDocument.SurfaceAreaSize.Width;
            if (textExtent.Width > surfaceAreaWidth)
                textExtent.Width = surfaceAreaWidth;

            const double submargin = 8;
            textExtent.Width = textExtent.Width - submargin < 0 ? textExtent.Width : textExtent.Width - submargin;
            var paddedX = (surfaceAreaWidth - textExtent.Width) / 2;
            var paddedY = (_labelTemplate.DiagramDocument.SurfaceAreaSize.Height / 2) - (textExtent.Height / 2);
            if (SelectedType != null && SelectedType.Type == SupplyType.Gap)
            {
                float height = _labelTemplate.DiagramDocument.SurfaceAreaSize.Height;
                decimal headerHeight = SupplyBrowser.SelectedOption.HeaderHeight ?? (height > 500 ? (decimal)170 : (decimal)96);
                // With a 96 header and a text 50 high: y = 48 - 25 = 23.
                paddedY = (double)(headerHeight / 2) - (textExtent.Height / 2);
            }
            return new RectangleF(new Point(paddedX, paddedY).FromNative(), textExtent.FromNative());
        }

        private System.Windows.Size GetPaddedSizeText(string text)
        {
            // FontSize is taken as points and converted to device-independent units at 96/72. For
            // example, 20 becomes about 26.67.
            var fontSize = (FontSize)*1.3333333333333333;
            var textSize = VisualUtils.MeasureString(text, _talbeRiaFontFamily, fontSize);
            return textSize;
        }

        private void ThrottleLabelUpdate()
        {
            // Before LoadReferenceData creates the timer, requests are dropped.
            if (_printPreviewThrottleTimer != null)
            {
                // Enabling starts the timer, and its tick does the rebuild. Further calls while it
                // is enabled reuse the same timer.
                _printPreviewThrottleTimer.IsEnabled = true;
            }
        }

        private void PrintPreviewExecute()
        {
            if (_labelTemplate == null)
                return;
            // Document is cleared before navigating, and the template goes with the request,
            // together with this view's name under "PreviousView".
            Document = null;
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add(NavPayload.LabelTemplate, _labelTemplate);
            navigationParameters.Add("PreviousView", "CreateLabelView");
            _regionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.PrintPreviewView, navigationParameters);
        }

        private void EditLabelExecute()
        {
            if (_labelTemplate == null)
                return;
            // The edit module is loaded before the navigation request that targets its view.
            _moduleManager.LoadModule(ModuleNames.EditModule);
            Document = null;
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add(NavPayload.LabelTemplate, _labelTemplate);
            navigationParameters.Add("PreviousView", "CreateLabelView");
            _regionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.EditView, navigationParameters);
        }

        private void HelpExecute()
        {
            // The topic string is passed unchanged to the base class's ShowHelp.
            ShowHelp("wpflink=150037#using-label-assistant");
        }
        
        private void OnPrintPreviewThrottleTimerTick(object sender, EventArgs e)
        {
            // The timer stays enabled and ticks every 16 ms until a supply and a ribbon are both
            // selected. Only then does it rebuild and stop.
            if (_supplyBrowser.SelectedSupply != null)
            {
                if (_supplyBrowser.SelectedRibbon != null)
                {
                    CreateLabelFromSupply();
                _printPreviewThrottleTimer.IsEnabled = false;
                }
                
            }
        }
        #endregion
    }
}
