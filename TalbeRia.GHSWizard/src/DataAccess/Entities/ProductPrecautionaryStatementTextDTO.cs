/*
 * Carries one stored text of a product's precautionary statement, identified by statement,
 * product, language and placeholder index. The keys and text are fixed by the constructor and
 * exposed read-only. The related language, statement and product objects are settable and start
 * unassigned.
 */
namespace TalbeRia.GHSWizard.DataAccess.Entities
{
    public class ProductPrecautionaryStatementTextDTO
    {
        #region Fields

        private readonly int precautionaryStatementID;
        private readonly int productId;
        private readonly int placeholderIndex;
        /// <summary>
        /// Nullable, so a text may carry no language id.
        /// </summary>
        private readonly int? languageId;
        private readonly string text;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Arguments do not follow the field order: the language id comes second, and the text
        /// comes before the placeholder index.
        /// </summary>
        public ProductPrecautionaryStatementTextDTO(int precautionaryStatementID, int? languageId, int productId,
            string text, int placeholderIndex)
        {
            this.precautionaryStatementID = precautionaryStatementID;
            this.languageId = languageId;
            this.productId = productId;
            this.placeholderIndex = placeholderIndex;
            this.text = text;
        }

        #endregion Constructors

        #region Properties

        public string Text => text;
        public int PrecautionaryStatementID => precautionaryStatementID;
        public int? LanguageID => languageId;
        public int ProductID => productId;
        public int PlaceholderIndex => placeholderIndex;

        public LanguageDTO Language { get; set; } = null!;
        public PrecautionaryStatementDTO PrecautionaryStatement { get; set; } = null!;
        public ProductDTO Product { get; set; } = null!;

        #endregion Properties
    }
}
