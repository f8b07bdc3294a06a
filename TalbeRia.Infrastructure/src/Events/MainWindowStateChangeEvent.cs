/*
 * Prism pub-sub event whose payload is a single Boolean value.
 */
using Prism.Events;
using System;

namespace TalbeRia.Infrastructure.Events
{
    public class MainWindowStateChangeEvent : PubSubEvent<Boolean>
    {
    }
}
