/*
 * One creation method per diagram item kind, each returning the matching interface, so callers get
 * new items without naming implementation classes.
 */
namespace TalbeRia.Core.Diagrams.Base
{
  public interface IDiagramItemFactory
  {
    IGeometryDiagramItem CreateGeometryDiagramItem();
    IImageDiagramItem CreateImageDiagramItem();
    ISymbolDiagramItem CreateSymbolDiagramItem();
    IBarcodeDiagramItem CreateBarcodeDiagramItem();
    IParagraphDiagramItem CreateParagraphDiagramItem();
    IScalableTextDiagramItem CreateScalableTextDiagramItem();
    ICompositeDiagramItem CreateCompositeDiagramItem();
    IGroupDiagramItem CreatGroupDiagramItem();
    IScalableCurvedTextDiagramItem CreateScalableCurvedTextDiagramItem();
  }
}
