namespace TalbeRia.GHSWizard.Models
{
    /// <summary>
    /// Contains localized additional text for a precautionary statement
    /// </summary>
    public class AdditionalPrecautionaryStatementText
    {
        /// <summary>
        /// Immutable value; every field is set once in the constructor.
        /// </summary>
        private readonly int _precautionaryStatementID;
        private readonly int _productId;
       
        private readonly int _placeholderIndex;
        /// <summary>
        /// Null marks text that applies regardless of language.
        /// </summary>
        private readonly int? _languageId;
        private readonly string _text;

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="precautionaryStatementID">id of the precautionary statement</param>
        /// <param name="languageId">localization language of this text</param>
        /// <param name="productId">id of the product, for which's precautionary statement this text is used</param>
        /// <param name="text">the localized text value</param>
        /// <param name="placeholderIndex">zero-based index of the placeholder in the precautionary statements' text this text value replaces.</param>
        public AdditionalPrecautionaryStatementText(int precautionaryStatementID, int? languageId, int productId, string text, int placeholderIndex)
        {
            _precautionaryStatementID = precautionaryStatementID;
            _languageId = languageId;
            _productId = productId;
            _placeholderIndex = placeholderIndex;
            _text = text;
        }

        /// <summary>
        /// The localized text value for the given language
        /// </summary>
        public string Text => _text;

        /// <summary>
        /// Id of the precautionary statement this text belongs to.
        /// </summary>
        public int PrecautionaryStatementID => _precautionaryStatementID;

        /// <summary>
        /// The localization language of this text.
        /// </summary>
        public int? LanguageId => _languageId;

        /// <summary>
        /// Indicates whether this is an additional text requires localization 
        /// </summary>
        public bool IsLanguageDependent => _languageId.HasValue;

        /// <summary>
        /// The product to which this additional text is associated.
        /// </summary>
        public int ProductID => _productId;

        /// <summary>
        /// The index of the placeholder in the precautionary statement text this text will replace. Zero-based.
        /// </summary>
        public int PlaceholderIndex => _placeholderIndex;
    }
}
