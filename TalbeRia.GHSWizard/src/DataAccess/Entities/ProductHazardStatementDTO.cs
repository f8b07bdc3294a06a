/*
 * Links a product id to a hazard statement id, both fixed at construction, with no id of its own.
 * The Product and HazardStatement references start null and are settable, and nothing checks them
 * against the stored ids.
 */
namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class ProductHazardStatementDTO
	{
        #region PROPERTIES
		private int _productID;
		private int _hazardStatementID;
		private ProductDTO _product;
		private HazardStatementDTO _hazardStatement;
		#endregion

		#region CONSTRUCTOR
		public ProductHazardStatementDTO(int productID, int hazardStatementID)
        {
			_productID = productID;
			_hazardStatementID = hazardStatementID;
		}
        #endregion

        #region GETTERS
		public int ProductID { get { return _productID; } }
		public int HazardStatementID { get { return _hazardStatementID; } }

		public ProductDTO Product
		{
			get { return _product; }
			set { _product = value; }
		}

		public HazardStatementDTO HazardStatement
		{
			get { return _hazardStatement; }
			set { _hazardStatement = value; }
		}
        #endregion
	}
}
