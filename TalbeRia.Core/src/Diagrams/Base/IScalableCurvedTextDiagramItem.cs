/*
 * Scalable text item laid out along a WPF PathGeometry, with its own font size.
 */
using System.Windows.Media;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IScalableCurvedTextDiagramItem : IScalableTextDiagramItem
  {
    PathGeometry Path { get; set; }
    double FontSize { get; set; }
  }
}
