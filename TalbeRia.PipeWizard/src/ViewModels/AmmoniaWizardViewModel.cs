/*
 * Builds a live preview of an ammonia pipe label from the user's choices of label specification,
 * component, physical state, pressure level and arrow direction. The constructor starts
 * asynchronous loads of the pick lists and the printer's ribbon info. Every selection change
 * either edits the items of the existing label template or, if no template exists yet, enables a
 * timer that builds the template once all required inputs are present. The template is made of an
 * abbreviation text item, an arrow triangle and marker boxes, and each of them takes its colour
 * from the template's ribbon field. Print preview and edit navigate away with the current
 * template; leaving the view discards the template, and returning rebuilds it.
 */
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Utils;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Media;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.ViewModels;
using TalbeRia.PipeWizard.DataAccess;
using TalbeRia.PipeWizard.Models.Ammonia;
using Prism.Commands;
using Prism.Modularity;
using Prism.Regions;
using Splat;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TalbeRia.Shared;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using FontFamily = System.Windows.Media.FontFamily;
using Point = System.Windows.Point;
using RectangleGeometry = TalbeRia.Core.Media.RectangleGeometry;
using Size = System.Windows.Size;

namespace TalbeRia.PipeWizard.ViewModels
{
    /// <summary>
    /// A change to any selection updates only the affected items while a template exists; before
    /// that, the change just requests a deferred build.
    /// </summary>
    public class AmmoniaWizardViewModel : HeaderedViewModel
    {
        private readonly ICommand _printPreviewCommand;
        private readonly ICommand _editLabelCommand;
        private readonly IModuleManager _moduleManager;
        private readonly IxtaVexManagementService _labelManagementService;

        /// <summary>
        /// Each collection stays null until its repository load finishes, and the bound setter then
        /// raises change notification.
        /// </summary>
        private IReadOnlyCollection<AmmoniaComponent> _components;

        private IReadOnlyCollection<LabelSpecification> _labelSpecifications;

        private IReadOnlyCollection<ArrowOption> _arrowOptions;

        private LabelSpecification _selectedLabelSpecification;

        private AmmoniaComponent _selectedComponent;

        private PhysicalState _selectedPhysicalState;

        private PressureLevel _selectedPressureLevel;

        private ArrowDirection _selectedArrowDirection;

        private ArrowOption _selectedArrowOption;

        /// <summary>
        /// Label background brush for the selected specification; White is used when the service
        /// returns none.
        /// </summary>
        private Brush _surfaceBackground;

        /// <summary>
        /// Polling timer behind DelayEvaluateDiagrams; it stays disabled except while a template
        /// build is pending.
        /// </summary>
        private DispatcherTimer _timer;
        private DiagramDocument _document;

        /// <summary>
        /// Null until CreateLabelTemplate runs and again after navigating away; most item builders
        /// read it, so the change handlers check it first.
        /// </summary>
        private BrarelioLabelTemplate _labelTemplate;
        private RibbonInfo _ribbonInfo;

        /// <summary>
        /// Printer key passed to FindRibbonInfo; the result fills _ribbonInfo, which the template
        /// build waits for.
        /// </summary>
        private static readonly string _PdrPrinterSTN = "12001";
        /// <summary>
        /// Static, yet it is reassigned by every instance's constructor.
        /// </summary>
        private static FontFamily _fontFamily;

        /// <summary>
        /// Shared 10 by 10 rectangle used as the geometry of every marker box; each box's size
        /// comes from the bounds it is given.
        /// </summary>
        private static readonly RectangleGeometry _gaugeGeo =
            new RectangleGeometry(new RectangleF(0, 0, 10, 10));

        /// <summary>
        /// Holds the setup common to all instances: the commands, the build timer and the font
        /// choice.
        /// </summary>
        private AmmoniaWizardViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            _printPreviewCommand = new DelegateCommand(PrintPreview);
            _editLabelCommand = new DelegateCommand(EditLabel);
            // 1000 / 60 is integer division, so the interval is 16 ms rather than 16.67 ms.
            _timer = new DispatcherTimer(DispatcherPriority.DataBind)
            {
                IsEnabled = false,
                Interval = TimeSpan.FromMilliseconds(1000 / 60)
            };
            _timer.Tick += TimerOnTick;

            // Helvetica is used when installed at 10 points, otherwise Georgia; both measuring and
            // text items use this family.
            _fontFamily = VisualUtils.IsFontInstalled(Constants.FontFamilyHelvetica,
                    10f)
                    ? new FontFamily(Constants.FontFamilyHelvetica)
                    : new FontFamily(Constants.FontFamilyGeorgia);
        }

        public AmmoniaWizardViewModel(IRegionManager regionManager, IModuleManager moduleManager,
            IAmmoniaPipeRepository repo, IPrinterManagementService printerManagementService,
            IxtaVexManagementService labelManagementService) : this(regionManager)
        {
            _moduleManager = moduleManager;
            _labelManagementService = labelManagementService;

            // Its continuation has no scheduler argument, unlike the three loads below, and only
            // stores the result.
            printerManagementService.FindRibbonInfo(_PdrPrinterSTN)
                .ContinueWith(t => _ribbonInfo = t.Result);

            repo.GetAmmoniaComponents()
                .ContinueWith(t => Components = t.Result, TaskScheduler.FromCurrentSynchronizationContext());
            repo.GetArrowOptions()
                .ContinueWith(t =>
                {
                    ArrowOptions = t.Result;
                    // Picks the arrow option for the direction already selected; First assumes
                    // such an option exists in the loaded list.
                    _selectedArrowOption = ArrowOptions?.First(c => c.ArrowDirection == _selectedArrowDirection);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            repo.GetLabelSpecifications()
                .ContinueWith(t => LabelSpecifications = t.Result, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public ICommand EditLabelCommand => _editLabelCommand;

        public ICommand PrintPreviewCommand => _printPreviewCommand;

        public IReadOnlyCollection<AmmoniaComponent> Components
        {
            get { return _components; }
            private set { SetProperty(ref _components, value); }
        }

        public IReadOnlyCollection<LabelSpecification> LabelSpecifications
        {
            get { return _labelSpecifications; }
            private set { SetProperty(ref _labelSpecifications, value); }
        }

        public IReadOnlyCollection<ArrowOption> ArrowOptions
        {
            get { return _arrowOptions; }
            private set { SetProperty(ref _arrowOptions, value); }
        }

        public DiagramDocument Document
        {
            get { return _document; }
            private set { SetProperty(ref _document, value); }
        }

        public Brush SurfaceBackground
        {
            get { return _surfaceBackground; }
            private set { SetProperty(ref _surfaceBackground, value); }
        }

        public LabelSpecification SelectedLabelSpecification
        {
            get { return _selectedLabelSpecification; }

            set
            {
                // SetProperty returns true only when the value changed, so setting the same
                // specification again does no work.
                if (SetProperty(ref _selectedLabelSpecification, value))
                {
                    // The background is fetched in landscape, matching the orientation used by
                    // CreateLabelTemplate.
                    _labelManagementService.GetLabelBackground(value.Supply,
                            PageOrientation.Landscape)
                        .ContinueWith(t => SurfaceBackground = t.Result ?? Brushes.White,
                            TaskScheduler.FromCurrentSynchronizationContext());
                    // A new specification changes every size, so a whole rebuild is requested
                    // instead of editing items.
                    DelayEvaluateDiagrams();
                }
            }
        }

        public AmmoniaComponent SelectedComponent
        {
            get { return _selectedComponent; }
            set
            {
                if (SetProperty(ref _selectedComponent, value))
                {
                    SelectedComponentChanged(value);
                }
            }
        }

        public PhysicalState SelectedPhysicalState
        {
            get { return _selectedPhysicalState; }
            set
            {
                if (SetProperty(ref _selectedPhysicalState, value))
                {
                    PhysicalStateChanged();
                }
            }
        }

        public PressureLevel SelectedPressureLevel
        {
            get { return _selectedPressureLevel; }
            set
            {
                if (SetProperty(ref _selectedPressureLevel, value))
                {
                    PhysicalStateChanged();
                }
            }
        }

        public ArrowDirection SelectedArrowDirection
        {
            get { return _selectedArrowDirection; }
            set
            {
                if (SetProperty(ref _selectedArrowDirection, value))
                {
                    ArrowDirectionChanged(value);
                }
            }
        }

        /// <summary>
        /// Arriving at the view requests a build; the timer delays it until the asynchronous loads
        /// and selections are in place.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            DelayEvaluateDiagrams();
        }

        /// <summary>
        /// Dropping the template forces a full rebuild on the next OnNavigatedTo.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            _labelTemplate = null;
            Document = null;
        }

        /// <summary>
        /// Does nothing until a template exists; otherwise it clears Document and navigates the
        /// main region to print preview, passing the template and this view's name.
        /// </summary>
        private void PrintPreview()
        {
            if (_labelTemplate == null)
                return;

            Document = null;

            var navigationParameters = new NavigationParameters();
            navigationParameters.Add(Constants.TemplateParameterName, _labelTemplate);
            navigationParameters.Add(Constants.SourceRegionParameterName, ViewNames.AmmoniaWizardView);

            RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.PrintPreviewView, navigationParameters);
        }

        /// <summary>
        /// Loads the edit module before requesting the edit view, then passes the same parameters
        /// as PrintPreview.
        /// </summary>
        private void EditLabel()
        {
            if (_labelTemplate == null)
                return;

            _moduleManager.LoadModule(ModuleNames.EditModule);
            Document = null;

            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add(Constants.TemplateParameterName, _labelTemplate);
            navigationParameters.Add(Constants.SourceRegionParameterName, ViewNames.AmmoniaWizardView);

            RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.EditView, navigationParameters);
        }

        /// <summary>
        /// Copies the component's state and pressure into the selections; if they differ, their
        /// setters rebuild the boxes through PhysicalStateChanged.
        /// </summary>
        private void SelectedComponentChanged(AmmoniaComponent c)
        {
            SelectedPhysicalState = c.PhysicalState;
            SelectedPressureLevel = c.Pressure;

            if (_labelTemplate == null)
            {
                DelayEvaluateDiagrams();
                return;
            }

            // Only the top layer's text items are removed, then one abbreviation item is built for
            // the new component.
            var graph = _labelTemplate.DiagramDocument.Graph;

            var textItems = graph.Layers.TopLayer.Items.OfType<IScalableTextDiagramItem>().ToArray();
            foreach (var item in textItems)
                graph.RemoveItem(item);

            CreateAbbreviationItem(_document);
        }

        /// <summary>
        /// Shared by the state and pressure setters, since both decide which boxes appear.
        /// </summary>
        private void PhysicalStateChanged()
        {
            if (_labelTemplate == null)
            {
                DelayEvaluateDiagrams();
                return;
            }

            CreateBoxItems(_labelTemplate.DiagramDocument);
        }

        /// <summary>
        /// Looks up the arrow option before the template check, so a build started later by the
        /// timer uses the new direction.
        /// </summary>
        private void ArrowDirectionChanged(ArrowDirection d)
        {
            _selectedArrowOption = ArrowOptions?.First(c => c.ArrowDirection == d);

            if (_labelTemplate == null)
            {
                DelayEvaluateDiagrams();
                return;
            }

            CreateBoxItems(_labelTemplate.DiagramDocument);
        }

        /// <summary>
        /// Enabling an already enabled timer does nothing, so many calls in a row lead to a single
        /// build.
        /// </summary>
        private void DelayEvaluateDiagrams() => _timer.IsEnabled = true;

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            // The tick keeps firing until the label spec, the component, the arrow option and the
            // ribbon info have all arrived. Only then is the template built and the
            // timer switched off, so early selections are never lost.
            if (SelectedLabelSpecification == null ||
                _selectedComponent == null ||
                _selectedArrowOption == null ||
                _ribbonInfo == null)
                return;

            // The timer is switched off only after a successful build; until then each tick checks
            // the inputs again.
            CreateLabelTemplate();
            _timer.IsEnabled = false;
        }

        /// <summary>
        /// Creates a new template from the selected specification's Supply and the ribbon info,
        /// publishes its document, then adds the text, triangle and boxes in that order.
        /// </summary>
        private void CreateLabelTemplate()
        {
            _labelTemplate = _labelManagementService.CreateNew(_selectedLabelSpecification.Supply, _ribbonInfo, null,
                PageOrientation.Landscape);
            Document = _labelTemplate.DiagramDocument;

            CreateAbbreviationItem(_document);
            CreateTriangleItem(_document);
            CreateBackgroundItems(_document);
        }

        /// <summary>
        /// Removes every geometry item on the top layer, which includes both the triangle and the
        /// boxes, then adds both again from the current selections.
        /// </summary>
        private void CreateBoxItems(DiagramDocument doc)
        {
            var graph = _labelTemplate.DiagramDocument.Graph;

            var backgroundItems = graph.Layers.TopLayer.Items.OfType<IGeometryDiagramItem>().ToArray();
            foreach (var item in backgroundItems)
                graph.RemoveItem(item);

            CreateTriangleItem(_labelTemplate.DiagramDocument);
            CreateBackgroundItems(_labelTemplate.DiagramDocument);
        }

        private Size MeasureAbbreviationText(string s)
        {
            // Converts points to 96-per-inch units: a FontSize of 12 gives 12 * 96 / 72 = 16.
            var pointSize = SelectedLabelSpecification.FontSize * 96d / 72;

            return VisualUtils.MeasureString(s, _fontFamily, pointSize,
                1);
        }

        /// <summary>
        /// Returns an empty rectangle until a specification, an arrow option and a template all
        /// exist.
        /// </summary>
        private RectangleF CalculateTringleBounds()
        {
            if (SelectedLabelSpecification == null ||
                _selectedArrowOption == null ||
                _labelTemplate == null)
                return RectangleF.Empty;

            // Specification lengths are multiplied by 96; the arrow's height is ArrowHeight and
            // its width is that height times the option's aspect ratio.
            var triangleSize = new Size(SelectedLabelSpecification.ArrowHeight * _selectedArrowOption.AspectRatio * 96,
                SelectedLabelSpecification.ArrowHeight * 96);
            // m is the vertical margin left above and below the centred arrow, and the same margin
            // is then kept on the left and right.
            var m = (_labelTemplate.DiagramDocument.SurfaceAreaSize.Height - triangleSize.Height) / 2;
            var side = SelectedLabelSpecification.ArrowLength * 96 - m * 2;

            // Example: ArrowHeight 0.5, AspectRatio 1.5, ArrowLength 1 and surface height 96 give
            // a size of 72 by 48, m = 24 and side = 96 - 48 = 48, so the width is clamped to 48.
            triangleSize.Width = Math.Min(triangleSize.Width, side);

            // The arrow sits m from the right edge, with its x at surface width - (side + m), and
            // is centred vertically.
            return new RectangleF(new Point(_labelTemplate.DiagramDocument.SurfaceAreaSize.Width - (side + m),
                _labelTemplate.DiagramDocument.SurfaceAreaSize.Height / 2 - triangleSize.Height / 2).FromNative(),
                triangleSize.FromNative());
        }

        /// <summary>
        /// Lays out the abbreviation inside the abbreviation section, with StaticPadding kept on
        /// both sides.
        /// </summary>
        private RectangleF CalculateAbbreviationBounds(string s)
        {
            if (SelectedLabelSpecification == null ||
                _selectedArrowOption == null ||
                _labelTemplate == null)
                return RectangleF.Empty;

            var abbreviationSize = MeasureAbbreviationText(s);

            // Example: AbbreviationLength 2 and StaticPadding 0.25 give w = 192 - 48 = 144.
            var w = SelectedLabelSpecification.AbbreviationLength * 96 -
                    SelectedLabelSpecification.StaticPadding * 96 * 2;

            if (abbreviationSize.Width > w)
                abbreviationSize.Width = w;

            var x = SelectedLabelSpecification.StaticPadding * 96;

            // Centres text that is narrower than the section: a width of 100 gives x = 24 + (144 -
            // 100) / 2 = 46.
            if (w > abbreviationSize.Width)
                x += (w - abbreviationSize.Width) / 2;

            // Only 0.875 of the measured height is used to centre the text vertically.
            return new RectangleF(new Point(x,
                _labelTemplate.DiagramDocument.SurfaceAreaSize.Height / 2 - abbreviationSize.Height * 0.875 / 2).FromNative(),
                abbreviationSize.FromNative());
        }

        private void CreateTriangleItem(DiagramDocument doc)
        {
            var triangleBounds = CalculateTringleBounds();
            var triangleItem = doc.ItemFactory.CreateGeometryDiagramItem();
            triangleItem.Data = _selectedArrowOption.ArrowGeometry;
            triangleItem.ApplyState(triangleItem.UpdateBounds(triangleBounds));

            // A rotation is applied only when the option's angle is not the default.
            if (_selectedArrowOption.RotationAngle != default)
            {
                triangleItem.ApplyState(
                    triangleItem.Rotate(Convert.ToSingle(_selectedArrowOption.RotationAngle)));
            }

            // Binds the fill to the ribbon field, as the boxes and the text are bound too.
            triangleItem.BindPropertyToField(nameof(triangleItem.Background),
                _labelTemplate.RibbonField);

            doc.Graph.AddItem(triangleItem);
        }

        /// <summary>
        /// Every box has BoxLength * 96 width and the full surface height, and is placed at its
        /// specification offset * 96 from the left edge.
        /// </summary>
        private void CreateBackgroundItems(DiagramDocument doc)
        {
            var areaSize = new Size(SelectedLabelSpecification.BoxLength * 96,
                doc.SurfaceAreaSize.Height).FromNative();

            void CreateBackgroundItem(DiagramDocument d, SizeF s, float offset)
            {
                var location = new PointF(offset * 96, 0);
                var item = d.ItemFactory.CreateGeometryDiagramItem();
                item.ApplyState(item.UpdateBounds(new RectangleF(location, s)));
                item.Data = _gaugeGeo;
                item.BindPropertyToField(nameof(item.Background), _labelTemplate.RibbonField);
                d.Graph.AddItem(item);
            }

            // A Liquid box is added only when the state lacks the Liquid flag, and the same rule
            // holds for Vapour; HasFlag means a combined state skips both boxes.
            if (!_selectedPhysicalState.HasFlag(PhysicalState.Liquid))
                CreateBackgroundItem(doc, areaSize, Convert.ToSingle(SelectedLabelSpecification.LiquidBoxOffset));

            if (!_selectedPhysicalState.HasFlag(PhysicalState.Vapour))
                CreateBackgroundItem(doc, areaSize, Convert.ToSingle(SelectedLabelSpecification.VapourBoxOffset));

            // Exactly one pressure box is always added, at the high or the low offset, so each
            // label gets one to three boxes.
            if (_selectedPressureLevel == PressureLevel.High)
                CreateBackgroundItem(doc, areaSize, Convert.ToSingle(SelectedLabelSpecification.HighBoxOffset));
            else
                CreateBackgroundItem(doc, areaSize, Convert.ToSingle(SelectedLabelSpecification.LowBoxOffset));
        }

        /// <summary>
        /// Assumes a component is selected; the text colour is bound to the ribbon field so that it
        /// changes together with the shapes.
        /// </summary>
        private void CreateAbbreviationItem(DiagramDocument doc)
        {
            var abbreviation = NormalizeAbbreviation(_selectedComponent.Abbreviation);
            var abbreviationBounds = CalculateAbbreviationBounds(abbreviation);
            var textItem = doc.ItemFactory.CreateScalableTextDiagramItem();
            textItem.ApplyState(textItem.UpdateBounds(abbreviationBounds));
            textItem.Text = abbreviation;
            textItem.FontFamily = _fontFamily.Source;
            textItem.LineSpacing = 1;
            // The text keeps its aspect ratio when the item is scaled.
            textItem.KeepTextAspectRatio = true;
            textItem.BindPropertyToField(nameof(textItem.TextColor), _labelTemplate.RibbonField);
            doc.Graph.AddItem(textItem);
        }

        /// <summary>
        /// A null abbreviation is replaced by a fixed default text, and the result is always
        /// upper-cased.
        /// </summary>
        private static string NormalizeAbbreviation(string s)
        {
            return (s ?? "LL EST").ToUpper();
        }
    }
}
