using IQToolkit.Data.Mapping;

namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	/// <summary>
	/// A data transfer object that represents a PrinterSeries row in the SQLite database.
	/// </summary>
	public class PrinterSeriesDTO
	{
		/// <summary>
		/// Mirrors a PrinterSeries row, which printers reference through their SeriesID.
		/// </summary>
		private int _id;
		private string _name;

		public PrinterSeriesDTO(int id, string name)
		{
			_id = id;
			_name = name;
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
	}
}
