using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams.Data;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  /// <summary>
  /// A persisted, identifiable data source that raises events when its rows, columns, availability
  /// or data change.
  /// </summary>
  public interface IDataSource : IXmlSerializable
  {
    event Action RowsChanged;
    
    event Action ColumnsChanged;
    
    event Action IsAvailableChanged;
    
    event Action DataChanged;

    /// <summary>
    /// Stable identity of the source; Name can change.
    /// </summary>
    Guid ID { get; }
    
    string Name { get; set; }
    
    bool IsAvailable { get; }
    
    IReadOnlyCollection<DataView> Views { get; }

    /// <summary>
    /// Starts building a view over this source.
    /// </summary>
    IDataViewBuilder CreateViewBuilder();

    Task<string[]> GetColumns();

    Task<long> GetLength();

    /// <summary>
    /// With no maxRowCount the preview is not limited in rows.
    /// </summary>
    Task<IDataPreviewProvider> GeneratePreview(int? maxRowCount = null);

    /// <summary>
    /// Registers the view to be noticed if the source changes.
    /// </summary>
    void RegisterView(DataView view);

    /// <summary>
    /// Unregisters the view from being noticed if the source changes.
    /// </summary>
    void UnregisterView(DataView view);
  }
}
