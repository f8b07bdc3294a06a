/*
 * Diagram item showing a Splat IBitmap as its source, bindable to fields.
 */
using Splat;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IImageDiagramItem : IDiagramItem, IFieldBindingTarget
  {
    IBitmap Source { get; set; }
  }
}
