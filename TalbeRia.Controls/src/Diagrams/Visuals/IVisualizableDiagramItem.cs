using System.Windows;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// Defines a visual representation of a logical element on the 
    /// designer canvas.
    /// </summary>
    public interface IVisualizableDiagramItem : IDiagramItem
    {
        /// <summary>
        /// Gets the visual item presentation.
        /// </summary>
        UIElement Visual { get; }

        /// <summary>
        /// Gets the context menu based on the applied features.
        /// </summary>
        MenuInformation[] GetContextMenu();
    }
}
