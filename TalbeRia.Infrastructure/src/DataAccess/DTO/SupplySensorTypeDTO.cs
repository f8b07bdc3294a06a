/*
 * Read-only id and type string, of the type held by SupplyDTO.SensorType.
 */
using System;

namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	public class SupplySensorTypeDTO
	{
		// Fields
		private int _id;
		private string _type;

		// Constructors
		public SupplySensorTypeDTO(int id, string type)
		{
			_id = id;
			_type = type;
		}

		// Properties
		public int Id => _id;
		public string Type => _type;
	}
}
