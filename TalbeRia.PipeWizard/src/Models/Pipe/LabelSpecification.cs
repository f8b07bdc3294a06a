namespace TalbeRia.PipeWizard.Models.Pipe {

    /// <summary>
    /// Provides encapsulated information about a specific label specification.
    /// </summary>
    public class LabelSpecification {

        /// <summary>
        /// Gets if the size is a range.
        /// </summary>
        public bool PipeSizeRange { get => _pipeSizeMax.HasValue; }

        /// <summary>
        /// Gets the minimum pipe size.
        /// </summary>
        public decimal PipeSizeMin { get => _pipeSizeMin; }

        /// <summary>
        /// Null means a single pipe size; a value makes the specification cover the span from
        /// PipeSizeMin to this maximum.
        /// </summary>
        private decimal? _pipeSizeMax;
        /// <summary>
        /// Gets the maximum pipe size.
        /// </summary>
        public decimal? PipeSizeMax { get => _pipeSizeMax; }

        /// <summary>
        /// Gets the minimum label length.
        /// </summary>
        public decimal MinLabelLength { get => _minLabelLength; }

        /// <summary>
        /// Gets the minimum supply width.
        /// </summary>
        public decimal MinSupplyWidth { get => _minSupplyWidth; }

        /// <summary>
        /// Gets the arrow height.
        /// </summary>
        public double ArrowHeight { get => _arrowHeight; }

        /// <summary>
        /// Gets the variable padding.
        /// </summary>
        public double VariablePadding { get => _variablePadding; }

        /// <summary>
        /// Gets the static padding.
        /// </summary>
        public double StaticPadding { get => _staticPadding; }

        /// <summary>
        /// Gets the font size.
        /// </summary>
        public double FontSize { get => _fontSize; }

        /// <summary>
        /// Lengths and sizes are decimal, while drawing metrics below are double and go straight to
        /// rendering.
        /// </summary>
        private decimal _minLabelLength;
        private decimal _minSupplyWidth;
        private decimal _pipeSizeMin;
        private double _arrowHeight;
        private double _variablePadding;
        private double _staticPadding;
        private double _fontSize;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pipeSizeMin">The minimum pipe size.</param>
        /// <param name="pipeSizeMax">The maximum pipe size.</param>
        /// <param name="minLabelLength">The minimum label length.</param>
        /// <param name="minSupplyWidth">The minimum supply width.</param>
        /// <param name="arrowHeight">The arrow height.</param>
        /// <param name="variablePadding">The variable padding.</param>
        /// <param name="staticPadding">The static padding.</param>
        /// <param name="fontSize">The font size.</param>
        public LabelSpecification(decimal pipeSizeMin, decimal? pipeSizeMax, decimal minLabelLength, decimal minSupplyWidth, double arrowHeight, double variablePadding, double staticPadding, double fontSize) {
            // Values are stored as given with no check, so a maximum below the minimum or negative
            // sizes pass through unchanged.
            _pipeSizeMin = pipeSizeMin;
            _pipeSizeMax = pipeSizeMax;
            _minLabelLength = minLabelLength;
            _minSupplyWidth = minSupplyWidth;
            _arrowHeight = arrowHeight;
            _variablePadding = variablePadding;
            _staticPadding = staticPadding;
            // Every field is set only here, making the specification read-only after construction.
            _fontSize = fontSize;
        }
    }
}
