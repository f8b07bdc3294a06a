using System;
using System.Linq;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Data.Csv
{
	public class CsvDataViewBuilder : IDataViewBuilder
	{
		private CsvDataSource          _ds;
		private DataView.DataViewQuery _q;

		public CsvDataViewBuilder(CsvDataSource dataSource)
		{
			this._ds = dataSource;
		}

		public IDataViewBuilder SelectColumn(string column)
		{
			this._q = new DataView.DataViewQuery(this._ds.ID, column);
			return this;
		}

		public IDataViewBuilder Filter(long startingRow, long numberOfRecords)
		{
			// Keeps the column chosen by an earlier SelectColumn; if none was chosen the column
			// name is null.
			this._q = new DataView.DataViewQuery(this._ds.ID, this._q?.ColumnName, startingRow, numberOfRecords);
			return this;
		}

		public IDataViewBuilder WithQuery(DataView.DataViewQuery query)
		{
			this._q = query;
			return this;
		}

		/// <summary>
		/// Build assumes a query was set first, by SelectColumn, Filter or WithQuery.
		/// </summary>
		public DataView Build()
		{
			// Obtain iterator
			var values = this._ds.ToEnumerable().Select(c => c.GetValueOrNull(this._q.ColumnName));
			Func<Task<long>> lengthFunc;

			// Check if start of range is provided
			if (this._q.StartingRow.HasValue)
			{
				// Check if number of record is provided
				if (this._q.NumberOfRecords.HasValue)
				{
					// Both start of range and number of records are provided,
					// on the iterator are going to be applied skip and take LINQ extensions.
					values = values.Skip((int) this._q.StartingRow.Value)
					               .Take((int) System.Math.Max(this._q.NumberOfRecords.Value, 0));

					// The count walks the skipped and taken sequence again each time it is
					// awaited, so it reflects the range rather than the whole source.
					lengthFunc = () => Task.Run(() => values.LongCount());
				}
				else // Only start of range is provided, the range is not applied
					lengthFunc = () => this._ds.GetLength();
			}
			else // No range is defined, the iterator contains all values
				lengthFunc = () => this._ds.GetLength();

			return new DataView(this._ds, this._q, values, lengthFunc);
		}
	}
}
