/*
 * Holds a fixed set of label layout measurements for ammonia labels, tied to a supply SKU string.
 * All eleven values are set through the one constructor and exposed through getters only, so an
 * instance cannot change after it is built.
 */
namespace TalbeRia.PipeWizard.DataAccess.Entities
{
    public class AmmoniaLabelSpecificationDTO
    {
        /// <summary>
        /// The SKU is kept as text and never parsed here.
        /// </summary>
        private readonly string _supplySku;
        private readonly float _arrowHeight;
        private readonly float _staticPadding;
        /// <summary>
        /// Every measurement is a float, which holds about seven significant digits.
        /// </summary>
        private readonly float _fontSize;
        private readonly float _abbreviationLength;
        private readonly float _arrowLength;
        private readonly float _boxLength;
        /// <summary>
        /// The four box offsets are separate values, one each for liquid, vapour, high and low, and
        /// are not derived from one another or from BoxLength.
        /// </summary>
        private readonly float _liquidBoxOffset;
        private readonly float _vapourBoxOffset;
        private readonly float _highBoxOffset;
        private readonly float _lowBoxOffset;

        /// <summary>
        /// Arguments are stored without range checks, so zero, negative or NaN measurements are
        /// kept as given, and a null SKU stays null.
        /// </summary>
        public AmmoniaLabelSpecificationDTO(
            string supplySku,
            float arrowHeight,
            float staticPadding,
            float fontSize,
            float abbreviationLength,
            float arrowLength,
            float boxLength,
            float liquidBoxOffset,
            float vapourBoxOffset,
            float highBoxOffset,
            float lowBoxOffset)
        {
            _supplySku = supplySku;
            _arrowHeight = arrowHeight;
            _staticPadding = staticPadding;
            _fontSize = fontSize;
            _abbreviationLength = abbreviationLength;
            _arrowLength = arrowLength;
            _boxLength = boxLength;
            _liquidBoxOffset = liquidBoxOffset;
            _vapourBoxOffset = vapourBoxOffset;
            _highBoxOffset = highBoxOffset;
            _lowBoxOffset = lowBoxOffset;
        }

        public string SupplySku
        {
            get { return _supplySku; }
        }

        public float ArrowHeight
        {
            get { return _arrowHeight; }
        }

        public float StaticPadding
        {
            get { return _staticPadding; }
        }

        public float FontSize
        {
            get { return _fontSize; }
        }

        public float AbbreviationLength
        {
            get { return _abbreviationLength; }
        }

        public float ArrowLength
        {
            get { return _arrowLength; }
        }

        public float BoxLength
        {
            get { return _boxLength; }
        }

        public float LiquidBoxOffset
        {
            get { return _liquidBoxOffset; }
        }

        public float VapourBoxOffset
        {
            get { return _vapourBoxOffset; }
        }

        public float HighBoxOffset
        {
            get { return _highBoxOffset; }
        }

        public float LowBoxOffset
        {
            get { return _lowBoxOffset; }
        }
    }
}
