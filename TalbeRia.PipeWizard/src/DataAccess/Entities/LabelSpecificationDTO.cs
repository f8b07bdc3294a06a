/*
 * Describes label sizing for one pipe size range: a minimum size, an optional maximum, a minimum
 * label length and supply width, an arrow height, two paddings and a font size. Values are fixed
 * at construction and read through getters; the repository deserializes an array of these and
 * converts each one into a LabelSpecification model.
 */
namespace TalbeRia.PipeWizard.DataAccess.Entities
{
    public class LabelSpecificationDTO
    {
        private readonly float _pipeSizeMin;
        /// <summary>
        /// Only the maximum is nullable; a null maximum is carried through to the model as a null
        /// decimal.
        /// </summary>
        private readonly float? _pipeSizeMax;
        private readonly float _minLabelLength;
        private readonly float _minSupplyWidth;
        private readonly float _arrowHeight;
        /// <summary>
        /// The repository keeps the arrow height, the paddings and the font size as floats, but
        /// turns the size and length fields into decimals.
        /// </summary>
        private readonly float _variablePadding;
        private readonly float _staticPadding;
        private readonly float _fontSize;

        public LabelSpecificationDTO(
            float pipeSizeMin,
            float? pipeSizeMax,
            float minLabelLength,
            float minSupplyWidth,
            float arrowHeight,
            float variablePadding,
            float staticPadding,
            float fontSize)
        {
            _pipeSizeMin = pipeSizeMin;
            _pipeSizeMax = pipeSizeMax;
            _minLabelLength = minLabelLength;
            _minSupplyWidth = minSupplyWidth;
            _arrowHeight = arrowHeight;
            _variablePadding = variablePadding;
            _staticPadding = staticPadding;
            _fontSize = fontSize;
        }

        public float PipeSizeMin
        {
            get { return _pipeSizeMin; }
        }

        public float? PipeSizeMax
        {
            get { return _pipeSizeMax; }
        }

        public float MinLabelLength
        {
            get { return _minLabelLength; }
        }

        public float MinSupplyWidth
        {
            get { return _minSupplyWidth; }
        }

        public float ArrowHeight
        {
            get { return _arrowHeight; }
        }

        public float VariablePadding
        {
            get { return _variablePadding; }
        }

        public float StaticPadding
        {
            get { return _staticPadding; }
        }

        public float FontSize
        {
            get { return _fontSize; }
        }
    }
}
