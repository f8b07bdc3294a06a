// Stand-in for Prism's event aggregator (Prism.Events), written from this project's callers:
// one instance of each event type per aggregator; publishing calls the subscribers in the order
// they subscribed, on the publisher's thread. Subscribers are held strongly.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Delegate> subscribers = new List<Delegate>();

        internal void Add(Delegate subscriber)
        {
            lock (subscribers)
            {
                subscribers.Add(subscriber ?? throw new ArgumentNullException(nameof(subscriber)));
            }
        }

        /// <summary>
        /// Removes the first subscription of an equal delegate (same method on the same target).
        /// </summary>
        internal void Remove(Delegate subscriber)
        {
            lock (subscribers)
            {
                subscribers.Remove(subscriber);
            }
        }

        /// <summary>
        /// The subscribers as they are when publishing starts; one that subscribes or leaves
        /// while they are being called takes effect at the next publish.
        /// </summary>
        internal List<Delegate> Subscribers()
        {
            lock (subscribers)
            {
                return subscribers.ToList();
            }
        }
    }

    /// <summary>
    /// An event without a payload.
    /// </summary>
    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action)
        {
            Add(action);
        }

        public void Publish()
        {
            foreach (Action subscriber in Subscribers())
            {
                subscriber();
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action)
        {
            Add(action);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            Remove(subscriber);
        }

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> subscriber in Subscribers())
            {
                subscriber(payload);
            }
        }
    }
}
