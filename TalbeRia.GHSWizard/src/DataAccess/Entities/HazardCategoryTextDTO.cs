/*
 * Holds the name of one hazard category in one language, keyed by category id and language id, all
 * fixed at construction. The Language and HazardCategory references start null and are settable,
 * so the objects those ids point to can be attached later.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class HazardCategoryTextDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private int _hazardCategoryId;
		private int _languageId;
		private string _hazardCategoryName;
		private LanguageDTO _language;
		private HazardCategoryDTO _hazardCategory;
		#endregion

		#region CONSTRUCTOR
		public HazardCategoryTextDTO(int id, int hazardCategoryId, int languageId, string hazardCategoryName)
        {
			_id = id;
			_hazardCategoryId = hazardCategoryId;
			_languageId = languageId;
			_hazardCategoryName = hazardCategoryName;
		}
        #endregion

        #region GETTERS
		public int Id{get{return _id;}}
		public int HazardCategoryId{get{return _hazardCategoryId;}}
		public int LanguageId{get{return _languageId;}}
		public string HazardCategoryName{get{return _hazardCategoryName;}}

		/// <summary>
		/// Setting this does not change LanguageId, so the two can end up disagreeing.
		/// </summary>
		public LanguageDTO Language
		{
			get { return _language; }
			set { _language = value; }
		}

		public HazardCategoryDTO HazardCategory
		{
			get { return _hazardCategory; }
			set { _hazardCategory = value; }
		}
        #endregion
	}
}
