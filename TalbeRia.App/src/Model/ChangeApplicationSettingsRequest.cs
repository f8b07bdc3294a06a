/*
 * Prism event carrying a settings dialog request; ShellViewModel opens the dialog when it is
 * published.
 */
using TalbeRia.App.ApplicationModule;

namespace TalbeRia.App.Model
{
    public class ChangeApplicationSettingsRequest : Prism.Events.PubSubEvent<ApplicationSettingsInteractionRequest>
    {
        public ChangeApplicationSettingsRequest()
        {
        }
    }
}
