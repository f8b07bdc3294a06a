/*
 * Composite item that can report SubitemInformation for each item it groups.
 */
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IGroupDiagramItem : ICompositeDiagramItem
  {
    SubitemInformation GetSubitemInformation(IDiagramItem subitem);
  }
}
