/*
 * Builds label templates in three ways: as new empty labels from a supply and ribbon, from
 * serialized XML text, or from template files in format version 1 or 2. It also composes the
 * background brush that shows a supply on screen. Supply, ribbon and graphic lookups go through
 * the printer management service and are awaited. Every template produced here is passed to the
 * Unity container's BuildUp before it is returned. Each diagram gets its surface size between
 * BeginInit and EndInit, before any content is loaded into it.
 */
using TalbeRia.Controls.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.Utils;
using Unity;
using Prism.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace TalbeRia.Infrastructure
{
    public class LabelManagementService : IxtaVexManagementService
    {
        #region Private Fields

        private IPrinterManagementService _printService;

        private IDiagramItemFactory _itemFactory;
        private ISymbolFactory _symbolFactory;
        private ILoggerFacade _logger;

        /// <summary>
        /// Used only to run BuildUp on templates, so their injected members are set.
        /// </summary>
        private IUnityContainer _container;
        #endregion

        #region Construction
        public LabelManagementService(IPrinterManagementService printService, IDiagramItemFactory itemFactory, ISymbolFactory symbolFactory, ILoggerFacade logger, IUnityContainer container)
        {
            // Precondition, checked only in debug builds: component info must be initialized
            // before the service is constructed.
            Debug.Assert(ComponentInfo.Current.IsInitialized);

            _printService = printService;
            _itemFactory = itemFactory;
            _symbolFactory = symbolFactory;
            _logger = logger;
            _container = container;
        }
        #endregion

        #region Functions Methods
        /// <summary>
        /// Resolves both SKUs and then delegates. The supply lookup must return a supply, because
        /// the next overload reads its dimensions directly.
        /// </summary>
        public async Task<BrarelioLabelTemplate> CreateNew(string supplySKU, string ribbonSKU, decimal? labelLength, PageOrientation orientation)
        {
            SupplyInfo supply = await _printService.FindSupplyInfo(supplySKU);
            RibbonInfo ribbon = await _printService.FindRibbonInfo(ribbonSKU);

            return CreateNew(supply, ribbon, labelLength, orientation);
        }

        public BrarelioLabelTemplate CreateNew(SupplyInfo supply, RibbonInfo ribbon, decimal? labelLength, PageOrientation orientation)
        {
            DiagramDocument diagram = new DiagramDocument(_itemFactory, _symbolFactory, _logger);
            diagram.BeginInit();
            // The length falls back from labelLength to the supply's own length, then to 1. For
            // example, with labelLength null and a supply length of 4 the diagram uses 4; if both
            // are null it uses 1.
            diagram.SurfaceAreaSize = TemplateUtils.CalculateDiagramSize(supply.Dimensions.Width, labelLength ?? supply.Dimensions.Length ?? 1, orientation);
            diagram.EndInit();

            // Passing a null title makes the final overload use the default new-label resource
            // text.
            return CreateNew(supply, ribbon, labelLength, orientation, null, diagram);
        }

        public BrarelioLabelTemplate CreateNew(SupplyInfo supply, RibbonInfo ribbon, decimal? labelLength, PageOrientation orientation, string title, DiagramDocument document)
        {
            // The explicit label length is kept only when the supply's sensor type is None; for
            // any other sensor type the template receives null.
            BrarelioLabelTemplate template = new BrarelioLabelTemplate(document, supply, ribbon, supply.SensorType != SupplySensorType.None ? null : labelLength, title ?? Properties.Resources.TextNewLabel, orientation, null);

            _container.BuildUp(template);

            return template;
        }

        /// <summary>
        /// Supply and orientation come from the caller. Only the ribbon SKU, length and title are
        /// read from the text, so any supply stored in the text is not used by this overload.
        /// </summary>
        public async Task<BrarelioLabelTemplate> CreateFromText(string text, SupplyInfo supply, PageOrientation orientation)
        {
            XmlDeserializationContext context = XmlDeserializationContext.CreateFromText(_itemFactory, _symbolFactory, text);
            XmlSerializationInfo info = context.CreateSerializationInfo(context.Root);

            String ribbonSKU = info.ReadStringProperty(BrarelioLabelTemplate.RibbonKey);
            // An absent length key yields null rather than a value read from the text.
            decimal? labelLength = info.ContainsProperty(BrarelioLabelTemplate.LabelLengthKey) ? info.ReadDecimalProperty(BrarelioLabelTemplate.LabelLengthKey) : (decimal?)null;
            string title = info.ReadStringProperty(BrarelioLabelTemplate.TitleKey);

            RibbonInfo ribbon = await _printService.FindRibbonInfo(ribbonSKU);

            return CreateFromText(context, supply, ribbon, orientation, labelLength, title);
        }

        /// <summary>
        /// Reads everything from the text, including supply and orientation, then resolves both
        /// SKUs before building the template.
        /// </summary>
        public async Task<BrarelioLabelTemplate> CreateFromText(string text)
        {
            XmlDeserializationContext context = XmlDeserializationContext.CreateFromText(_itemFactory, _symbolFactory, text);
            XmlSerializationInfo info = context.CreateSerializationInfo(context.Root);

            string supplySKU = info.ReadStringProperty(BrarelioLabelTemplate.SupplyKey);
            string ribbonSKU = info.ReadStringProperty(BrarelioLabelTemplate.RibbonKey);
            decimal? labelLength = info.ContainsProperty(BrarelioLabelTemplate.LabelLengthKey) ? info.ReadDecimalProperty(BrarelioLabelTemplate.LabelLengthKey) : (decimal?)null;
            string title = info.ReadStringProperty(BrarelioLabelTemplate.TitleKey);

            SupplyInfo supply = await _printService.FindSupplyInfo(supplySKU);
            RibbonInfo ribbon = await _printService.FindRibbonInfo(ribbonSKU);

            // The orientation is stored as an enum property and is cast back to PageOrientation
            // here.
            PageOrientation orientation = (PageOrientation)info.ReadEnumProperty(typeof(PageOrientation), BrarelioLabelTemplate.OrientationKey);

            return CreateFromText(context, supply, ribbon, orientation, labelLength, title);
        }

        /// <summary>
        /// The method is not async, so the checks below throw directly to the caller rather than
        /// through the returned task. They run in order: existence, extension (compared
        /// case-insensitively), then opening the file and dispatching on its version.
        /// </summary>
        public Task<IxtaVexTemplate> LoadFromFile(string file)
        {
            if (!File.Exists(file))
            {
                throw new FileNotFoundException(file);
            }

            if (!TemplateFileInfo.AllowedExtensions.Contains(Path.GetExtension(file), StringComparer.InvariantCultureIgnoreCase))
            {
                throw new FileFormatException(file);
            }

            if (TemplateFileInfo.TryOpenFile(file, out TemplateFileInfo fileInfo))
            {
                if (fileInfo.Version == 2)
                {
                    return LoadTac2(fileInfo);
                }
                else if (fileInfo.Version == 1)
                {
                    return LoadTac1(fileInfo);
                }
            }

            // Reached when the file cannot be opened or its version is neither 1 nor 2.
            throw new FileLoadException(file);
        }

        /// <summary>
        /// Returns null for a null supply. Otherwise it layers up to three sources, in order: the
        /// background color, the background graphic, and the header/footer bands. It then rotates
        /// the result to the requested orientation and freezes it.
        /// </summary>
        public async Task<Brush> GetLabelBackground(SupplyInfo supply, PageOrientation orientation)
        {
            if (supply == null)
            {
                return null;
            }

            Brush brush = null;

            // Without a graphic ID the color becomes a solid brush; with one, the graphic is tiled
            // instead.
            if (supply.BackgroundColor != null)
            {
                if (supply.BackgroundColor.GraphicID == null)
                {
                    brush = new SolidColorBrush(supply.BackgroundColor.Color);
                }
                else
                {
                    ImageSource image = await _printService.FindSupplyGraphic(supply.BackgroundColor.GraphicID.Value);
                    // Multiplies the supply width by 96 to get the tile area size.
                    double size = Convert.ToDouble(supply.Dimensions.Width) * 96;

                    // Picks a whole number of tiles across the width, never fewer than one, and
                    // sizes each square tile to fit. For example, with width 2 the size is 192; an
                    // image height of 50 gives 3.84, which rounds to 4 tiles of 48. An image
                    // height of 500 gives 0.384, which rounds to 0 and is raised to 1, so there is
                    // a single 192 tile.
                    double viewport = size / Math.Max(Math.Round(size / image.Height, MidpointRounding.AwayFromZero), 1);

                    brush = new ImageBrush(image)
                    {
                        Viewport = new Rect(0, 0, viewport, viewport),
                        ViewportUnits = BrushMappingMode.Absolute,
                        TileMode = TileMode.FlipXY,
                        Stretch = Stretch.UniformToFill,
                    };
                }
            }

            // A background graphic either becomes the brush alone, or is drawn over the color
            // brush. In the second case both are rendered into one visual at the image's size.
            if (supply.BackgroundGraphicID != null)
            {
                ImageSource image = await _printService.FindSupplyGraphic(supply.BackgroundGraphicID.Value);

                if (brush == null)
                {
                    brush = new ImageBrush(image);
                }
                else
                {
                    DrawingVisual visual = new DrawingVisual();
                    Rect bounds = new Rect(0, 0, image.Width, image.Height);

                    using (DrawingContext context = visual.RenderOpen())
                    {
                        context.DrawRectangle(brush, null, bounds);
                        context.DrawImage(image, bounds);
                    }

                    brush = new VisualBrush(visual);
                }
            }

            // When it applies, the header/footer gradient replaces any brush built above rather
            // than combining with it. Its offsets are fractions of the supply width, running top
            // to bottom.
            if (supply.SensorType == SupplySensorType.None && (supply.Dimensions.Header != null || supply.Dimensions.Footer != null))
            {
                // A missing header gives a ratio of 0, so the header color collapses to nothing.
                // Repeated offsets make hard color edges instead of blends. For example, with
                // width 4 and header 0.5 the ratio is 0.125.
                double headerRatio = (double)((supply.Dimensions.Header ?? 0) / supply.Dimensions.Width);
                GradientStopCollection stops = new GradientStopCollection();
                stops.Add(new GradientStop(supply.HeaderFooterColor.Color, 0));
                stops.Add(new GradientStop(supply.HeaderFooterColor.Color, headerRatio));
                stops.Add(new GradientStop(Colors.White, headerRatio));

                if (supply.Dimensions.Footer != null)
                {
                    // For example, with width 4 and footer 1 this gives 0.75, so the footer band
                    // covers the last quarter.
                    double footerRatio = 1 - (double)(supply.Dimensions.Footer.Value / supply.Dimensions.Width);
                    stops.Add(new GradientStop(Colors.White, footerRatio));
                    stops.Add(new GradientStop(supply.HeaderFooterColor.Color, footerRatio));
                    stops.Add(new GradientStop(supply.HeaderFooterColor.Color, 1));
                }
                else
                {
                    stops.Add(new GradientStop(Colors.White, 1));
                }

                brush = new LinearGradientBrush(stops)
                {
                    StartPoint = new Point(0.5, 0),
                    EndPoint = new Point(0.5, 1),
                };
            }

            if (brush != null)
            {
                // Rotation is relative to the supply's default orientation and is centered at 0.5,
                // 0.5. Combinations not listed below leave transform null, so no rotation is
                // applied.
                if (orientation != supply.DefaultOrientation)
                {
                    Transform transform = null;

                    if (supply.DefaultOrientation == PageOrientation.Landscape)
                    {
                        switch (orientation)
                        {
                            case PageOrientation.Portrait:
                                transform = new RotateTransform(-90, 0.5, 0.5);
                                break;
                            case PageOrientation.ReversePortrait:
                                transform = new RotateTransform(90, 0.5, 0.5);
                                break;
                            case PageOrientation.ReverseLandscape:
                                transform = new RotateTransform(180, 0.5, 0.5);
                                break;
                        }
                    }
                    else if (supply.DefaultOrientation == PageOrientation.Portrait)
                    {
                        switch (orientation)
                        {
                            case PageOrientation.Landscape:
                                transform = new RotateTransform(90, 0.5, 0.5);
                                break;
                            case PageOrientation.ReversePortrait:
                                transform = new RotateTransform(180, 0.5, 0.5);
                                break;
                            case PageOrientation.ReverseLandscape:
                                transform = new RotateTransform(-90, 0.5, 0.5);
                                break;
                        }
                    }

                    if (transform != null)
                    {
                        // An ImageBrush receives the rotation as Transform; every other brush
                        // receives it as RelativeTransform.
                        if (brush is ImageBrush)
                        {
                            brush.Transform = transform;
                        }
                        else
                        {
                            brush.RelativeTransform = transform;
                        }
                    }
                }

                // Freezing makes the brush immutable, which WPF requires before a brush can be
                // used on other threads.
                if (brush.CanFreeze)
                {
                    brush.Freeze();
                }
            }

            return brush;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Shared by both public text overloads. The template is created first so that its
        /// ActualWidth and ActualLength, not the raw inputs, size the diagram. Content is then
        /// loaded inside the same init block.
        /// </summary>
        private BrarelioLabelTemplate CreateFromText(XmlDeserializationContext context, SupplyInfo supply, RibbonInfo ribbon, PageOrientation orientation, decimal? labelLength, string title)
        {
            Debug.Assert(context != null);
            Debug.Assert(supply != null);
            Debug.Assert(ribbon != null);

            DiagramDocument diagram = new DiagramDocument(_itemFactory, _symbolFactory, _logger);
            BrarelioLabelTemplate template = CreateNew(supply, ribbon, labelLength, orientation, title, diagram);

            diagram.BeginInit();
            diagram.SurfaceAreaSize = TemplateUtils.CalculateDiagramSize(template.ActualWidth, template.ActualLength, orientation);
            diagram.Load(context);
            diagram.EndInit();

            return template;
        }

        /// <summary>
        /// Reads the metadata from the file's XML, resolves the supply and ribbon, and records the
        /// file's full name on the template. Only a missing ribbon is rejected here.
        /// </summary>
        private async Task<IxtaVexTemplate> LoadTac2(TemplateFileInfo file)
        {
            DiagramDocument diagram = new DiagramDocument(_itemFactory, _symbolFactory, _logger);

            XmlDeserializationContext context = XmlDeserializationContext.CreateFromDocument(_itemFactory, _symbolFactory, file.Document);
            BrarelioLabelMetadata metadata = BrarelioLabelMetadata.FromContext(context);

            SupplyInfo supply = await _printService.FindSupplyInfo(metadata.SupplySKU);
            RibbonInfo ribbon = await _printService.FindRibbonInfo(metadata.RibbonSKU);

            if (ribbon == null)
            {
                throw new InvalidOperationException($"Unable to find supply info with id '{metadata.RibbonSKU}'");
            }

            BrarelioLabelTemplate template = new BrarelioLabelTemplate(diagram, supply, ribbon, metadata.LabelLength, metadata.Title, metadata.Orientation, file.FullName);

            _container.BuildUp(template);

            // Sizing must happen before Load, using the template's actual dimensions and the
            // orientation from the metadata.
            diagram.BeginInit();
            diagram.SurfaceAreaSize = TemplateUtils.CalculateDiagramSize(template.ActualWidth, template.ActualLength, metadata.Orientation);
            diagram.Load(context);
            diagram.EndInit();

            return template;
        }

        /// <summary>
        /// Runs synchronously and performs no supply or ribbon lookups. All label data comes from
        /// the metadata stored in the file, and the result is wrapped in a completed task.
        /// </summary>
        private Task<IxtaVexTemplate> LoadTac1(TemplateFileInfo file)
        {
            DiagramDocument diagram = new DiagramDocument(_itemFactory, _symbolFactory, _logger);

            // The context uses the new diagram's item factory, so items are created by the same
            // factory the diagram was built with.
            TacDeserializationContext context = new TacDeserializationContext(diagram.ItemFactory, file.Document);
            TacLabelMetadata metadata = TacLabelMetadata.Read(context);

            TacLabelTemplate template = new TacLabelTemplate(diagram, metadata, file.FullName);

            _container.BuildUp(template);

            diagram.BeginInit();
            diagram.SurfaceAreaSize = TemplateUtils.CalculateDiagramSize(template.ActualWidth, template.ActualLength, metadata.Orientation);
            diagram.Load(context);
            diagram.EndInit();

            return Task.FromResult<IxtaVexTemplate>(template);
        }
        #endregion
    }
}
