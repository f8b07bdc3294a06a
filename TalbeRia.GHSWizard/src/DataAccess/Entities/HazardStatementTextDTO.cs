/*
 * Holds the text of one hazard statement in one language, with the ids and text fixed at
 * construction. The settable references to the LanguageDTO and HazardStatementDTO start null, and
 * setting them leaves the stored ids unchanged.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class HazardStatementTextDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private int _hazardStatementID;
		private int _languageId;
		private string _text;
		private LanguageDTO _language;
		private HazardStatementDTO _hazardStatement;

		#endregion

		#region CONSTRUCTOR
		public HazardStatementTextDTO(int id, int hazardStatementID, int languageId, string text)
        {
			_id = id;
			_hazardStatementID = hazardStatementID;
			_languageId = languageId;
			_text = text;
		}
        #endregion

        #region GETTERS
		public int Id{get{return _id;}}
		public string Text{get{return _text;}}
		/// <summary>
		/// This property is spelled with a capital ID, unlike LanguageId beside it.
		/// </summary>
		public int HazardStatementID{get{return _hazardStatementID;}}
		public int LanguageId { get { return _languageId; } }
		public LanguageDTO Language
		{
			get { return _language; }
			set { _language = value; }
		}

		public HazardStatementDTO HazardStatement
		{
			get { return _hazardStatement; }
			set { _hazardStatement = value; }
		}
        #endregion
	}
}
