/*
 * Pairs a graphic ID with its byte array, which is stored and returned without copying.
 */
namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	public class SupplyGraphicDTO
	{
		// Fields
		private int _id;
		private byte[] _graphic;

		// Constructors
		public SupplyGraphicDTO(int id, byte[] graphic)
		{
			_id = id;
			_graphic = graphic;
		}

		// Properties
		public int Id => _id;
		public byte[] Graphic => _graphic;
	}
}
