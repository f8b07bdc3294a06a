/*
 * Links a product id to a hazard category id and has no row id of its own, so the pair of ids
 * identifies the link. The Product and HazardCategory references start null until assigned. It
 * does not implement IEntity.
 */
namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class ProductHazardCategoryDTO
	{
        #region PROPERTIES
		private int _productID;
		private int _hazardCategoryID;
		private ProductDTO _product;
		private HazardCategoryDTO _hazardCategory;
		#endregion

		#region CONSTRUCTOR
		public ProductHazardCategoryDTO(int productID, int hazardCategoryID)
        {
			_productID = productID;
			_hazardCategoryID = hazardCategoryID;
		}
        #endregion

        #region GETTERS
		public int ProductID{get{return _productID;}}
		public int HazardCategoryID{get{return _hazardCategoryID;}}

		public ProductDTO Product
		{
			get { return _product; }
			set { _product = value; }
		}

		public HazardCategoryDTO HazardCategory
		{
			get { return _hazardCategory; }
			set { _hazardCategory = value; }
		}
        #endregion
	}
}
