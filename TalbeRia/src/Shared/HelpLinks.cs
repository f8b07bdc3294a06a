namespace TalbeRia.Shared
{
    /// <summary>
    /// Help topics shown by the screens, matched against the topics of the help content.
    /// </summary>
    public static class HelpLinks
    {
        public const string WIZARDS_VIEW = "wizards-view";
    }
}
