namespace TalbeRia.Controls.Diagrams.Tools
{
    /// <summary>
    /// A tool that takes part in every surface mouse event that ToolManager forwards.
    /// </summary>
    internal interface IMouseToolListener : IMouseListener
    {
    }
}
