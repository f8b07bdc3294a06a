/*
 * Shape item drawn from a Geometry with optional border and background colors; it binds to fields,
 * can invert colors, and ToggleBackground returns an undoable command.
 */
using System.Drawing;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Media;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IGeometryDiagramItem : IDiagramItem, IFieldBindingTarget, IInvertableDiagramItem
  {
    Color? BorderColor { get; set; }
    float BorderThickness { get; set; }
    Color? Background { get; set; }
    Geometry Data { get; set; }

    IUndoableCommand ToggleBackground();
  }
}
