namespace TalbeRia.PipeWizard.Models.Ammonia {
    using TalbeRia.Infrastructure.Model;

    /// <summary>
    /// Provides encapsulated information about an ammonia label's specification.
    /// </summary>
    public class LabelSpecification {

        /// <summary>
        /// Gets the supply settings.
        /// </summary>
        public SupplyInfo Supply { get => _supply; }

        /// <summary>
        /// Gets the arrow height.
        /// </summary>
        public double ArrowHeight { get => _arrowHeight; }

        /// <summary>
        /// Gets the static padding.
        /// </summary>
        public double StaticPadding { get => _staticPadding; }

        /// <summary>
        /// Gets the font size.
        /// </summary>
        public double FontSize { get => _fontSize; }

        /// <summary>
        /// Gets the abbreviation length.
        /// </summary>
        public double AbbreviationLength { get => _abbreviationLength; }

        /// <summary>
        /// Gets the arrow length.
        /// </summary>
        public double ArrowLength { get => _arrowLength; }

        /// <summary>
        /// Gets the box length.
        /// </summary>
        public double BoxLength { get => _boxLength; }

        /// <summary>
        /// Gets the liquid box offset.
        /// </summary>
        public double LiquidBoxOffset { get => _liquidBoxOffset; }

        /// <summary>
        /// Gets the vapour box offset.
        /// </summary>
        public double VapourBoxOffset { get => _vapourBoxOffset; }

        /// <summary>
        /// Gets the high box offset.
        /// </summary>
        public double HighBoxOffset { get => _highBoxOffset; }

        /// <summary>
        /// Gets the low box offset.
        /// </summary>
        public double LowBoxOffset { get => _lowBoxOffset; }


        /// <summary>
        /// The supply settings are held by reference alongside the drawing metrics that follow.
        /// </summary>
        private SupplyInfo _supply;
        private double _arrowHeight;
        private double _staticPadding;
        private double _fontSize;
        private double _abbreviationLength;
        private double _arrowLength;
        private double _boxLength;
        /// <summary>
        /// Liquid and vapour offsets pair with the physical state, high and low with the pressure
        /// level, each positioning a box on the label.
        /// </summary>
        private double _liquidBoxOffset;
        private double _vapourBoxOffset;
        private double _highBoxOffset;
        private double _lowBoxOffset;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="supply">The supply.</param>
        /// <param name="arrowHeight">The arrow height.</param>
        /// <param name="staticPadding">The static padding.</param>
        /// <param name="fontSize">The font size.</param>
        /// <param name="abbreviationLength">The abbreviation length.</param>
        /// <param name="arrowLength">The arrow length.</param>
        /// <param name="boxLength">The box length.</param>
        /// <param name="liquidBoxOffset">The liquid box offset.</param>
        /// <param name="vapourBoxOffset">The vapour box offset.</param>
        /// <param name="highBoxOffset">The high box offset.</param>
        /// <param name="lowBoxOffset">The low box offset.</param>
        public LabelSpecification( SupplyInfo supply, double arrowHeight, double staticPadding, double fontSize, double abbreviationLength, double arrowLength, double boxLength, double liquidBoxOffset, double vapourBoxOffset, double highBoxOffset, double lowBoxOffset ) {
            // Every value is stored without validation, so zero or negative lengths and a null
            // supply are accepted.
            _supply = supply;
            _arrowHeight = arrowHeight;
            _staticPadding = staticPadding;
            _fontSize = fontSize;
            _abbreviationLength = abbreviationLength;
            _arrowLength = arrowLength;
            _boxLength = boxLength;
            _liquidBoxOffset = liquidBoxOffset;
            _vapourBoxOffset = vapourBoxOffset;
            _highBoxOffset = highBoxOffset;
            // Order of constructor arguments matches the field list; the many adjacent doubles
            // make swapped arguments compile silently.
            _lowBoxOffset = lowBoxOffset;
        }
    }
}
