namespace TalbeRia.Infrastructure.Model
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// A named group of supplies that share one sensor type.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class SupplyCategory
    {
        #region Fields

        // The category display name
        private readonly string _name;

        // The category icon identifier
        private readonly int? _iconID;

        // The supplies related with this category
        private readonly ICollection<SupplyInfo> _supplies;

        // The sensor type (common by category)
        private readonly SupplyType? _sensorType;

        #endregion

        #region Constructors

        /// <summary>
        /// The collection is stored as given, not copied, so changes made by the caller show
        /// through AvailableSupplies.
        /// </summary>
        public SupplyCategory(string name, int? iconID, SupplyType? sensorType, ICollection<SupplyInfo> supplies)
        {
            _name = name;
            _iconID = iconID;
            _sensorType = sensorType;
            _supplies = supplies;
        }

        #endregion

        #region Properties

        // The category display name
        public string Name => _name;

        // The category icon identifier
        public int? IconID => _iconID;

        // The sensor type (common by category)
        public SupplyType? SensorType => _sensorType;

        // The supplies related with this category
        public ICollection<SupplyInfo> AvailableSupplies => _supplies;

        #endregion
    }
}
