/*
 * Read-only id and orientation string. SupplyDTO holds two of these, for its default and alternate
 * orientations.
 */
namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	public class SupplyOrientationDTO
	{
		// Fields
		private int _id;
		private string _orientation;

		// Constructors
		public SupplyOrientationDTO(int id, string orientation)
		{
			_id = id;
			_orientation = orientation;
		}

		// Properties
		public int Id => _id;
		public string Orientation => _orientation;
	}
}
