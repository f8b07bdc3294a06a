/*
 * Links one hazard category id to one hazard symbol id under its own row id, with all three fixed
 * by the constructor.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class HazardCategorySymbolDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private int _hazardCategoryId;
		private int _hazardSymbolId;
		private HazardCategoryDTO _hazardCategory;
		#endregion

		#region CONSTRUCTOR
		public HazardCategorySymbolDTO(int id, int hazardCategoryId, int hazardSymbolId)
        {
			_id = id;
			_hazardCategoryId = hazardCategoryId;
			_hazardSymbolId = hazardSymbolId;
		}
        #endregion

        #region GETTERS
		public int Id { get { return _id; } }
		public int HazardCategoryId { get { return _hazardCategoryId; } }
		public int HazardSymbolId { get { return _hazardSymbolId; } }

		/// <summary>
		/// Only the category side has an object reference; the symbol is kept as an id alone, and
		/// this reference is null until assigned.
		/// </summary>
		public HazardCategoryDTO HazardCategory
		{
			get { return _hazardCategory; }
			set { _hazardCategory = value; }
		}
        #endregion
	}
}
