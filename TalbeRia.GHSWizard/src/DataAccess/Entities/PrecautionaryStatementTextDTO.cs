/*
 * Holds the text of one precautionary statement in one language, with the ids and text fixed at
 * construction. Language and PrecautionaryStatement start null and are settable, and setting them
 * leaves PrecautionaryStatementID and LanguageId unchanged.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class PrecautionaryStatementTextDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private int _precautionaryStatementID;
		private int _languageId;
		private string _text;
		private LanguageDTO _language;
		private PrecautionaryStatementDTO _precautionaryStatement;
		#endregion

		#region CONSTRUCTOR
		public PrecautionaryStatementTextDTO(int id, int precautionaryStatementID, int languageId, string text)
        {
			_id = id;
			_precautionaryStatementID = precautionaryStatementID;
			_languageId = languageId;
			_text = text;
		}
        #endregion

        #region GETTERS
		public int Id{get{return _id;}}
		public string Text{get{return _text;}}
		/// <summary>
		/// Named with a capital ID, like HazardStatementTextDTO.HazardStatementID, while LanguageId
		/// is not.
		/// </summary>
		public int PrecautionaryStatementID{get{return _precautionaryStatementID;}}
		public int LanguageId { get { return _languageId; } }
		public LanguageDTO Language
		{
			get { return _language; }
			set { _language = value; }
		}

		public PrecautionaryStatementDTO PrecautionaryStatement
		{
			get { return _precautionaryStatement; }
			set { _precautionaryStatement = value; }
		}
        #endregion
	}
}
