/*
 * Immutable description of a ribbon supply by SKU, color and width, where equality depends on the
 * SKU alone.
 */
namespace TalbeRia.Infrastructure.Model
{
    public class RibbonInfo
    {
        #region Fields

        // The ribbon type identifier
        private readonly string _type;

        // The ribbon color
        private readonly SupplyColor _color;

        // The ribbon size
        private readonly decimal _width;

        #endregion

        #region Constructors

        public RibbonInfo(string sku, SupplyColor color, decimal width)
        {
            _type = sku;
            _color = color;
            _width = width;
        }

        #endregion

        #region Properties

        // The ribbon type SKU
        public string SKU => _type;

        // The ribbon color
        public SupplyColor Color => _color;

        // The ribbon width
        public decimal Width => _width;

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (!(obj is RibbonInfo ribbon)) return false;

            // Color and width are ignored, so two ribbons with one SKU and different widths are
            // equal.
            return _type == ribbon._type;
        }

        public override int GetHashCode()
        {
            // Hashes only the SKU to match Equals, so the SKU must be non-null or this throws.
            return _type.GetHashCode();
        }

        #endregion
    }
}
