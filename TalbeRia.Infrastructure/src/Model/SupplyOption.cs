namespace TalbeRia.Infrastructure.Model
{
    using System.Diagnostics;

    /// <summary>
    /// One selectable variant of a supply. Equality and hashing use the ID only.
    /// </summary>
    [DebuggerDisplay("{ID} {Name} {OptionType}")]
    public class SupplyOption
    {
        #region Fields

        // The ID of the option
        private readonly int _id;

        // The option type (Common, Polypropilene, Polyester)
        private readonly string _type;

        // The option name (Color or other attribute)
        private readonly string _name;

        // The color of the option
        private readonly SupplyColor _color;

        // Optional header height (only used for roll liners)
        private readonly decimal? _headerHeight;

        // Optional footer height (only used for roll liners)
        private readonly decimal? _footerHeight;

        #endregion

        #region Constructors

        public SupplyOption(int id, string type, string name, SupplyColor color, decimal? headerHeight, decimal? footerHeight)
        {
            _id = id;
            _type = type;
            _name = name;
            _color = color;
            _headerHeight = headerHeight;
            _footerHeight = footerHeight;
        }

        #endregion

        #region Properties

        // The ID of the option
        public int ID => _id;

        // The option type (Common, Polypropilene, Polyester)
        public string OptionType => _type;

        // The option name (Color or other attribute)
        public string Name => _name;

        // The color of the option
        public SupplyColor Color => _color;

        // Optional header height (only used for roll liners)
        public decimal? HeaderHeight => _headerHeight;

        // Optional footer height (only used for roll liners)
        public decimal? FooterHeight => _footerHeight;

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (!(obj is SupplyOption opt)) return false;

            // Options with the same ID are equal even when their name, color or heights differ.
            return _id == opt._id;
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        #endregion
    }
}
