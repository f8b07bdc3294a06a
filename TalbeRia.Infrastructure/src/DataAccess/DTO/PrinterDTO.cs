/*
 * Holds one printer row: its driver, display name, series key, and the allowed and default page
 * media sizes, all fixed by the constructor. Only Series can change after construction; it is left
 * null here and holds the related series row once the association keyed by SeriesID is filled.
 */
using IQToolkit.Data.Mapping;

namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	/// <summary>
	/// A data transfer object that represents a Printer row in the SQLite database.
	/// </summary>
	public class PrinterDTO
	{
		private int _id;
		private int _seriesID;
		private string _driver;
		private string _displayName;
		/// <summary>
		/// Width and length bounds are stored as given; nothing here checks that minimum ≤ default
		/// ≤ maximum.
		/// </summary>
		private double _minPageMediaWidth;
		private double _maxPageMediaWidth;
		private double _minPageMediaLength;
		private double _maxPageMediaLength;
		private double _defaultPageMediaWidth;
		private double _defaultPageMediaLength;

		// Associations
		private PrinterSeriesDTO _series;

		/// <summary>
		/// The six double parameters come in min/max width, min/max length, then default
		/// width/length order; swapping two of them still compiles, so keep calls in this order.
		/// </summary>
		public PrinterDTO(int id, int seriesID, string driver, string displayName,
						  double minPageMediaWidth, double maxPageMediaWidth,
						  double minPageMediaLength, double maxPageMediaLength,
						  double defaultPageMediaWidth, double defaultPageMediaLength)
		{
			_id = id;
			_seriesID = seriesID;
			_driver = driver;
			_displayName = displayName;
			_minPageMediaWidth = minPageMediaWidth;
			_maxPageMediaWidth = maxPageMediaWidth;
			_minPageMediaLength = minPageMediaLength;
			_maxPageMediaLength = maxPageMediaLength;
			_defaultPageMediaWidth = defaultPageMediaWidth;
			_defaultPageMediaLength = defaultPageMediaLength;
		}

		public int Id
		{
			get
			{
				return _id;
			}
		}

		public string Driver
		{
			get
			{
				return _driver;
			}
		}

		public string DisplayName
		{
			get
			{
				return _displayName;
			}
		}

		public int SeriesID
		{
			get
			{
				return _seriesID;
			}
		}

		public double MinPageMediaWidth
		{
			get
			{
				return _minPageMediaWidth;
			}
		}

		public double MaxPageMediaWidth
		{
			get
			{
				return _maxPageMediaWidth;
			}
		}

		public double MinPageMediaLength
		{
			get
			{
				return _minPageMediaLength;
			}
		}

		public double MaxPageMediaLength
		{
			get
			{
				return _maxPageMediaLength;
			}
		}

		public double DefaultPageMediaWidth
		{
			get
			{
				return _defaultPageMediaWidth;
			}
		}

		public double DefaultPageMediaLength
		{
			get
			{
				return _defaultPageMediaLength;
			}
		}

		public PrinterSeriesDTO Series
		{
			get
			{
				return _series;
			}
			set
			{
				_series = value;
			}
		}
	}
}
