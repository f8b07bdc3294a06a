using System;
using System.Collections.Generic;
using System.Drawing;
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Base
{
  /// <summary>
  /// A named, ordered layer holding print items and logical items.
  /// </summary>
  public interface IDiagramLayer : IComparable<IDiagramLayer>, ILogicalItem
  {
    /// <summary>
    /// Numeric id; IComparable orders layers.
    /// </summary>
    int ID { get; }

    string Name { get; set; }

    Color Background { get; set; }

    /// <summary>
    /// Gets the items which are visible on the print
    /// </summary>
    IReadOnlyCollection<IDiagramItem> Items { get; }

    /// <summary>
    /// Gets all logical items in the layer ordered by z-index
    /// </summary>
    IReadOnlyCollection<IDiagramItem> LogicalItems { get; }

    bool IsActive { get; set; }

    /// <summary>
    /// Gets or sets bool value weather layer is enabled.
    /// </summary>
    bool IsEnabled { get; set; }

    /// <summary>
    /// Add places an item among the printed items; AddLogical and InsertLogical place it by
    /// z-index.
    /// </summary>
    void Add(IDiagramItem item);

    bool Remove(IDiagramItem item);

    /// <summary>
    /// With setZIndex true the layer gives the item its z-index.
    /// </summary>
    void AddLogical(IDiagramItem item, bool setZIndex);

    /// <summary>
    /// Puts the item at the given z-index position.
    /// </summary>
    void InsertLogical(IDiagramItem item, int zIndex);

    bool RemoveLogical(IDiagramItem item);

    /// <summary>
    /// The z-order moves return undoable commands instead of changing order directly.
    /// </summary>
    IUndoableCommand BringUp(IDiagramItem item);

    IUndoableCommand BringDown(IDiagramItem item);

    IUndoableCommand BringToTop(IDiagramItem item);

    IUndoableCommand BringToBack(IDiagramItem item);

    /// <summary>
    /// CanBringUp and CanBringDown report whether the matching move is possible.
    /// </summary>
    bool CanBringUp(IDiagramItem item);

    bool CanBringDown(IDiagramItem item);
  }
}
