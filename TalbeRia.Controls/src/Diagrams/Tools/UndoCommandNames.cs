namespace TalbeRia.Controls.Diagrams.Tools
{
    /// <summary>
    /// Names of the undo steps that the tools record.
    /// </summary>
    public static class UndoCommandNames
    {
        public const string MoveItems = "Move";
    }
}
