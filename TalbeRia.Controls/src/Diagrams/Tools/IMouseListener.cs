/*
 * Declares an internal contract for handling mouse down, up, right-button up, double-click and
 * move events on the diagram surface, plus a settable item directly under the mouse.
 */
using System.Windows;
using System.Windows.Input;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams.Tools
{
    internal interface IMouseListener
    {
        IDiagramItem ItemDirectlyUnderMouse { get; set; }

        void OnSurfaceMouseDown(MouseButtonEventArgs e);

        void OnSurfaceMouseUp(MouseButtonEventArgs e);

        void OnSurfaceMouseRightButtonUp(MouseButtonEventArgs e);

        void OnSurfaceMouseDoubleClick(MouseButtonEventArgs e);

        void OnSurfaceMouseMove(MouseEventArgs e);
    }
}
