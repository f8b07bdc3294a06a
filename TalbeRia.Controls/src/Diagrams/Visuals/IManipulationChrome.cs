using System.Windows.Controls.Primitives;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// Defines a class able to handle mouse/ui generated drag events.
    /// </summary>
    public interface IManipulationChrome
    {
        /// <summary>
        /// Occurs when [Thumb.DragStarted] event is happening.
        /// </summary>
        event DragStartedEventHandler HandleDragStarted;
        /// <summary>
        /// Occurs when [Thumb.DragDelta] event is happening.
        /// </summary>
        event DragDeltaEventHandler HandleDragDelta;
        /// <summary>
        /// Occurs when [Thumb.DragCompleted] happens.
        /// </summary>
        event DragCompletedEventHandler HandleDragCompleted;
        
        /// <summary>
        /// Gets the rotation <see cref="Thumb"/> handle.
        /// </summary>
        Thumb RotationHandle { get; }
        /// <summary>
        /// Gets resize <see cref="Thumb"/> resize handles.<remarks>Thumb[0] = TopLeft</remarks>
        /// </summary>
        Thumb[] ResizeHandles { get; }

        /// <summary>
        /// Sets the selection binding.
        /// </summary>
        /// <param name="item">The item.</param>
        void SetSelectionBinding(ICompositeDiagramItem item);
        /// <summary>
        /// Clears the selection binding.
        /// </summary>
        void ClearSelectionBinding();
    }
}
