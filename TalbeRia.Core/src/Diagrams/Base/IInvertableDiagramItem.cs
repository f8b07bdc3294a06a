/*
 * Item whose colors can be inverted through a command aggregator; IsInverted reports the current
 * state.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IInvertableDiagramItem : IDiagramItem
  {
    bool IsInverted { get; }

    void InvertColors(Services.ICommandAggregator aggregator);
  }
}
