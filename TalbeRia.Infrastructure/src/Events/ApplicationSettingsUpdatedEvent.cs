using TalbeRia.Infrastructure.Model;
using Prism.Events;

namespace TalbeRia.Infrastructure.Events
{
    /// <summary>
    /// Prism event that is published when the application settings has been updated.
    /// </summary>
    public class ApplicationSettingsUpdatedEvent : PubSubEvent<IApplicationSettings>
    {
    }
}
