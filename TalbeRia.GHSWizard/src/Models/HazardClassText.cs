namespace TalbeRia.GHSWizard.Models
{
    /// <summary>
    /// Holds the name and the family name of a hazard class in the given language
    /// </summary>
    public class HazardClassText
    {
        private readonly int _id;
        private readonly int _hazardClassId;
        private readonly int _languageId;
        /// <summary>
        /// These two fields are public and not readonly, so they can change after construction
        /// despite the read-only properties.
        /// </summary>
        public string _hazardClassName;
        public string _hazardClassFamily;

        /// <summary>
        /// Represents the localized hazard form of the hazard class in a given language
        /// </summary>
        public HazardClassText(int id, int hazardClassId, int languageId, string hazardClassName, string hazardClassFamily)
        {
            _id = id;
            _hazardClassId = hazardClassId;
            _languageId = languageId;
            _hazardClassName = hazardClassName;
            _hazardClassFamily = hazardClassFamily;
        }

        /// <summary>
        /// The id of this object
        /// </summary>
        public int Id => _id;

        /// <summary>
        /// The id of the hazard class of this instance
        /// </summary>
        public int HazardClassId => _hazardClassId;

        /// <summary>
        /// The localization language id of this instance
        /// </summary>
        public int LanguageId => _languageId;

        /// <summary>
        /// The full hazard class name of the classification
        /// </summary>
        public string HazardClassName => _hazardClassName;

        /// <summary>
        /// The hazard class family
        /// </summary>
        public string HazardClassFamily => _hazardClassFamily;
    }
}
