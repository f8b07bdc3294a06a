/*
 * Diagram item showing an ISymbol, with an optional foreground color and field binding.
 */
using System.Drawing;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface ISymbolDiagramItem : IDiagramItem, IFieldBindingTarget
  {
    ISymbol SvgSymbol { get; set; }
    Color? ForegroundColor { get; set; }
  }
}
