/*
 * Holds one supply record. SKU variants, IDs, flags and optional sizes are fixed by the
 * constructor and exposed read-only. The related category, option, orientation, sensor type, color
 * and graphic objects are settable properties that stay null until something assigns them. Nothing
 * links an assigned object to its ID field, so, for example, BackgroundColor may be set to a
 * ColorDTO whose Id differs from BackgroundColorID.
 */
namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	public class SupplyDTO
	{
		// Fields
		private string _baseSKU;
		private string _sku;
		private string _dashCSKU;
		private string _dashSPSKU;
		private string _doubleDashSKU;
		/// <summary>
		/// CategoryID and BackgroundColorID are plain int and always hold a value. The other IDs
		/// are int? and may be null.
		/// </summary>
		private int _categoryID;
		private int? _optionID;
		private int? _defaultOrientationID;
		private int? _alternateOrientationID;
		private int? _sensorTypeId;
		private int _backgroundColorID;
		private int? _backgroundGraphicID;
		private int? _headerFooterColorID;
		private bool _dashCOption;
		private bool _dashCOnly;
		private bool _dashSPOption;
		/// <summary>
		/// These sizes may be null, and no unit or range is checked.
		/// </summary>
		private float? _labelWidth;
		private float? _labelLength;
		private float? _rollWidth;

		/// <summary>
		/// The constructor does not set these, so they start as null.
		/// </summary>
		private SupplyCategoryDTO _supplyCategory;
		private SupplyOptionDTO _supplyOption;
		private SupplyOrientationDTO _defaultOrientation;
		private SupplyOrientationDTO _alternateOrientation;
		private SupplySensorTypeDTO _sensorType;
		private ColorDTO _backgroundColor;
		private SupplyGraphicDTO _backgroundGraphic;
		private ColorDTO _headerFooterColor;

		// Constructors
		public SupplyDTO(string baseSKU, string sku, string dashCSKU, string dashSPSKU, string doubleDashSKU,
			int categoryID, int? optionID, int? defaultOrientationID, int? alternateOrientationID, int? sensorTypeId,
			int backgroundColorID, int? backgroundGraphicID, int? headerFooterColorID, bool dashCOption, bool dashCOnly,
			bool dashSPOption, float? labelWidth, float? labelLength, float? rollWidth)
		{
			// Arguments are stored one-to-one with no checks. Callers must match the parameter
			// order exactly: five adjacent strings, three adjacent bools and three adjacent floats
			// would compile silently if swapped.
			_baseSKU = baseSKU;
			_sku = sku;
			_dashCSKU = dashCSKU;
			_dashSPSKU = dashSPSKU;
			_doubleDashSKU = doubleDashSKU;
			_categoryID = categoryID;
			_optionID = optionID;
			_defaultOrientationID = defaultOrientationID;
			_alternateOrientationID = alternateOrientationID;
			_sensorTypeId = sensorTypeId;
			_backgroundColorID = backgroundColorID;
			_backgroundGraphicID = backgroundGraphicID;
			_headerFooterColorID = headerFooterColorID;
			_dashCOption = dashCOption;
			_dashCOnly = dashCOnly;
			_dashSPOption = dashSPOption;
			_labelWidth = labelWidth;
			_labelLength = labelLength;
			_rollWidth = rollWidth;
		}

		// Properties
		public string BaseSKU => _baseSKU;
		/// <summary>
		/// None of these has a setter, so the values stay fixed after construction.
		/// </summary>
		public string SKU => _sku;
		public string DashCSKU => _dashCSKU;
		public string DashSPSKU => _dashSPSKU;
		public string DoubleDashSKU => _doubleDashSKU;
		public int CategoryID => _categoryID;
		public int? OptionID => _optionID;
		public int? DefaultOrientationID => _defaultOrientationID;
		public int? AlternateOrientationID => _alternateOrientationID;
		public int? SensorTypeId => _sensorTypeId;
		public int BackgroundColorID => _backgroundColorID;
		public int? BackgroundGraphicID => _backgroundGraphicID;
		public int? HeaderFooterColorID => _headerFooterColorID;
		public bool DashCOption => _dashCOption;
		public bool DashCOnly => _dashCOnly;
		public bool DashSPOption => _dashSPOption;
		public float? LabelWidth => _labelWidth;
		public float? LabelLength => _labelLength;
		public float? RollWidth => _rollWidth;

		public SupplyCategoryDTO SupplyCategory
		{
			get => _supplyCategory;
			set => _supplyCategory = value;
		}

		public SupplyOptionDTO SupplyOption
		{
			get => _supplyOption;
			set => _supplyOption = value;
		}

		public SupplyOrientationDTO DefaultOrientation
		{
			get => _defaultOrientation;
			set => _defaultOrientation = value;
		}

		public SupplyOrientationDTO AlternateOrientation
		{
			get => _alternateOrientation;
			set => _alternateOrientation = value;
		}

		public SupplySensorTypeDTO SensorType
		{
			get => _sensorType;
			set => _sensorType = value;
		}

		/// <summary>
		/// Both color properties use ColorDTO. BackgroundColor pairs with BackgroundColorID, and
		/// HeaderFooterColor with HeaderFooterColorID.
		/// </summary>
		public ColorDTO BackgroundColor
		{
			get => _backgroundColor;
			set => _backgroundColor = value;
		}

		public SupplyGraphicDTO BackgroundGraphic
		{
			get => _backgroundGraphic;
			set => _backgroundGraphic = value;
		}

		public ColorDTO HeaderFooterColor
		{
			get => _headerFooterColor;
			set => _headerFooterColor = value;
		}
	}
}
