namespace TalbeRia.GHSWizard.Models
{
    /// <summary>
    /// Contains localized hazard statement text.
    /// </summary>
    public class HazardStatementText
    {
        /// <summary>
        /// Immutable; one instance per statement and language pair.
        /// </summary>
        private readonly int _id;
        private readonly int _hazardStatementID;
        private readonly int _languageId;
        private readonly string _text;

        /// <summary>
        /// Represents the localized hazard form statement in a given language
        /// </summary>
        public HazardStatementText(int id, int hazardStatementID, int languageId, string text)
        {
            _id = id;
            _hazardStatementID = hazardStatementID;
            _languageId = languageId;
            _text = text;
        }

        /// <summary>
        /// Id of this text.
        /// </summary>
        public int Id => _id;

        /// <summary>
        /// The localized text of this statement
        /// </summary>
        public string Text => _text;

        /// <summary>
        /// The id of the hazard statement this text is the localization to.
        /// </summary>
        public int HazardStatementID => _hazardStatementID;

        /// <summary>
        /// The language id of this text
        /// </summary>
        public int LanguageId => _languageId;
    }
}
