/*
 * Read-only id and name pair, of the type held by SupplyOptionDTO.OptionType.
 */
namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	public class SupplyOptionTypeDTO
	{
		// Fields
		private int _id;
		private string _name;

		// Constructors
		public SupplyOptionTypeDTO(int id, string name)
		{
			_id = id;
			_name = name;
		}

		// Properties
		public int Id => _id;
		public string Name => _name;
	}
}
