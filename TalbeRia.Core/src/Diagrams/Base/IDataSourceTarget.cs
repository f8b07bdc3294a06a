/*
 * Item tied to a DataView, read through DataSource and replaced with ChangeDataSource.
 */
using TalbeRia.Core.Diagrams.Data;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IDataSourceTarget
  {
    DataView DataSource { get; }

    void ChangeDataSource(DataView newSource);
  }
}
