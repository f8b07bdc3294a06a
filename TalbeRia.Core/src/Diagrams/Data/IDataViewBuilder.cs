/*
 * Fluent DataView builder: each step returns the builder, so query, columns and row range chain
 * before Build.
 */
using static TalbeRia.Core.Diagrams.Data.DataView;

namespace TalbeRia.Core.Diagrams.Data
{
  public interface IDataViewBuilder
  {
    IDataViewBuilder WithQuery(DataViewQuery query);
    IDataViewBuilder SelectColumn(string column);
    IDataViewBuilder Filter(long startingRow, long numberOfRecords);
    DataView Build();
  }
}
