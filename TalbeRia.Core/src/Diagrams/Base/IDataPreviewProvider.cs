/*
 * Exposes previewed data as a DataView with page size, paging flag, IsLoaded and an asynchronous
 * Load.
 */
using System.Threading.Tasks;
using TalbeRia.Core.Data;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IDataPreviewProvider
  {
    DataView DataView { get; }
    int PageSize { get; }
    bool IsPagingEnabled { get; }

    bool IsLoaded { get; }

    Task Load();
  }
}
