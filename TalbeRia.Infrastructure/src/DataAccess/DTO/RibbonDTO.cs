using IQToolkit.Data.Mapping;

namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	/// <summary>
	/// A data transfer object that represents a Ribbon row in the SQLite database.
	/// </summary>
	public class RibbonDTO
	{
		/// <summary>
		/// SKU is the primary key, so two ribbons may not share one.
		/// </summary>
		private string _sku;
		private int _colorID;
		private float _width;

		// Associations
		private ColorDTO _color;

		public RibbonDTO(string sku, int colorID, float width)
		{
			_sku = sku;
			_colorID = colorID;
			_width = width;
		}

		public string SKU
		{
			get
			{
				return _sku;
			}
		}

		public int ColorID
		{
			get
			{
				return _colorID;
			}
		}

		public float Width
		{
			get
			{
				return _width;
			}
		}

		/// <summary>
		/// Populated from ColorID through the Colors association; null until loaded.
		/// </summary>
		public ColorDTO Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}
	}
}
