/*
 * Holds the module name strings that Prism module registration and lookup use, so each module is
 * named in one place instead of through repeated literals.
 */
namespace TalbeRia.Shared
{
    public static class ModuleNames
    {
        public static readonly string EditModule = "TalbeRia.Edit";
        public static readonly string ApplicationModule = "TalbeRia.Application";
        public static readonly string GhsWizardModule = "TalbeRia.Wizard.Ghs";
        public static readonly string PipeWizardModule = "TalbeRia.Wizard.Pipe";
        public static readonly string AmmoniaWizardModule = "TalbeRia.Wizard.Ammonia";
        public static readonly string InfrastructureModule = "TalbeRia.Infrastructure";
        public static readonly string GenericLabelAssistantModule = "TalbeRia.GenericLabelAssistant";
    }
}
