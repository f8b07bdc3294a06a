/*
 * Builds a live preview of a pipe label from the user's choices of label specification, material
 * color, arrow option, text and length, and keeps that preview in sync as the choices change.
 * Arrow options, label specifications, material colors, supply categories and ribbons load
 * asynchronously, and their continuations run on the UI context. Choosing a specification and a
 * color selects the narrowest fitting supply and ribbon. Most changes only enable a 16 ms timer,
 * which rebuilds the label template once supply, ribbon, specification and arrow option are all
 * present. Text and arrow changes edit the existing template in place instead. Print preview and
 * edit hand that template to other views through navigation parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TalbeRia.Controls;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.ViewModels;
using TalbeRia.PipeWizard.DataAccess;
using TalbeRia.PipeWizard.Models.Pipe;
using TalbeRia.PipeWizard.Properties;
using TalbeRia.Shared;
using Prism.Commands;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;
using Splat;
using Color = System.Drawing.Color;
using RectangleF = System.Drawing.RectangleF;

namespace TalbeRia.PipeWizard.ViewModels
{
    /// <summary>
    /// Represents the view model associated with the pipe wizard view.
    /// </summary>
    public class PipeWizardViewModel : HeaderedViewModel
    {
        /// <summary>
        /// Used both to measure text and as the font of the text item, so the measured size matches
        /// the rendered text.
        /// </summary>
        private readonly FontFamily _fontFamily;
        private readonly string[] _helpTopicBases = new[]
                                                    {
                                                        "Blue/PipeWizardView.htm",
                                                        "Orange/PipeWizardView.htm",
                                                        "Green/PipeWizardView.htm",
                                                        "Red/PipeWizardView.htm",
                                                        "Yellow/PipeWizardView.htm",
                                                        "Black/PipeWizardView.htm",
                                                        "Violet/PipeWizardView.htm",
                                                        "Turquoise/PipeWizardView.htm",
                                                        "Numeric/PipeWizardView.htm"
                                                    };
        /// <summary>
        /// Gets the edit label command.
        /// </summary>
        public ICommand EditLabelCommand => _editLabelCommand;
        private ICommand _editLabelCommand;
        /// <summary>
        /// Gets the print preview command.
        /// </summary>
        public ICommand PrintPreviewCommand => _printPreviewCommand;
        private ICommand _printPreviewCommand;
        private IxtaVexManagementService _labelManagementService;
        /// <summary>
        /// The supply category whose supplies UpdateSupply filters; it stays null until the
        /// category list loads, and UpdateSupply does nothing before then.
        /// </summary>
        private SupplyCategory _category;
        private IModuleManager _moduleManager;
        /// <summary>
        /// The label being previewed. It is replaced on each timer rebuild, cleared on navigating
        /// away, and null until the first rebuild; several handlers check it to choose between
        /// editing in place and requesting a rebuild.
        /// </summary>
        private BrarelioLabelTemplate _brarelioLabelTemplate;

        private IReadOnlyCollection<ArrowOption> _arrowOptions;
        /// <summary>
        /// Gets a collection containing all arrow options available to the user.
        /// </summary>
        public IReadOnlyCollection<ArrowOption> ArrowOptions
        {
            get => _arrowOptions;
            private set => SetProperty(ref _arrowOptions, value);
        }
        private IReadOnlyCollection<LabelSpecification> _labelSpecifications;
        /// <summary>
        /// Gets a collection containing all label specification available to the user.
        /// </summary>
        public IReadOnlyCollection<LabelSpecification> LabelSpecifications
        {
            get => _labelSpecifications;
            private set => SetProperty(ref _labelSpecifications, value);
        }
        private IReadOnlyCollection<MaterialColor> _materialColors;
        /// <summary>
        /// Gets a collection containing all material colors available to the user.
        /// </summary>
        public IReadOnlyCollection<MaterialColor> MaterialColors
        {
            get => _materialColors;
            private set => SetProperty(ref _materialColors, value);
        }
        /// <summary>
        /// Set once the ribbon list loads; until then UpdateSupply picks a supply but leaves Ribbon
        /// unchanged.
        /// </summary>
        private IReadOnlyCollection<RibbonInfo> _availableRibbons;
        private Unit _displayUnit;
        /// <summary>
        /// Gets or sets the unit to display distance values in.
        /// </summary>
        public Unit DisplayUnit
        {
            get => _displayUnit;
            private set => SetProperty(ref _displayUnit, value);
        }
        private DiagramDocument _document;
        /// <summary>
        /// Gets the diagram document representing the pipe label.
        /// </summary>
        public DiagramDocument Document
        {
            get => _document;
            private set => SetProperty(ref _document, value);
        }
        private Brush _surfaceBackground;
        /// <summary>
        /// Gets or sets the background brush used to render the diagram surface.
        /// </summary>
        public Brush SurfaceBackground
        {
            get => _surfaceBackground;
            private set => SetProperty(ref _surfaceBackground, value);
        }
        private SupplyInfo _supplyInfo;
        /// <summary>
        /// Gets the supply info.
        /// </summary>
        public SupplyInfo Supply
        {
            get => _supplyInfo;
            private set
            {
                if (SetProperty(ref _supplyInfo, value))
                {
                    // The background request is asynchronous, and its continuation runs on the UI
                    // context; a null brush falls back to white.
                    _labelManagementService.GetLabelBackground(value, PageOrientation.Landscape)
                                           .ContinueWith(
                                                         t =>
                                                         {
                                                             var result = t.Result ?? Brushes.White;
                                                             return SurfaceBackground = result;
                                                         },
                                                         TaskScheduler.FromCurrentSynchronizationContext());

                    // A new supply changes the template's page, so the label must be rebuilt.
                    RequestLengthUpdate();
                }
            }
        }
        private RibbonInfo _ribbonInfo;
        /// <summary>
        /// Gets or sets the ribbon info.
        /// </summary>
        public RibbonInfo Ribbon
        {
            get => _ribbonInfo;
            private set
            {
                if (SetProperty(ref _ribbonInfo, value))
                {
                    // Passes the new ribbon to the current template, if there is one; the text and
                    // arrows bound to its ribbon field pick up the ribbon's color from there.
                    _brarelioLabelTemplate?.TryChangeRibbon(value);
                }
            }
        }
        private MaterialColor _selectedMaterialColor;
        /// <summary>
        /// Gets or sets the selected material color.
        /// </summary>
        public MaterialColor SelectedMaterialColor
        {
            get => _selectedMaterialColor;
            set
            {
                // SetProperty returns false when the value is unchanged, so reselecting the same
                // item triggers no update. The other setters below follow the same pattern.
                if (SetProperty(ref _selectedMaterialColor, value))
                {
                    OnSelectedMaterialColorUpdated(value);
                }
            }
        }
        private LabelSpecification _selectedLabelSpecification;
        /// <summary>
        /// Gets or sets the selected label specification.
        /// </summary>
        public LabelSpecification SelectedLabelSpecification
        {
            get => _selectedLabelSpecification;
            set
            {
                if (SetProperty(ref _selectedLabelSpecification, value))
                {
                    OnSelectedLabelSpecificationUpdated(value);
                }
            }
        }
        private ArrowOption _selectedArrowOption;
        /// <summary>
        /// Gets or sets the selected arrow option.
        /// </summary>
        public ArrowOption SelectedArrowOption
        {
            get => _selectedArrowOption;
            set
            {
                if (SetProperty(ref _selectedArrowOption, value))
                {
                    OnSelectedArrowOptionUpdated(value);
                }
            }
        }
        /// <summary>
        /// The label starts with resource text, so the first build has a text item to measure
        /// before the user types.
        /// </summary>
        private string _labelText = Resources.PipeWizardView_InitialText;
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Gets or sets the text to display on the label.
        /// </summary>
        public string LabelText
        {
            get => _labelText;
            set
            {
                if (SetProperty(ref _labelText, value))
                {
                    OnLabelTextUpdated(value);
                }
            }
        }
        private decimal _labelLength;
        /// <summary>
        /// Gets or sets the length of the label.
        /// </summary>
        public decimal LabelLength
        {
            get => _labelLength;
            set
            {
                if (SetProperty(ref _labelLength, value))
                {
                    RequestLengthUpdate();
                }
            }
        }
        /// <summary>
        /// Auto mode starts on, so the length follows the text until the user turns it off.
        /// </summary>
        private bool _isLengthAuto = true;
        /// <summary>
        /// Gets whether or not the label length should be calculated automatically.
        /// </summary>
        public bool IsLengthAuto
        {
            get => _isLengthAuto;
            set
            {
                if(SetProperty(ref _isLengthAuto, value))
                {
                    OnIsLengthAutoUpdated(value);
                }
            }
        }
        private IAppTracker _appTracker;

        /// <summary>
        /// Holds the setup that does not depend on injected services: the rebuild timer, the
        /// commands and the font choice.
        /// </summary>
        private PipeWizardViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            // The timer is created disabled and only starts when RequestLengthUpdate enables it.
            // The DataBind priority lets queued binding updates run before a rebuild.
            _timer = new DispatcherTimer(DispatcherPriority.DataBind) { IsEnabled = false, Interval = TimeSpan.FromMilliseconds(16) };
            _timer.Tick += TimerOnTick;

            _printPreviewCommand = new DelegateCommand(OnPrintPreview);
            _editLabelCommand = new DelegateCommand(OnEditLabel);

            // Uses the preferred font only if it is installed; otherwise it falls back to Arial
            // Bold, so measuring always has a real font.
            _fontFamily = VisualUtils.IsFontInstalled(@"Overhaul-G Bold", 10) ? new FontFamily(@"Overhaul-G Bold") : new FontFamily(@"Arial Bold");
            _helpCommand = new DelegateCommand(OnShowHelp);            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PipeWizardViewModel" /> class.
        /// </summary>
        public PipeWizardViewModel(IRegionManager regionManager, 
                                   IModuleManager moduleManager, 
                                   IPipeRepository repo, 
                                   IAppSettingsService settingsService,
                                   IEventAggregator eventAggregator,
                                   IPrinterManagementService printerManagementService,
                                   IxtaVexManagementService labelManagementService,
                                   IAppTracker appTracker)
            : this(regionManager)
        {
            _moduleManager = moduleManager;
            _labelManagementService = labelManagementService;
            _appTracker = appTracker;

            // Single throws if there is not exactly one category named "Pipe". UpdateSupply does
            // nothing until _category is set, so it runs again on the UI context once each loads.
            printerManagementService.GetAvailableSupplyCategories()
                                    .ContinueWith(t => { _category = t.Result.Single(c => c.Name == @"Pipe"); UpdateSupply(); }, TaskScheduler.FromCurrentSynchronizationContext());

            // Ribbons and categories load independently, so each continuation calls UpdateSupply,
            // and whichever finishes last supplies the remaining input.
            printerManagementService.GetAvailableRibbons()
                                    .ContinueWith(t => { _availableRibbons = t.Result; UpdateSupply(); }, TaskScheduler.FromCurrentSynchronizationContext());

            // Reads the display unit once here; later changes arrive through the settings event
            // subscribed below.
            DisplayUnit = settingsService.GetSettings().DisplayUnit;

            eventAggregator.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(OnAppSettingsUpdated);

            // Only the arrow options get an initial selection, in OnArrowOptionsInitialized.
            // Specifications and colors are only listed, so no supply is chosen until the user
            // picks both.
            repo.GetArrowOptions().ContinueWith(OnArrowOptionsInitialized, TaskScheduler.FromCurrentSynchronizationContext());
            repo.GetLabelSpecifications().ContinueWith(OnLabelSpecificationsInitialized, TaskScheduler.FromCurrentSynchronizationContext());
            repo.GetMaterialColors().ContinueWith(OnMaterialColorsInitialized, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Keeps the options in the order of the repository's data, the order the view lists them
        /// in.
        /// </summary>
        private IReadOnlyCollection<ArrowOption> SortArrowOptions(IReadOnlyCollection<ArrowOption> c)
        {
            // Copies the input into a new list without reordering it, so the result has the same
            // count and sequence as the input.
            var result = new List<ArrowOption>();
            result.AddRange(c);

            return result.AsReadOnly();
        }

        /// <inheritdoc />
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            _appTracker.TrackScreenView(@"PipeWizard");

            // Returning to the view has no template, since leaving it cleared the template, so a
            // rebuild is queued.
            RequestLengthUpdate();
        }

        /// <inheritdoc />
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Drops the template and document so the preview is rebuilt fresh on return and
            // nothing keeps the old document alive.
            _brarelioLabelTemplate = null;
            Document = null;
        }

        private void OnPrintPreview()
        {
            // There is nothing to preview before the first timer rebuild has created a template.
            if (_brarelioLabelTemplate == null)
            {
                return;
            }

            // Clears Document before handing the template to the print preview view, so this
            // view's surface no longer shows it.
            Document = null;

            var navigationParameters = new NavigationParameters();
            navigationParameters.Add(NavigationParameterNames.Label, _brarelioLabelTemplate);
            navigationParameters.Add(NavigationParameterNames.Source, @"PipeWizard");

            RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.PrintPreviewView, navigationParameters);
        }

        private void OnEditLabel()
        {
            if (_brarelioLabelTemplate == null)
            {
                return;
            }

            // The edit view lives in a separate module, which must be loaded before navigation can
            // resolve it.
            _moduleManager.LoadModule(ModuleNames.EditModule);

            Document = null;

            var navigationParameters = new NavigationParameters();
            navigationParameters.Add(NavigationParameterNames.Label, _brarelioLabelTemplate);
            navigationParameters.Add(NavigationParameterNames.Source, @"PipeWizard");

            RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.EditView, navigationParameters);
        }

        private void OnAppSettingsUpdated(IApplicationSettings settings)
        {
            // Only the unit is taken from the new settings; the label is not rebuilt.
            DisplayUnit = settings.DisplayUnit;
        }

        private void OnSelectedMaterialColorUpdated(MaterialColor color)
        {
            // A new color can select a different supply and ribbon, so the supply is updated
            // before the rebuild is queued.
            UpdateSupply();
            RequestLengthUpdate();
        }

        private void OnSelectedLabelSpecificationUpdated(LabelSpecification value)
        {
            // In manual mode a new specification resets the length to that specification's
            // minimum; in auto mode the length is recalculated from the text and the new
            // specification.
            LabelLength = _isLengthAuto ? CalculateAutoLabelLength() : value.MinLabelLength;
            UpdateSupply();
            RequestLengthUpdate();
        }

        private void OnIsLengthAutoUpdated(bool value)
        {
            // Turning auto off keeps the current length as the starting manual value; only turning
            // it on recalculates.
            if (value)
            {
                LabelLength = CalculateAutoLabelLength();
            }
        }
        /// <summary>
        /// Returns the length, in the specification's unit, that fits the padded text and arrows,
        /// and never less than the specification's minimum. It returns zero until a specification
        /// and an arrow option are both selected.
        /// </summary>
        public decimal CalculateAutoLabelLength()
        {
            if (_selectedLabelSpecification == null || _selectedArrowOption == null)
            {
                return decimal.Zero;
            }

            // The arrow's height comes from the specification and its width from the option's
            // aspect ratio; for example, a height of 1 and a ratio of 1.5 give a width of 1.5.
            var arrowWidth = _selectedLabelSpecification.ArrowHeight * _selectedArrowOption.AspectRatio;

            var textSize = MeasureStringIn96DPI(GetLabelText(_labelText));
            // Converts the 96-DPI pixel width back to the specification's unit; for example, 480
            // px becomes 5.
            var textWidth = Convert.ToDecimal(textSize.Width) / 96.0M;

            // For example, with a static padding of 0.25, arrows on both sides each 1.5 wide, a
            // variable padding of 0.1 and text 5 wide, the length is 0.5 + 1.6 + 5 + 1.6 = 8.7.
            // With a minimum length of 6, the result stays 8.7.
            var result = Convert.ToDecimal(_selectedLabelSpecification.StaticPadding) * 2
                       + (_selectedArrowOption.Position.HasFlag(ArrowPosition.Left) ? Convert.ToDecimal(arrowWidth + _selectedLabelSpecification.VariablePadding) : decimal.Zero)
                       + textWidth
                       + (_selectedArrowOption.Position.HasFlag(ArrowPosition.Right) ? Convert.ToDecimal(arrowWidth + _selectedLabelSpecification.VariablePadding) : decimal.Zero);

            return Math.Max(result, _selectedLabelSpecification.MinLabelLength);
        }
        private void OnLabelTextUpdated(string text)
        {
            // In auto mode, setting LabelLength here also queues a rebuild through its setter,
            // whenever the length actually changes.
            if (_isLengthAuto)
            {
                LabelLength = CalculateAutoLabelLength();
            }

            // Without a template the new text is picked up by the next rebuild. Otherwise it is
            // applied to the existing text item below.
            if (_brarelioLabelTemplate == null)
            {
                RequestLengthUpdate();
                return;
            }

            // Bounds are computed from the uppercased text actually shown, so the measured size
            // matches the rendering.
            var actualText = GetLabelText(text);
            var newBounds = CalculateTextDiagramItemBounds(actualText);

            // The template holds exactly one scalable text item; Single throws if
            // CreateBrarelioLabel ever adds none or more than one.
            var textItem = _brarelioLabelTemplate.DiagramDocument.Graph.Layers.TopLayer.Items.OfType<IScalableTextDiagramItem>().Single();

            textItem.Text = actualText;
            // The bounds are recomputed because the text's width, and so its centered position,
            // changes with the text.
            textItem.ApplyState(textItem.UpdateBounds(newBounds));
        }
        private void OnSelectedArrowOptionUpdated(ArrowOption option)

        {
            // Mirrors OnLabelTextUpdated: the length is recalculated first, then the template is
            // either rebuilt later or edited in place.
            if (_isLengthAuto)
            {
                LabelLength = CalculateAutoLabelLength();
            }

            if (_brarelioLabelTemplate == null)
            {
                RequestLengthUpdate();
                return;
            }

            var diagramDocument = _brarelioLabelTemplate.DiagramDocument;
            var graphController = diagramDocument.Graph;

            // The geometry items in the top layer are the arrows added by CreateArrowDiagramItems.
            // ToArray takes a copy first, so removing items does not modify the collection being
            // enumerated.
            foreach (var item in graphController.Layers.TopLayer.Items.OfType<IGeometryDiagramItem>().ToArray())
            {
                graphController.RemoveItem(item);
            }

            // Arrows are recreated from the new option's position, geometry and rotation.
            CreateArrowDiagramItems(_brarelioLabelTemplate.DiagramDocument);

            // The text keeps its content but moves, because the left arrow's width and the space
            // between the arrows depend on the option.
            var newBounds = CalculateTextDiagramItemBounds(GetLabelText(_labelText));

            var textItem = _brarelioLabelTemplate.DiagramDocument.Graph.Layers.TopLayer.Items.OfType<IScalableTextDiagramItem>().Single();
            textItem.ApplyState(textItem.UpdateBounds(newBounds));
        }

        /// <summary>
        /// Coalesces rebuild requests: enabling an already running timer changes nothing, so
        /// several property changes within one 16 ms tick lead to a single CreateBrarelioLabel
        /// call.
        /// </summary>
        private void RequestLengthUpdate()
        {
            _timer.IsEnabled = true;
        }

        private void UpdateSupply()
        {
            // All three inputs are required; with any missing, Supply and Ribbon keep their
            // previous values.
            if (_category == null || _selectedLabelSpecification == null || _selectedMaterialColor == null)
            {
                return;
            }

            // Picks the narrowest supply at least as wide as the specification requires, with a
            // matching background color. For example, supplies 50, 75 and 100 wide with a minimum
            // of 60 give the 75 one.
            var supplies = _category.AvailableSupplies.Where(s => s.Dimensions.Width >= _selectedLabelSpecification.MinSupplyWidth
                                                                && Equals(s.BackgroundColor, _selectedMaterialColor.BackgroundColor))
                                                      .OrderBy(s => s.Dimensions.Width);
            // Supply may become null when nothing matches, and TimerOnTick will not rebuild until
            // a match exists.
            Supply = supplies.FirstOrDefault();

            if (_availableRibbons == null)
            {
                return;
            }

            // Ribbons are matched to the color's foreground, the color of text and arrows, and to
            // the same minimum width.
            var ribbons = _availableRibbons.Where(r => r.Width >= _selectedLabelSpecification.MinSupplyWidth
                                                    && Equals(r.Color, _selectedMaterialColor.ForegroundColor))
                                           .OrderBy(r => r.Width);
            // First needs at least one matching ribbon and throws when none qualifies.
            Ribbon = ribbons.First();
        }

        private void CreateBrarelioLabel()
        {
            // The template is always created in landscape, the same orientation used for the
            // background request in the Supply setter.
            _brarelioLabelTemplate = _labelManagementService.CreateNew(_supplyInfo, _ribbonInfo, _labelLength, PageOrientation.Landscape);
            Document = _brarelioLabelTemplate.DiagramDocument;

            var diagramItemFactory = _brarelioLabelTemplate.DiagramDocument.ItemFactory;
            var labelText = GetLabelText(LabelText);
            // Runs after _brarelioLabelTemplate is assigned above, because the bounds calculation
            // needs the new template's surface size and returns empty without it.
            var textBounds = CalculateTextDiagramItemBounds(labelText);
            var textItem = diagramItemFactory.CreateScalableTextDiagramItem();
            textItem.ApplyState(textItem.UpdateBounds(textBounds));
            textItem.Text = labelText;
            textItem.FontFamily = _fontFamily.Source;
            textItem.LineSpacing = 1f;
            // The text item keeps its aspect ratio only in auto mode; in manual mode it can be
            // squeezed to the clamped width from CalculateTextDiagramItemBounds.
            textItem.KeepTextAspectRatio = _isLengthAuto;
            // Binding TextColor to the ribbon field makes the text follow the ribbon when
            // TryChangeRibbon changes it.
            textItem.BindPropertyToField(@"TextColor", _brarelioLabelTemplate.RibbonField);
            _brarelioLabelTemplate.DiagramDocument.Graph.AddItem(textItem);

            // Arrows are added after the text item, so the text stays the first item in the top
            // layer.
            CreateArrowDiagramItems(_brarelioLabelTemplate.DiagramDocument);
        }

        private RectangleF CalculateTextDiagramItemBounds(string label)
        {
            // Returns an empty rectangle until a specification, an arrow option and a template all
            // exist.
            if (_selectedLabelSpecification == null || _selectedArrowOption == null || _brarelioLabelTemplate == null)
            {
                return RectangleF.Empty;
            }

            var textSize = MeasureStringIn96DPI(label);

            var arrowWith = _selectedLabelSpecification.ArrowHeight * _selectedArrowOption.AspectRatio;

            // Padding is in the specification's unit and is converted to pixels by the factor 96
            // below.
            var totalPadding = _selectedLabelSpecification.StaticPadding * 2
                             + (_selectedArrowOption.Position.HasFlag(ArrowPosition.Left) ? arrowWith + _selectedLabelSpecification.VariablePadding : 0)
                             + (_selectedArrowOption.Position.HasFlag(ArrowPosition.Right) ? arrowWith + _selectedLabelSpecification.VariablePadding : 0);

            // The width left for text between the padding and the arrows; for example, a 960 px
            // surface with a padding of 2.7 leaves 960 - 259.2 = 700.8 px.
            var maxWidthPx = _brarelioLabelTemplate.DiagramDocument.SurfaceAreaSize.Width - totalPadding * 96;
            // The text area starts after the static padding and, when there is a left arrow, after
            // that arrow and its variable padding.
            var x = (_selectedLabelSpecification.StaticPadding + (_selectedArrowOption.Position.HasFlag(ArrowPosition.Left) ? arrowWith + _selectedLabelSpecification.VariablePadding : 0)) * 96;

            // Only manual mode clamps the text to the available width. In auto mode the label
            // length was calculated to fit the text.
            if (!_isLengthAuto && textSize.Width > maxWidthPx)
            {
                textSize.Width = maxWidthPx;
            }

            // Centers narrower text in the free space; for example, 500 px of text in 700.8 px,
            // starting at 129.6, moves x to 129.6 + 100.4 = 230.
            if (maxWidthPx > textSize.Width)
            {
                x = x + (maxWidthPx - textSize.Width) / 2;
            }

            // The text is also centered vertically on the surface.
            var location = new Point(x, _brarelioLabelTemplate.DiagramDocument.SurfaceAreaSize.Height / 2f - textSize.Height / 2);

            // The values here are in 96-DPI pixels, and FromNative converts both the location and
            // the size for the diagram item.
            return new RectangleF(location.FromNative(), textSize.FromNative());
        }

        private Size MeasureStringIn96DPI(string label)
        {
            // Converts the point size to 96-DPI pixels, since a point is 1/72 inch; for example,
            // 18 pt becomes 24 px.
            var fontSize = _selectedLabelSpecification.FontSize * (4d / 3d);
            var result = VisualUtils.MeasureString(label, _fontFamily, fontSize);

            return result;
        }

        private RectangleF CalculateArrowDiagramItemBounds(ArrowPosition position)
        {
            // Callers pass Left or Right one at a time, even when an option has both flags.
            if (position == ArrowPosition.None)
            {
                return RectangleF.Empty;
            }

            // The arrow's size is converted to pixels: its height from the specification, its
            // width from that height times the aspect ratio.
            var size = new Size(_selectedLabelSpecification.ArrowHeight * _selectedArrowOption.AspectRatio * 96, _selectedLabelSpecification.ArrowHeight * 96);
            var staticPadding = _selectedLabelSpecification.StaticPadding * 96;
            // A left arrow sits just inside the static padding; any other position is placed
            // against the right edge, inside the same padding. Both are centered vertically.
            var location = new Point(position == ArrowPosition.Left ? staticPadding : _brarelioLabelTemplate.DiagramDocument.SurfaceAreaSize.Width - (staticPadding + size.Width), _brarelioLabelTemplate.DiagramDocument.SurfaceAreaSize.Height / 2f - size.Height / 2);

            return new RectangleF(location.FromNative(), size.FromNative());
        }

        private void CreateArrowDiagramItems(DiagramDocument diagramDocument)
        {
            var diagramItemFactory = diagramDocument.ItemFactory;

            // Both checks are independent flags, so an option can add zero, one or two arrows.
            if (_selectedArrowOption.Position.HasFlag(ArrowPosition.Left))
            {
                var arrowBounds = CalculateArrowDiagramItemBounds(ArrowPosition.Left);

                var arrow = diagramItemFactory.CreateGeometryDiagramItem();
                arrow.Data = _selectedArrowOption.ArrowGeometry;
                arrow.ApplyState(arrow.UpdateBounds(arrowBounds));
                // The rotation is applied after the bounds are set, so the option's angle turns
                // the arrow within its placed box.
                arrow.ApplyState(arrow.Rotate((float)_selectedArrowOption.RotationAngle));
                // The arrow's fill is bound to the ribbon field, so it takes the ribbon's color
                // just like the text.
                arrow.BindPropertyToField(@"Background", _brarelioLabelTemplate.RibbonField);

                diagramDocument.Graph.AddItem(arrow);
            }

            if (_selectedArrowOption.Position.HasFlag(ArrowPosition.Right))
            {
                var arrowBounds = CalculateArrowDiagramItemBounds(ArrowPosition.Right);

                var arrow = diagramItemFactory.CreateGeometryDiagramItem();
                arrow.Data = _selectedArrowOption.ArrowGeometry;
                arrow.ApplyState(arrow.UpdateBounds(arrowBounds));
                arrow.ApplyState(arrow.Rotate((float)_selectedArrowOption.RotationAngle));
                arrow.BindPropertyToField(@"Background", _brarelioLabelTemplate.RibbonField);

                diagramDocument.Graph.AddItem(arrow);
            }
        }

        private static string GetLabelText(string text)
        {
            // A null text becomes a fixed default, and the text is uppercased, so measuring and
            // rendering always use the same capitals.
            return (text ?? @"Warning").ToUpper();
        }

        private void OnShowHelp()
        {
            // Opens one fixed help topic for this view.
            ShowHelp(@"Pipe/PipeWizardView.htm");
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            // If any input is still missing, the timer stays enabled and retries on every tick
            // until the asynchronous loads and the user's selections fill it in.
            if (_supplyInfo != null
                && _ribbonInfo != null
                && _selectedLabelSpecification != null
                && _selectedArrowOption != null)
            {
                CreateBrarelioLabel();

                // The timer is stopped only after a successful rebuild, which ends the batch of
                // changes started by RequestLengthUpdate.
                _timer.IsEnabled = false;
            }
        }

        private void OnArrowOptionsInitialized(Task<IReadOnlyCollection<ArrowOption>> task)
        {
            // Setting SelectedArrowOption here runs OnSelectedArrowOptionUpdated, which computes
            // the auto length and queues the first rebuild. ElementAt(0) throws on an empty
            // result.
            ArrowOptions = SortArrowOptions(task.Result);

            // The initial selection is the first option of the data, the first entry shown.
            SelectedArrowOption = task.Result.ElementAt(0);
        }

        private IReadOnlyCollection<LabelSpecification> OnLabelSpecificationsInitialized(Task<IReadOnlyCollection<LabelSpecification>> task)
        {
            // The return value only serves as the continuation's result; setting the property
            // notifies the view.
            return LabelSpecifications = task.Result;
        }

        private IReadOnlyCollection<MaterialColor> OnMaterialColorsInitialized(Task<IReadOnlyCollection<MaterialColor>> task)
        {
            // Like the specifications, the colors are only listed, so no supply is chosen until
            // the user picks one.
            return MaterialColors = task.Result;
        }
    }
}
