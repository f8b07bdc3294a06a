/*
 * Immutable localized name of one hazard category in one language, keyed by its own id, the
 * category id and the language id.
 */
namespace TalbeRia.GHSWizard.Models
{
	public class HazardCategoryText
	{
		public HazardCategoryText(int id, int hazardCategoryId, int languageId, string hazardCategoryName)
		{
			Id = id;
		    HazardCategoryId = hazardCategoryId;
		    LanguageId = languageId;
		    HazardCategoryName = hazardCategoryName;
        }

		public int Id { get; }

		public string HazardCategoryName { get; }

        public int HazardCategoryId { get; }

        public int LanguageId { get; }
    }
}
