namespace TalbeRia.PipeWizard
{
    /// <summary>
    /// Fonts and navigation keys of the ammonia wizard; the keys are those the pipe wizard sends.
    /// </summary>
    public static class Constants
    {
        public static readonly string FontFamilyHelvetica = "Helvetica";

        public static readonly string FontFamilyGeorgia = "Georgia";

        public static readonly string TemplateParameterName = NavigationParameterNames.Label;

        public static readonly string SourceRegionParameterName = NavigationParameterNames.Source;
    }
}
