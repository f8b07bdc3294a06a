namespace TalbeRia.Controls.Diagrams.Tools
{
    /// <summary>
    /// A tool that acts on a double-click on the surface; ToolManager forwards it the same mouse
    /// events as the other listeners.
    /// </summary>
    internal interface IMouseDoubleClickTool : IMouseListener
    {
    }
}
