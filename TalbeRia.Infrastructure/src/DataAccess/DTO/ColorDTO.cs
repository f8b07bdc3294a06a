/*
 * Holds one color row with its id, code, name and optional graphic key, all fixed by the
 * constructor; only Graphic can be set afterwards, to the related graphic row.
 */
using IQToolkit.Data.Mapping;

namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	public class ColorDTO
	{
		private int _id;
		private string _code;
		private string _name;
		/// <summary>
		/// Null when the color has no graphic.
		/// </summary>
		private int? _graphicId;

		// Associations
		private SupplyGraphicDTO _graphic;

		public ColorDTO(int id, string code, string name, int? graphicId)
		{
			_id = id;
			_code = code;
			_name = name;
			_graphicId = graphicId;
		}

		public int Id
		{
			get
			{
				return _id;
			}
		}

		public string Code
		{
			get
			{
				return _code;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public int? GraphicID
		{
			get
			{
				return _graphicId;
			}
		}

		// Associations

		public SupplyGraphicDTO Graphic
		{
			get
			{
				return _graphic;
			}
			set
			{
				_graphic = value;
			}
		}
	}
}
