namespace TalbeRia.App.EditModule
{
    /// <summary>
    /// Event categories the editor reports to the app tracker.
    /// </summary>
    public static class TrackingCategories
    {
        public const string Print = "Printing";
    }

    /// <summary>
    /// Event actions the editor reports to the app tracker.
    /// </summary>
    public static class TrackingActions
    {
        public const string Print = "LabelTemplatePrinted";
    }
}
