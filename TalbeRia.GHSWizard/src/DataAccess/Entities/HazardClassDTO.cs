/*
 * Immutable record of a hazard class id and its code string; HazardCategoryDTO and
 * HazardClassTextDTO point to it through HazardClassId.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class HazardClassDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private string _hazardClassCode;
		#endregion

		#region CONSTRUCTOR
		public HazardClassDTO(int id, string hazardClassCode)
        {
			_id = id;
			_hazardClassCode = hazardClassCode;
		}
        #endregion

        #region GETTERS
		public int Id{get{return _id;}}
		public string HazardClassCode{get{return _hazardClassCode;}}
        #endregion
	}
}
