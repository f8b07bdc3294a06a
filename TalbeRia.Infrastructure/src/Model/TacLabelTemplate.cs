/*
 * Presents a label template whose page settings come from a metadata object read from a
 * deserialization context. Orientation, supply type, width and length are reported straight from
 * that metadata. The Try methods change them by building a replacement metadata object rather than
 * mutating the existing one. Saving is disabled: CanSave is false, Save does nothing and Equals on
 * a filename always returns false. Read uses the key names declared on the template.
 */
using TalbeRia.Controls.Diagrams;
using TalbeRia.Core.Diagrams.Serialization;
using System.Printing;
using System.Threading.Tasks;
using System.Linq;

namespace TalbeRia.Infrastructure.Model
{
    public class TacLabelTemplate : LabelTemplateBase
    {
        public static string SupplyKey => "Supply";
        public static string SupplyWidthKey => "SupplyWidth";
        public static string LabelLengthKey => "LabelLength";
        public static string OrientationKey => "Orientation";
        public static string TitleKey => "Title";
        /// <summary>
        /// Unlike the keys above, this is a static field rather than a read-only property, though
        /// Read uses it the same way.
        /// </summary>
        public static string DescriptionKey = "Description";

        private TacLabelMetadata _data;

        public TacLabelTemplate(DiagramDocument document, TacLabelMetadata meta, string filename)
            : base(document, filename)
        {
            _data = meta;

            // Title is copied once here; the Try methods carry the title into each replacement
            // metadata object, so it stays the same.
            Title = meta.Title;
        }

        public override PageOrientation Orientation => _data.Orientation;

        public override SupplyType SupplyType => _data.SupplyType;

        public override decimal ActualWidth => _data.SupplyWidth;

        public override decimal ActualLength => _data.LabelLength;

        public override bool CanSave => false;

        public override Task Save(string filename)
        {
            return Task.CompletedTask;
        }

        public override Task<bool> Equals(string filename)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Accepts a change only for Static supplies, positive lengths and a value that differs
        /// from the current one. For example, a Static label of length 50 returns false for 50 or
        /// 0, and true for 60, with the metadata rebuilt.
        /// </summary>
        public override bool TryChangeLength(decimal newLength)
        {
            if (SupplyType != SupplyType.Static || newLength <= 0 || _data.LabelLength == newLength)
            {
                return false;
            }

            _data = new TacLabelMetadata(
                _data.SupplyWidth,
                newLength,
                _data.Orientation,
                _data.SupplyType,
                _data.Title,
                _data.Description);

            return true;
        }

        /// <summary>
        /// Returns false without rebuilding when the orientation is unchanged, so true always means
        /// the metadata was replaced.
        /// </summary>
        public override bool TryChangeOrientation(PageOrientation newOrientation)
        {
            if (_data.Orientation == newOrientation)
            {
                return false;
            }

            _data = new TacLabelMetadata(
                _data.SupplyWidth,
                _data.LabelLength,
                newOrientation,
                _data.SupplyType,
                _data.Title,
                _data.Description);

            return true;
        }
    }

    public class TacLabelMetadata
    {
        private decimal _width;
        private decimal _length;
        private SupplyType _type;
        private PageOrientation _orientation;
        private string _title;
        private string _description;

        private TacLabelMetadata()
        {
        }

        public TacLabelMetadata(decimal supplyWidth, decimal labelLength, PageOrientation orientation, SupplyType supplyType, string title, string description)
        {
            _width = supplyWidth;
            _length = labelLength;
            _type = supplyType;
            _orientation = orientation;
            _title = title;
            _description = description;
        }

        /// <summary>
        /// Width, length and orientation come from a serialization info built over the context's
        /// bounding rectangle. Title and description come from child elements of the context's
        /// metadata.
        /// </summary>
        public static TacLabelMetadata Read(TacDeserializationContext ctx)
        {
            var meta = new TacLabelMetadata();

            var data = ctx.Metadata;
            var info = ctx.CreateSerializationInfo(ctx.BoundingRect);

            meta._width = info.ReadDecimalProperty(TacLabelTemplate.SupplyWidthKey);
            meta._length = info.ReadDecimalProperty(TacLabelTemplate.LabelLengthKey);
            meta._orientation = (PageOrientation)info.ReadEnumProperty(typeof(PageOrientation), TacLabelTemplate.OrientationKey);
            // Element(...) returns null when the element is missing, so a template without a title
            // or description gets an empty string here.
            meta._title = data.Element(TacLabelTemplate.TitleKey)?.Value ?? string.Empty;
            meta._description = data.Element(TacLabelTemplate.DescriptionKey)?.Value ?? string.Empty;
            // Any ghosted shape makes the label Flow. With no shapes, or none ghosted, it is
            // Static, the only type TryChangeLength accepts.
            meta._type = ctx.Shapes.Any(c => TacDeserializationContext.IsGhosted(c)) ? SupplyType.Flow : SupplyType.Static;

            return meta;
        }

        public decimal SupplyWidth => _width;

        public decimal LabelLength => _length;

        public PageOrientation Orientation => _orientation;

        public SupplyType SupplyType => _type;

        public string Title => _title;

        public string Description => _description;
    }
}
