/*
 * Links a product id to a precautionary statement id, both fixed by the constructor, with no row
 * id of its own. Product and PrecautionaryStatement start null and can be set later, and nothing
 * here keeps them in step with the stored ids.
 */
namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class ProductPrecautionaryStatementDTO
	{
        #region PROPERTIES
		private int _productID;
		private int _precautionaryStatementID;
		private ProductDTO _product;
		private PrecautionaryStatementDTO _precautionaryStatement;
		#endregion

		#region CONSTRUCTOR
		public ProductPrecautionaryStatementDTO(int productID, int precautionaryStatementID)
        {
			_productID = productID;
			_precautionaryStatementID = precautionaryStatementID;
		}
        #endregion

        #region GETTERS
		public int ProductID { get { return _productID; } }
		public int PrecautionaryStatementID { get { return _precautionaryStatementID; } }

		public ProductDTO Product
		{
			get { return _product; }
			set { _product = value; }
		}

		public PrecautionaryStatementDTO PrecautionaryStatement
		{
			get { return _precautionaryStatement; }
			set { _precautionaryStatement = value; }
		}
        #endregion
	}
}
