using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Services
{
  /// <summary>
  /// Hook that can adjust item state during a manipulation.
  /// </summary>
  public interface IManipulationServiceListener
  {
    /// <summary>
    /// Allows listeners to mutate incoming state before it is fully applied.
    /// Later listeners will receive the state returned by earlier ones.
    /// </summary>
    DiagramItemState CoerceState(DiagramItemState state);
  }
}
