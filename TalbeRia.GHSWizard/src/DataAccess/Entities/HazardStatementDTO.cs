/*
 * Immutable record of a hazard statement id and its code string, referenced by HazardCategoryDTO,
 * ProductHazardStatementDTO and HazardStatementTextDTO.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class HazardStatementDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private string _code;
		#endregion

		#region CONSTRUCTOR
		public HazardStatementDTO(int id, string code)
        {
			_id = id;
			_code = code;
		}
        #endregion

        #region GETTERS
		public int Id { get { return _id; } }
		public string Code { get { return _code; } }
        #endregion
	}
}
