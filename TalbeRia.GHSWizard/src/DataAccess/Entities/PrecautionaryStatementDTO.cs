/*
 * Immutable record of a precautionary statement id, its code and a flag saying whether it needs
 * additional text. ProductPrecautionaryStatementDTO and PrecautionaryStatementTextDTO point to it
 * by id.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class PrecautionaryStatementDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private string _code;
		private bool _needsAdditionalText;
		#endregion

		#region CONSTRUCTOR
		public PrecautionaryStatementDTO(int id, string code, bool needsAdditionalText)
        {
			_id = id;
			_code = code;
			_needsAdditionalText = needsAdditionalText;
		}
        #endregion

        #region GETTERS
		public int Id { get { return _id; } }

		public string Code
		{
			get { return _code; }
		}

		public bool NeedsAdditionalText
		{
			get { return _needsAdditionalText; }
		}
        #endregion
	}
}
