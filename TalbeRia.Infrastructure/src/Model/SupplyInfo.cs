using System.Printing;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Describes one supply product: its codes, colours, size, sensor type and allowed
    /// orientations. Everything except Category is fixed at construction.
    /// </summary>
    public class SupplyInfo
    {
        private string _sku;
        private string _dashCSKU;
        private string _dashSPSKU;
        private string _doubleDashSKU;
        private SupplyColor _backgroundColor;
        private SupplyColor _headerFooterColor;
        private int? _backgroundGraphicID;
        private SupplyOption _option;
        private SupplyDimension _dimensions;
        private SupplyType _type;
        private PageOrientation _defaultOrientation;
        private PageOrientation? _alternateOrientation;
        private bool _hasDashCOption;
        private bool _isDashCOnly;
        private bool _hasDashSPOption;
        private SupplyCategory _category;

        /// <summary>
        /// Initializes a new instance of the <see cref="SupplyInfo"/> class.
        /// </summary>
        /// <param name="sku">The sku.</param>
        /// <param name="dashCSKU">The dash c sku.</param>
        /// <param name="dashSPSKU">The dash sp sku.</param>
        /// <param name="backgroundColor">Color of the background.</param>
        /// <param name="option">The option.</param>
        /// <param name="dimensions">The dimensions.</param>
        /// <param name="type">The type.</param>
        /// <param name="dashCOption">if set to <c>true</c> [has dash c option].</param>
        /// <param name="dashCOnly">if set to <c>true</c> [is dash c only].</param>
        /// <param name="dashSPOption">if set to <c>true</c> [has dash sp option].</param>
        public SupplyInfo(string sku, string dashCSKU, string dashSPSKU, string doubleDashSKU, SupplyColor backgroundColor,
            SupplyColor headerFooterColor, int? backgroundGraphicID, SupplyOption option, SupplyDimension dimensions, SupplyType type,
            PageOrientation defaultOrientation, PageOrientation? alternateOrientation, bool dashCOption, bool dashCOnly, bool dashSPOption)
        {
            _sku = sku;
            _dashCSKU = dashCSKU;
            _dashSPSKU = dashSPSKU;
            _doubleDashSKU = doubleDashSKU;
            _backgroundColor = backgroundColor;
            _headerFooterColor = headerFooterColor;
            _backgroundGraphicID = backgroundGraphicID;
            _option = option;
            _dimensions = dimensions;
            _type = type;
            _defaultOrientation = defaultOrientation;
            _alternateOrientation = alternateOrientation;
            _hasDashCOption = dashCOption;
            _isDashCOnly = dashCOnly;
            _hasDashSPOption = dashSPOption;
        }

        /// <summary>
        /// Gets the SKU.
        /// </summary>
        /// <value>
        /// The SKU.
        /// </value>
        public string BaseSKU { get { return _sku; } }

        /// <summary>
        /// When the supply is sold only in its dash-C form, that code is the one to show or order;
        /// otherwise the base code is used.
        /// </summary>
        public string SKU { get { return IsDashCOnly ? _dashCSKU : _sku; } }

        /// <summary>
        /// Gets the dash c SKU.
        /// </summary>
        /// <value>
        /// The dash c SKU.
        /// </value>
        public string DashCSKU { get { return _dashCSKU; } }

        /// <summary>
        /// Gets the dash sp SKU.
        /// </summary>
        /// <value>
        /// The dash sp SKU.
        /// </value>
        public string DashSPSKU { get { return _dashSPSKU; } }

        public string DoubleDashSKU { get { return _doubleDashSKU; } }

        /// <summary>
        /// Assigned after construction from within this assembly, so it stays at its default until
        /// then.
        /// </summary>
        public SupplyCategory Category { get { return _category; } internal set { _category = value; } }

        public PageOrientation DefaultOrientation { get { return _defaultOrientation; } }

        /// <summary>
        /// Null when the supply allows only its default orientation.
        /// </summary>
        public PageOrientation? AlternateOrientation { get { return _alternateOrientation; } }

        public SupplyType SensorType { get { return _type; } }

        public SupplyColor BackgroundColor { get { return _backgroundColor; } }

        public SupplyColor HeaderFooterColor { get { return _headerFooterColor; } }

        /// <summary>
        /// Gets the background graphic ID.
        /// </summary>
        /// <value>
        /// The background graphic ID.
        /// </value>
        public int? BackgroundGraphicID { get { return _backgroundGraphicID; } }

        /// <summary>
        /// Gets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public SupplyOption Option { get { return _option; } }

        /// <summary>
        /// Gets the dimensions.
        /// </summary>
        /// <value>
        /// The dimensions.
        /// </value>
        public SupplyDimension Dimensions { get { return _dimensions; } }

        /// <summary>
        /// Gets a value indicating whether this instance has dash c option.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has dash c option; otherwise, <c>false</c>.
        /// </value>
        public bool HasDashCOption { get { return _hasDashCOption; } }

        /// <summary>
        /// Gets a value indicating whether this instance has dash sp option.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has dash sp option; otherwise, <c>false</c>.
        /// </value>
        public bool HasDashSPOption { get { return _hasDashSPOption; } }

        /// <summary>
        /// Gets a value indicating whether this instance is dash c only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is dash c only; otherwise, <c>false</c>.
        /// </value>
        public bool IsDashCOnly { get { return _isDashCOnly; } }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as SupplyInfo;
            if (other == null)
            {
                return false;
            }

            // Identity rests on the base SKU only, not on the effective SKU, so a dash-C-only
            // supply equals another with the same base code.
            return _sku == other._sku;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Throws if the base SKU is null, while Equals tolerates two null SKUs, so supplies
            // without a base code cannot be placed in hashed collections.
            return _sku.GetHashCode();
        }
    }
}
