/*
 * Keeps the current selection as a composite item and offers ways to select one or many items,
 * add, remove or clear.
 */
using System.Collections.Generic;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Services
{
  public interface ISelectionService : IGraphService
  {
    ICompositeDiagramItem Selection { get; }

    void Select(IDiagramItem item);
    void SelectMany(IList<IDiagramItem> item);
    void RemoveFromSelection(IDiagramItem item);
    void AddToSelection(IDiagramItem item);
    void ClearSelection();
  }
}
