/*
 * Holds one supply option. The id, type ID, name, optional color ID and optional header and footer
 * heights are fixed by the constructor, while Color and OptionType are settable and stay null
 * until assigned.
 */
namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	public class SupplyOptionDTO
	{
		// Fields
		private int _id;
		private int _typeID;
		private string _name;
		private int? _colorID;
		private float? _headerHeight;
		private float? _footerHeight;

		/// <summary>
		/// Nothing checks that an assigned Color or OptionType has the Id stored in ColorID or
		/// TypeID.
		/// </summary>
		private ColorDTO _color;
		private SupplyOptionTypeDTO _optionType;

		// Constructors
		public SupplyOptionDTO(int id, int typeID, string name, int? colorID, float? headerHeight, float? footerHeight)
		{
			_id = id;
			_typeID = typeID;
			_name = name;
			_colorID = colorID;
			_headerHeight = headerHeight;
			_footerHeight = footerHeight;
		}

		// Properties
		public int Id => _id;
		public int TypeID => _typeID;
		public string Name => _name;
		public int? ColorID => _colorID;
		public float? HeaderHeight => _headerHeight;
		public float? FooterHeight => _footerHeight;

		public ColorDTO Color
		{
			get => _color;
			set => _color = value;
		}

		public SupplyOptionTypeDTO OptionType
		{
			get => _optionType;
			set => _optionType = value;
		}
	}
}
