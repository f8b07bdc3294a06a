namespace TalbeRia.Controls.Diagrams.Tools
{
    /// <summary>
    /// Defines a type that adds functionality to the WPF designer surface.
    /// It may work by handling input events, by monitoring changes to and creating adorner layers, or by creating new objects.
    /// </summary>
    public interface IDiagramTool 
    {
        /// <remarks>
        /// Gets whether the tool is active.
        /// </remarks>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        bool IsActive { get; }

        /// <summary>
        /// Binds the tool to an instance of <see cref="ToolManager"/>, which represents the tool manager.
        /// </summary>
        /// <param name="manager">The manager.</param>
        void Attach(ToolManager manager); //to the surface
        /// <summary>
        /// Detaches this instance.
        /// </summary>
        void Detach(); //from the surface.
        /// <summary>
        /// Cancels the state of this instance.
        /// </summary>
        void Cancel();
    }
}
