/*
 * Holds the name and family strings of one hazard class in one language. Its settable references
 * to the matching LanguageDTO and HazardClassDTO start null. Unlike most sibling types, it does
 * not implement IEntity.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class HazardClassTextDTO
	{
        #region PROPERTIES
		private int _id;
		private int _hazardClassId;
		private int _languageId;
		/// <summary>
		/// These two fields are public, so any code can reassign them after construction, and the
		/// read-only getters below will then return the new values.
		/// </summary>
		public string _hazardClassName;
		public string _hazardClassFamily;
		private LanguageDTO _language;
		private HazardClassDTO _hazardClass;
		#endregion

		#region CONSTRUCTOR
		public HazardClassTextDTO(int id, int hazardClassId, int languageId, string hazardClassName, string hazardClassFamily)
        {
			_id = id;
			_hazardClassId = hazardClassId;
			_languageId = languageId;
			_hazardClassName = hazardClassName;
			_hazardClassFamily = hazardClassFamily;
		}
        #endregion

        #region GETTERS
		public int Id{get{return _id;}}
		public int HazardClassId{get{return _hazardClassId;}}
		public int LanguageId { get { return _languageId; } }
		public string HazardClassName{get{return _hazardClassName;}}
		public string HazardClassFamily{get{return _hazardClassFamily;}}

		public LanguageDTO Language
		{
			get { return _language; }
			set { _language = value; }
		}

		public HazardClassDTO HazardClass
		{
			get { return _hazardClass; }
			set { _hazardClass = value; }
		}
        #endregion
	}
}
