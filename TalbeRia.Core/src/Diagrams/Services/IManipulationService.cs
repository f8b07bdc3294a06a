/*
 * Builds commands that move, resize, set bounds, rotate or align diagram items; flags choose
 * whether a command is undoable and whether the item is made visible. Subscribed listeners
 * implement CoerceState to adjust incoming item states.
 */
using System.Drawing;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Services
{
  public interface IManipulationService : IGraphService
  {
    IDiagramItemCommand CreateUpdateBoundsCommand(IDiagramItem item, RectangleF bounds, bool undoable = false, bool makeVisible = true);
    IDiagramItemCommand CreateMoveCommand(IDiagramItem item, PointF location, bool undoable = false, bool makeVisible = true);
    IDiagramItemCommand CreateResizeCommand(IDiagramItem item, SizeF size, bool undoable = false, bool makeVisible = true);
    IDiagramItemCommand CreateRotateCommand(IDiagramItem item, float angle, bool undoable = false);
    /// <summary>
    /// The only factory here typed to return IUndoableCommand, and it takes no undoable flag.
    /// </summary>
    IUndoableCommand CreateAlignCommand(IDiagramItem[] items, ItemAlignment alignment, ItemAlignmentTo to);

    void Subscribe(IManipulationServiceListener listener);
    void Unsubscribe(IManipulationServiceListener listener);
  }
}
