/*
 * Immutable record of a language id with a code and a name string; the text DTOs refer to it
 * through LanguageId and their settable Language reference.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class LanguageDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private string _code;
		private string _name;
		#endregion

		#region CONSTRUCTOR
		public LanguageDTO(int id, string code, string name)
        {
			_id = id;
			_code = code;
			_name = name;
		}
        #endregion

        #region GETTERS
		public int Id { get { return _id; } }
		public string Code { get { return _code; } }
		public string Name { get { return _name; } }
        #endregion
	}
}
