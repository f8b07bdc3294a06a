/*
 * Creates a group item from a map of each subitem to its SubitemInformation.
 */
using System.Collections.Generic;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams
{
  public interface IGroupDiagramItemFactory
  {
    IGroupDiagramItem Create(IReadOnlyDictionary<IDiagramItem, SubitemInformation> subitemInformation);
  }
}
