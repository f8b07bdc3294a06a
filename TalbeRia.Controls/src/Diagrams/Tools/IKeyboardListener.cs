using System.Windows.Input;

namespace TalbeRia.Controls.Diagrams.Tools
{
    /// <summary>
    /// Defines a <see cref="Keyboard"/> event handler for key down and key up events.
    /// </summary>
    public interface IKeyboardListener
    {
        /// <summary>
        /// Handles Keyboard KeyDown event.
        /// </summary>
        /// <param name="e">Information about the KeyDown event and the <see cref="KeyEventArgs">KeyEventArgs</see></param>
        void OnSurfaceKeyDown(KeyEventArgs e);
        /// <summary>
        /// Handles Keyboard KeyUp event.
        /// </summary>
        /// <param name="e">Information about the KeyUp event and the <see cref="KeyEventArgs">KeyEventArgs</see></param>
        void OnSurfaceKeyUp(KeyEventArgs e);
    }
}
