using Prism.Events;
using System.ComponentModel;

namespace TalbeRia.Infrastructure.Events
{
    /// <summary>
    /// Prism event that is published when the application is about to be closed.
    /// </summary>
    public class AppClosingEvent : PubSubEvent<CancelEventArgs>
    {
    }
}
