/*
 * Keeps a label design's print settings (supply, ribbon, optional length, orientation, title)
 * alongside its diagram, and writes them, the diagram and a PNG thumbnail into one XML document.
 * Save and Equals both build that document through GetLabelContent, so Equals hashes freshly
 * serialized content and compares it with a hash of the file. The Try methods return false when a
 * change is refused or changes nothing. Ribbon and supply changes also refresh the diagram fields
 * that carry their colours. BrarelioLabelMetadata reads the same keys back, so the key names here
 * define the file format on both sides.
 */
using System;
using System.Printing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using System.Windows.Media.Imaging;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Serialization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Splat;

// ReSharper disable InconsistentNaming

namespace TalbeRia.Infrastructure.Model
{
    public class BrarelioLabelTemplate : LabelTemplateBase
    {
        private SupplyInfo _supply;
        private RibbonInfo _ribbon;

        /// <summary>
        /// Fields are assigned before the two Initialize calls because those read _ribbon and
        /// Supply to set the diagram fields' colours; the orientation is not checked against the
        /// supply here.
        /// </summary>
        public BrarelioLabelTemplate(global::TalbeRia.Controls.Diagrams.DiagramDocument document, SupplyInfo supply, RibbonInfo ribbon, decimal? labelLength, string title, PageOrientation orientation, string filename) : base(document, filename)
        {
            _supply = supply;
            _ribbon = ribbon;
            _labelLength = labelLength;
            Title = title;
            _orientation = orientation;
            InitializeRibbonField();
            InitializeSupplyBackgroundField();
        }

        /// <summary>
        /// These names are written by CreateLabelDocument and read by FromContext; renaming one
        /// stops files written with the old name from being read back.
        /// </summary>
        public static string SupplyKey => "Supply";
        public static string RibbonKey => "Ribbon";
        public static string LabelLengthKey => "LabelLength";
        public static string OrientationKey => "Orientation";
        public static string TitleKey => "MetadataTitle";
        /// <summary>
        /// The thumbnail is a namespaced element added directly to the root, not a
        /// serialization-info property.
        /// </summary>
        public static XName ThumbnailKey => XName.Get("Thumbnail", "http://www.dorsalia.com/schemas/tac/2015");
        public SupplyInfo Supply => _supply;
        public RibbonInfo Ribbon => _ribbon;
        public decimal? _labelLength;
        private PageOrientation _orientation;
        public override PageOrientation Orientation => _orientation;
        /// <summary>
        /// With no supply, SupplyType falls back to the enum default and width to 0.
        /// </summary>
        public override SupplyType SupplyType => _supply?.SensorType ?? default;
        public override decimal ActualWidth => _supply?.Dimensions.Width ?? 0;
        /// <summary>
        /// An explicit length wins over the supply's: a supply 50 long with _labelLength 30 gives
        /// 30, and a null _labelLength gives 50.
        /// </summary>
        public override decimal ActualLength => _labelLength ?? _supply?.Dimensions.Length ?? 0;
        public override bool CanSave => true;
        private Field _RibbonField;
        public Field RibbonField => _RibbonField;
        private Field _SupplyBackgroundColorField;
        public Field SupplyBackgroundColorField => _SupplyBackgroundColorField;

        /// <summary>
        /// FileMode.Create truncates any existing file; Filename changes only after the copy
        /// completes, so a failed write leaves the old name.
        /// </summary>
        public override async Task Save(string filename)
        {
            using (var content = GetLabelContent())
            using (var output = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                await content.CopyToAsync(output);

            Filename = filename;
        }

        private Stream GetLabelContent()
        {
            var ms = new MemoryStream();
            var xdoc = CreateLabelDocument();
            xdoc.Save(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        /// <summary>
        /// The file hash runs on the thread pool while the current content is hashed here;
        /// everything the serialization writes, the thumbnail included, takes part in the
        /// comparison.
        /// </summary>
        public override async Task<bool> Equals(string filename)
        {
            var thisHash = Task.Run(() =>
            {
                using var data = HashAlgorithm.Create(nameof(SHA256));
                using var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true);
                return data.ComputeHash(stream);
            });

            byte[] currentHash;
            using (var data = HashAlgorithm.Create(nameof(SHA256)))
            {
                using var stream = GetLabelContent();
                currentHash = data.ComputeHash(stream);
            }

            // Awaiting here rethrows any failure to open or read the file, such as a missing file.
            byte[] otherHash = await thisHash;
            bool equal = currentHash.SequenceEqual(otherHash);
            return equal;
        }


        public override bool TryChangeLength(decimal newLength)
        {
            if (SupplyType != SupplyType.Fixed)
                return false;

            // Zero, negative or unchanged lengths are refused, leaving state untouched.
            if (newLength <= 0 || newLength == _labelLength)
                return false;

            _labelLength = newLength;
            return true;
        }

        public bool TryChangeRibbon(RibbonInfo newRibbon)
        {
            // Uses RibbonInfo's == comparison; when it reports no change, the field is not
            // refreshed.
            if (_ribbon == newRibbon)
                return false;

            _ribbon = newRibbon;

            InitializeRibbonField();
            return true;
        }

        public bool TryChangeSupply(SupplyInfo newSupply)
        {
            if (_supply == newSupply)
                return false;

            _supply = newSupply;

            InitializeSupplyBackgroundField();
            // A non-fixed supply drops any explicit length, since TryChangeLength refuses one
            // there; newSupply must be non-null, or reading SensorType throws.
            if (newSupply.SensorType != SupplyType.Fixed)
                _labelLength = null;

            return true;
        }

        public override bool TryChangeOrientation(PageOrientation newOrientation)
        {
            if (_orientation == newOrientation)
                return false;

            // The new orientation must be one the supply offers; with no supply both comparisons
            // are against null, so every change is refused.
            if (newOrientation != Supply?.DefaultOrientation && newOrientation != Supply?.AlternateOrientation)
                return false;

            _orientation = newOrientation;

            return true;
        }

        /// <summary>
        /// Properties go onto the context root before the diagram saves into the same context; the
        /// thumbnail is then appended and the root wrapped in a new XDocument.
        /// </summary>
        private XDocument CreateLabelDocument()
        {
            var ctx = new XmlSerializationContext(DiagramDocument.ItemFactory, DiagramDocument.Graph.SymbolFactory);

            var infos = ctx.CreateSerializationInfo(ctx.Root);
            
            if (_supply != null)
                infos.AddProperty(SupplyKey, _supply.SKU);

            // Unlike supply, the ribbon SKU is written unconditionally, so serialization needs a
            // ribbon.
            infos.AddProperty(RibbonKey, _ribbon.SKU);

            // Omitted when unset; FromContext reads absence back as null.
            if (_labelLength.HasValue)
                infos.AddProperty(LabelLengthKey, _labelLength.Value);

            infos.AddProperty(OrientationKey, _orientation.ToString());

            infos.AddProperty(TitleKey, Title);

            DiagramDocument.Save(ctx);

            SaveThumbnail(ctx);

            var xdoc = new XDocument(ctx.Root);
            return xdoc;
        }

        private void SaveThumbnail(XmlSerializationContext ctx)
        {
            // With no presenter or no exported image, the file simply has no thumbnail element.
            if (DiagramDocument.Presenter == null)
                return;

            var thumbnail = DiagramDocument.Presenter.ExportAsImage();
            if (thumbnail == null)
                return;

            var maxSize = 256d;
            // Scales the longer side to 256 pixels and keeps the aspect ratio: 1024x512 gives a
            // scale of 0.25 and a 256x128 thumbnail, while smaller images are scaled up.
            var scale = maxSize / Math.Max(thumbnail.PixelWidth, thumbnail.PixelHeight);
            var scaledThumb = new TransformedBitmap(thumbnail, new System.Windows.Media.ScaleTransform(scale, scale, 0.5, 0.5));

            byte[] data = null;
            using (var ms = new MemoryStream())
            {
                var thumbEncoder = new PngBitmapEncoder
                {
                    Frames = { BitmapFrame.Create(scaledThumb) }
                };
                thumbEncoder.Save(ms);
                ms.Flush();
                ms.Position = 0;
                data = ms.ToArray();
            }
            // Base64 lets the PNG bytes sit as text in the XML element.
            var base64 = Convert.ToBase64String(data);
            ctx.Root.Add(new XElement(ThumbnailKey, base64));
        }

        private void InitializeRibbonField()
        {
            // Takes the ribbon field from the graph and sets ShouldSerialize so it is saved with
            // the diagram, then assigns the ribbon colour.
            _RibbonField = DiagramDocument.Graph.GetOrCreateField(CommonFields.RibbonField, f => f.ShouldSerialize = true);
            _RibbonField.Value = GetRibbonColor();
        }

        private void InitializeSupplyBackgroundField()
        {
            _SupplyBackgroundColorField = DiagramDocument.Graph.GetOrCreateField(CommonFields.SupplyBackgroundField, f => f.ShouldSerialize = true);
            // With no supply, the field's value becomes null instead of a colour.
            _SupplyBackgroundColorField.Value = Supply?.BackgroundColor.Color.FromNative();
        }

        /// <summary>
        /// Falls back to black when no ribbon is set.
        /// </summary>
        private Color GetRibbonColor()
        {
            if (_ribbon != null)
                return _ribbon.Color.Color.FromNative();

            return Color.Black;
        }
    }

    /// <summary>
    /// A read-only view of the settings CreateLabelDocument writes; FromContext reads only those
    /// properties, not the diagram.
    /// </summary>
    public class BrarelioLabelMetadata
    {
        private BrarelioLabelMetadata()
        { }

        public BrarelioLabelMetadata(string title, string supplySku, string ribbonSku, PageOrientation orientation, decimal? labelLength)
        {
            LabelLength = labelLength;
            Orientation = orientation;
            Title = title;
            SupplySKU = supplySku;
            RibbonSKU = ribbonSku;
        }

        public decimal? LabelLength { get; }
        public PageOrientation Orientation { get; }
        public string Title { get; }
        public string SupplySKU { get; }
        public string RibbonSKU { get; }

        public static BrarelioLabelMetadata FromContext(XmlDeserializationContext ctx)
        {
            var infos = ctx.CreateSerializationInfo(ctx.Root);
            var supplySku = infos.ReadStringProperty(BrarelioLabelTemplate.SupplyKey);
            var ribbonSku = infos.ReadStringProperty(BrarelioLabelTemplate.RibbonKey);

            // A missing key gives a null length, matching CreateLabelDocument, which omits it when
            // unset.
            decimal? labelLength = infos.ContainsProperty(BrarelioLabelTemplate.LabelLengthKey) ? (decimal?)infos.ReadDecimalProperty(BrarelioLabelTemplate.LabelLengthKey) : null;
            // Orientation was written with ToString, so ReadEnumProperty receives the enum
            // member's name.
            var orientation = (PageOrientation)infos.ReadEnumProperty(typeof(PageOrientation), BrarelioLabelTemplate.OrientationKey);
            var title = infos.ReadStringProperty(BrarelioLabelTemplate.TitleKey);

            return new BrarelioLabelMetadata(title, supplySku, ribbonSku, orientation, labelLength);
        }
    }
}
