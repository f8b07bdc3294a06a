/*
 * Diagram item that holds a collection of other diagram items and can return a read-only
 * counterpart.
 */
using System.Collections.Generic;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface ICompositeDiagramItem : IDiagramItem, ICollection<IDiagramItem>, IPropertyInformationProvider
  {
    ICompositeDiagramItem AsReadOnly();
  }
}
