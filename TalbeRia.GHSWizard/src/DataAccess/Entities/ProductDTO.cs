/*
 * Holds a product with its identifying strings, an optional supplier id and optional safety data
 * sheet revision data. Four lists tie the product to precautionary statements, hazard statements,
 * hazard categories and precautionary statement texts. The constructor fills only the scalar
 * values, so the Supplier reference and all four lists stay null until assigned, and readers must
 * check for null before iterating. Id is the only scalar with a setter.
 */
using System.Collections.Generic;
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class ProductDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private int? _supplierID;
		private string _casNumber;
		private string _identifier;
		private string _name;
		/// <summary>
		/// The revision number is a float and both dates are long values; nothing in this class
		/// converts or validates them.
		/// </summary>
		private float? _sdsRevisionNumber;
		private long? _sdsRevisionDate;
		private long? _sdsCreationDate;
		private string _sdsDocument;
		private SupplierDTO _supplier;
		private List<ProductPrecautionaryStatementDTO> _precautionaryStatements;
		private List<ProductHazardStatementDTO> _hazardStatements;
		private List<ProductHazardCategoryDTO> _hazardCategories;
		private List<ProductPrecautionaryStatementTextDTO> _precautionaryStatementTexts;
		#endregion

		#region CONSTRUCTOR
		/// <summary>
		/// The parameters run id, casNumber, identifier, name, then supplierID, which is not the
		/// field order, so positional callers must follow it.
		/// </summary>
		public ProductDTO(int id, string casNumber, string identifier
			, string name, int? supplierID, float? sdsRevisionNumber
			, long? sdsRevisionDate, long? sdsCreationDate, string sdsDocument)
        {
			_id = id;
			_casNumber = casNumber;
			_identifier = identifier;
			_name = name;
			_supplierID = supplierID;
			_sdsRevisionNumber = sdsRevisionNumber;
			_sdsRevisionDate = sdsRevisionDate;
			_sdsCreationDate = sdsCreationDate;
			_sdsDocument = sdsDocument;
		}
        #endregion

        #region GETTERS
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string CASNumber { get { return _casNumber; } }
		public string Identifier { get { return _identifier; } }
		public string Name { get { return _name; } }
		public int? SupplierId { get { return _supplierID; } }
		public float? SDSRevisionNumber { get { return _sdsRevisionNumber; } }
		public long? SDSRevisionDate { get { return _sdsRevisionDate; } }
		public long? SDSCreationDate { get { return _sdsCreationDate; } }
		public string SDSDocument { get { return _sdsDocument; } }

		public SupplierDTO Supplier
		{
			get { return _supplier; }
			set { _supplier = value; }
		}

		/// <summary>
		/// The setter replaces the list reference; the link objects in it carry ProductID values
		/// that this class never compares with Id.
		/// </summary>
		public List<ProductPrecautionaryStatementDTO> PrecautionaryStatements
		{
			get { return _precautionaryStatements; }
			set { _precautionaryStatements = value; }
		}

		public List<ProductHazardStatementDTO> HazardStatements
		{
			get { return _hazardStatements; }
			set { _hazardStatements = value; }
		}

		public List<ProductHazardCategoryDTO> HazardCategories
		{
			get { return _hazardCategories; }
			set { _hazardCategories = value; }
		}

		public List<ProductPrecautionaryStatementTextDTO> PrecautionaryStatementTexts
		{
			get { return _precautionaryStatementTexts; }
			set { _precautionaryStatementTexts = value; }
		}
        #endregion
	}
}
