using IQToolkit.Data.Mapping;

namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	/// <summary>
	/// A data transfer object that represents a SupplyCategory row in the SQLite database.
	/// </summary>
	public class SupplyCategoryDTO
	{
		/// <summary>
		/// Mirrors a SupplyCategories row; the ID fields are fixed at construction, while the
		/// association properties have setters so the provider can fill them.
		/// </summary>
		private int _id;
		private string _name;
		/// <summary>
		/// Every reference ID is nullable, so any of the matching associations may be null even
		/// after loading.
		/// </summary>
		private int? _iconID;
		private int? _defaultOrientationID;
		private int? _alternateOrientationID;
        private int? _sensorTypeID;

		// Associations
		private SupplyGraphicDTO _icon;
		private SupplyOrientationDTO _defaultOrientation;
		private SupplyOrientationDTO _alternateOrientation;
        /// <summary>
        /// The field name differs from the mapped member SensorType; the mapping uses the property,
        /// not this field.
        /// </summary>
        private SupplySensorTypeDTO _supplySensorType;

        /// <summary>
        /// Initializes a new instance of the <see cref="SupplyCategoryDTO"/> class.
        /// </summary>
        /// <param name="id">Unique ID of this category record.</param>
        /// <param name="name">Name of this category.</param>
        /// <param name="iconID">ID of the icon.</param>
        /// <param name="defaultOrientationID">ID of the default orientation.</param>
        /// <param name="alternateOrientationID">ID of the alternate orientation.</param>
        /// <param name="sensorTypeID">ID of the sensor type.</param>
        public SupplyCategoryDTO(int id, string name, int? iconID, int? defaultOrientationID, int? alternateOrientationID, int? sensorTypeID)
		{
			_id = id;
			_name = name;
			_iconID = iconID;
			_defaultOrientationID = defaultOrientationID;
			_alternateOrientationID = alternateOrientationID;
            _sensorTypeID = sensorTypeID;
		}

		public int Id
		{
			get
			{
				return _id;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public int? IconID
		{
			get
			{
				return _iconID;
			}
		}

		public int? DefaultOrientationID
		{
			get
			{
				return _defaultOrientationID;
			}
		}

		public int? AlternateOrientationID
		{
			get
			{
				return _alternateOrientationID;
			}
		}

        public int? SensorTypeID
        {
            get
            {
                return _sensorTypeID;
            }
        }

        /// <summary>
        /// Filled from IconID through the SupplyGraphics association; null when IconID is null or
        /// when the association is not loaded.
        /// </summary>
        public SupplyGraphicDTO Icon
		{
			get
			{
				return _icon;
			}
			set
			{
				_icon = value;
			}
		}

		public SupplyOrientationDTO DefaultOrientation
		{
			get
			{
				return _defaultOrientation;
			}
			set
			{
				_defaultOrientation = value;
			}
		}

		public SupplyOrientationDTO AlternateOrientation
		{
			get
			{
				return _alternateOrientation;
			}
			set
			{
				_alternateOrientation = value;
			}
		}

        /// <summary>
        /// Member name SensorType must stay as written, because the association attribute names it
        /// directly.
        /// </summary>
        public SupplySensorTypeDTO SensorType
        {
            get
            {
                return this._supplySensorType;
            }
            set
            {
                this._supplySensorType = value;
            }
        }
    }
}
