namespace TalbeRia.App.EditModule
{
    /// <summary>
    /// Names of the undoable changes the editor makes to the label itself.
    /// </summary>
    public static class LabelPropertyIds
    {
        public const string Length = "Length";

        public const string Orientation = "Orientation";

        public const string SupplyOptions = "SupplyOptions";

        public const string Background = "Background";
    }
}
