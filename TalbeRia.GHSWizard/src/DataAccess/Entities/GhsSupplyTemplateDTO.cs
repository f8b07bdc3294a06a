/*
 * Holds one row that ties a supply, identified by its SKU string and an orientation id, to a
 * template id, together with optional pictogram drawing settings. The constructor sets every value
 * once and the getters only read them. The exception is Template, which starts null and stays so
 * until some code assigns the matching GhsTemplateDTO.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
    public class GhsSupplyTemplateDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private string _supplySKU;
		private int _supplyOrientationId;
		private int _templateId;
		/// <summary>
		/// This and the next two fields are nullable, so they stay null when no value was passed,
		/// and readers must handle null rather than assume zero.
		/// </summary>
		private int? _templateDiamondCount;
		private int? _pictogramBorder;
		private float? _pictogramSize;
		/// <summary>
		/// The five center strings are stored exactly as given, with no parsing or format check in
		/// this class.
		/// </summary>
		private string _pictogram1Center;
		private string _pictogram2Center;
		private string _pictogram3Center;
		private string _pictogram4Center;
		private string _pictogram5Center;
		private GhsTemplateDTO _template;
		#endregion

		#region CONSTRUCTOR
		public GhsSupplyTemplateDTO(int id, string supplySku,
			int supplyOrientationId, int templateId
			, int? templateDiamondCount, int? pictogramBorder
			, float? pictogramSize, string pictogram1Center
			, string pictogram2Center, string pictogram3Center
			, string pictogram4Center, string pictogram5Center)	
        {
			_id = id;
			_supplySKU = supplySku;
			_supplyOrientationId = supplyOrientationId;
			_templateId = templateId;
			_templateDiamondCount = templateDiamondCount;
			_pictogramBorder = pictogramBorder;
			_pictogramSize = pictogramSize;
			_pictogram1Center = pictogram1Center;
			_pictogram2Center = pictogram2Center;
			_pictogram3Center = pictogram3Center;
			_pictogram4Center = pictogram4Center;
			_pictogram5Center = pictogram5Center;
		}
        #endregion

        #region GETTERS
		public int Id{get{return _id;}}
		public string SupplySKU { get { return _supplySKU; } }
		public int SupplyOrientationId { get { return _supplyOrientationId; } }
		public int TemplateId { get { return _templateId; } }
		public int? TemplateDiamondCount { get { return _templateDiamondCount; } }
		public int? PictogramBorder { get { return _pictogramBorder; } }
		/// <summary>
		/// This is the only settable member; the setter accepts any object, including null or one
		/// whose Id differs from TemplateId.
		/// </summary>
		public GhsTemplateDTO Template
		{
			get { return _template; }
			set { _template = value; }
		}
		public float? PictogramSize { get { return _pictogramSize; } }
		public string Pictogram1Center { get { return _pictogram1Center; } }
		public string Pictogram2Center { get { return _pictogram2Center; } }
		public string Pictogram3Center { get { return _pictogram3Center; } }
		public string Pictogram4Center { get { return _pictogram4Center; } }
		public string Pictogram5Center { get { return _pictogram5Center; } }
        #endregion


	}
}
