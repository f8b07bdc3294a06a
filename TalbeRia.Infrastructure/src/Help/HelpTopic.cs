/*
 * String constants that each equal their own name, for use as topic names when looking help
 * entries up.
 */
namespace TalbeRia.Infrastructure.Help
{
    public class HelpTopic
    {
        public const string CreateCustomLabel = "CreateCustomLabel";
        public const string LableAssistant = "LableAssistant";
        public const string GHSLableAssistant = "GHSLableAssistant";
        public const string PipeLableAssistant = "PipeLableAssistant";
        public const string GenericLableAssistant = "GenericLableAssistant";
        public const string SavedLabels = "SavedLabels";
        public const string LabelEditor = "LabelEditor";
        public const string NextRecordEnable = "NextRecordEnable";
    }
}
