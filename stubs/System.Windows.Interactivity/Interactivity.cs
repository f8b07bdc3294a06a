// Stand-in for System.Windows.Interactivity (the Blend behaviors and triggers library), written
// from this project's callers: behaviors and trigger actions attach to the element that carries
// them through Interaction.GetBehaviors/GetTriggers, and an event trigger runs its actions each
// time the named event of its source object is raised. The pieces are freezables, so a binding
// set on them finds the DataContext of the element they are attached to.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// An object that can be attached to one element at a time.
    /// </summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    /// <summary>
    /// The attaching part that behaviors, trigger actions and triggers share.
    /// </summary>
    public abstract class AttachableObject : Freezable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal AttachableObject(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }

            associatedObject = Attachment.Check(associatedObject, dependencyObject, associatedType);
            AttachParts(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            DetachParts();
            associatedObject = null;
        }

        internal virtual void AttachParts(DependencyObject dependencyObject)
        {
        }

        internal virtual void DetachParts()
        {
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Adds behaviour to the element it is attached to.
    /// </summary>
    public abstract class Behavior : AttachableObject
    {
        internal Behavior(Type associatedType) : base(associatedType)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// Something a trigger does when it fires.
    /// </summary>
    public abstract class TriggerAction : AttachableObject
    {
        internal TriggerAction(Type associatedType) : base(associatedType)
        {
        }

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// Runs its actions, in order, when it fires.
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachableObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        internal TriggerBase() : base(typeof(DependencyObject))
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        internal override void AttachParts(DependencyObject dependencyObject)
        {
            Actions.Attach(dependencyObject);
        }

        internal override void DetachParts()
        {
            Actions.Detach();
        }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions.ToList())
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>
    /// Fires when the event named by GetEventName is raised on the source object. The source is
    /// SourceObject when that property is set or bound, otherwise the element the trigger is
    /// attached to; a bound source that is still null listens to nothing.
    /// </summary>
    public abstract class EventTriggerBase : TriggerBase
    {
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register(
            "SourceObject", typeof(object), typeof(EventTriggerBase), new PropertyMetadata(OnSourceObjectChanged));

        private object source;
        private EventInfo sourceEvent;
        private Delegate handler;

        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        protected abstract string GetEventName();

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Listen();
        }

        protected override void OnDetaching()
        {
            StopListening();
            base.OnDetaching();
        }

        /// <summary>
        /// Listens again after the source or the event name has changed.
        /// </summary>
        internal void Listen()
        {
            StopListening();
            if (AssociatedObject == null)
            {
                return;
            }

            var isSourceSet = ReadLocalValue(SourceObjectProperty) != DependencyProperty.UnsetValue;
            var newSource = isSourceSet ? SourceObject : AssociatedObject;
            if (newSource == null)
            {
                return;
            }

            var eventName = GetEventName();
            var eventInfo = newSource.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                throw new ArgumentException($"The event {eventName} is not found on {newSource.GetType().Name}.");
            }

            var method = typeof(EventTriggerBase).GetMethod(nameof(OnSourceEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
            eventInfo.AddEventHandler(newSource, handler);
            source = newSource;
            sourceEvent = eventInfo;
        }

        private void StopListening()
        {
            if (source != null)
            {
                sourceEvent.RemoveEventHandler(source, handler);
            }

            source = null;
            sourceEvent = null;
            handler = null;
        }

        private void OnSourceEvent(object sender, EventArgs eventArgs)
        {
            OnEvent(eventArgs);
        }

        private static void OnSourceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EventTriggerBase)d).Listen();
        }
    }

    /// <summary>
    /// Fires on the event named by EventName.
    /// </summary>
    public class EventTrigger : EventTriggerBase
    {
        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            "EventName", typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded", OnEventNameChanged));

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        protected override string GetEventName()
        {
            return EventName;
        }

        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EventTrigger)d).Listen();
        }
    }

    /// <summary>
    /// A collection whose items are attached to the element the collection is attached to, as
    /// they are added, and detached as they are removed.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> attached = new List<T>();
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }

            associatedObject = Attachment.Check(associatedObject, dependencyObject, typeof(DependencyObject));
            Synchronize();
        }

        public void Detach()
        {
            foreach (var item in attached)
            {
                item.Detach();
            }

            attached.Clear();
            associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (associatedObject != null)
            {
                Synchronize();
            }
        }

        private void Synchronize()
        {
            foreach (var item in attached.Except(this).ToList())
            {
                item.Detach();
                attached.Remove(item);
            }

            foreach (var item in this.Except(attached).ToList())
            {
                item.Attach(associatedObject);
                attached.Add(item);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType(), true);
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection()
        {
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }
    }

    /// <summary>
    /// The behaviors and triggers of an element, created on first use and attached to it.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(OnCollectionChanged));

        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(OnCollectionChanged));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }

            return triggers;
        }

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }

            return behaviors;
        }

        private static void OnCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as IAttachedObject)?.Detach();
            (e.NewValue as IAttachedObject)?.Attach(d);
        }
    }

    internal static class Attachment
    {
        /// <summary>
        /// An object is attached to one element at a time, and only to an element of the type it
        /// was written for.
        /// </summary>
        internal static DependencyObject Check(DependencyObject current, DependencyObject next, Type associatedType)
        {
            if (current != null)
            {
                throw new InvalidOperationException("An instance can be attached to only one element.");
            }

            if (next != null && !associatedType.IsInstanceOfType(next))
            {
                throw new InvalidOperationException($"This instance can only be attached to a {associatedType.Name}.");
            }

            return next;
        }
    }
}
