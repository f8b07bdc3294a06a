namespace TalbeRia.Infrastructure.Events
{
    using Prism.Events;
    using System;

    /// <seealso cref="Prism.Events.PubSubEvent{System.EventArgs}" />
    public class AppStartedEvent : PubSubEvent<EventArgs>
    {
    }
}
