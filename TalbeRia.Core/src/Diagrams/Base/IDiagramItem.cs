/*
 * Core contract for items placed on a diagram: geometry (bounds, position, size, rotation,
 * z-order), state flags, and serialization through both XML and Tac info. Geometry changes and
 * SaveState return a DiagramItemState, which a caller can pass back to ApplyState. Selection,
 * lock, visibility and printability are read-only here and change through the Toggle methods, and
 * z-index through SetZIndex.
 */
using System.ComponentModel;
using System.Drawing;
using TalbeRia.Core.Diagrams.Data;
using TalbeRia.Core.Diagrams.Messaging;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IDiagramItem : ILogicalItem, IXmlSerializable, ITacSerializable, INotifyPropertyChanged, IPropertyInformationProvider
  {
    RectangleF Bounds { get; }
    PointF Position { get; }
    SizeF Size { get; }
    float RotationAngle { get; }
    int ZIndex { get; }

    bool IsSelected { get; }
    bool IsLocked { get; }
    bool IsVisible { get; }
    bool IsPrintable { get; }
    bool IsFlippedX { get; set; }
    bool IsFlippedY { get; set; }

    DiagramItemState UpdateBounds(RectangleF newBounds);
    DiagramItemState Rotate(float newAngle);
    DiagramItemState Rotate(float newAngle, PointF pivot);
    
    DiagramItemState SaveState();
    void ApplyState(DiagramItemState state);

    void ToggleSelected(bool isSelected);
    void ToggleLock(bool value);
    void ToggleIsVisible(bool value);
    void ToggleIsPrintable(bool value);
    void SetZIndex(int zIndex);
  }
}
