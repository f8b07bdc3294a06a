/*
 * Creates a composite item, the same type ISelectionService exposes as Selection.
 */
namespace TalbeRia.Core.Diagrams.Base
{
  public interface ISelectionItemFactory
  {
    ICompositeDiagramItem Create();
  }
}
