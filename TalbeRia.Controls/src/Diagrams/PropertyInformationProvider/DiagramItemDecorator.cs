/*
 * Wraps a diagram item as a dynamic object whose members are the property names the item reports
 * as available, so bindings can read them by name. Reads go through TryGetMember, which asks the
 * item for a value once per name and caches it. The item's PropertyChanged events drop the cached
 * entry and are raised again from the wrapper, so bound views read the fresh value. The event
 * accessors update the handler list with a compare-and-swap loop rather than a lock.
 */
namespace TalbeRia.Controls.Diagrams.PropertyInformationProvider
{
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class DiagramItemDecorator : DynamicObject, INotifyPropertyChanged
    {
        private IDiagramItem _diagramItem;
        /// <summary>
        /// Maps a member name to the last value read. It also stores null for names the item does
        /// not list; those entries are cleared only by an all-properties notification.
        /// </summary>
        private Dictionary<string, object> _propertyCache;
        private PropertyChangedEventHandler _propertyChangedEventHandler;

        /// <summary>
        /// The item must implement INotifyPropertyChanged and IPropertyInformationProvider, or the
        /// casts here and in the other members throw InvalidCastException. The subscription also
        /// makes the item hold a reference to this decorator.
        /// </summary>
        public DiagramItemDecorator(IDiagramItem item)
        {
            _diagramItem = item;
            ((INotifyPropertyChanged)_diagramItem).PropertyChanged += OnPropertyChanged;
            _propertyCache = new Dictionary<string, object>();
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Combines the new handler with a snapshot and stores the result only if the field
                // still holds that snapshot. If another thread changed the field, CompareExchange
                // returns the newer value and the loop retries with it, so no concurrent
                // subscription is lost.
                var original = _propertyChangedEventHandler;

                var handlerAssumption = original;
                var newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(handlerAssumption, value);
                var result = System.Threading.Interlocked.CompareExchange(ref _propertyChangedEventHandler, newHandler, handlerAssumption);

                while (!ReferenceEquals(result, handlerAssumption))
                {
                    handlerAssumption = result;
                    newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(handlerAssumption, value);
                    result = System.Threading.Interlocked.CompareExchange(ref _propertyChangedEventHandler, newHandler, handlerAssumption);
                }
            }

            remove
            {
                // Runs the same retry loop but removes the handler. Delegate.Remove yields null
                // once the last handler is gone, which the ?.Invoke calls tolerate.
                var original = _propertyChangedEventHandler;

                var handlerAssumption = original;
                var newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(handlerAssumption, value);
                var result = System.Threading.Interlocked.CompareExchange(ref _propertyChangedEventHandler, newHandler, handlerAssumption);

                while (!ReferenceEquals(result, handlerAssumption))
                {
                    handlerAssumption = result;
                    newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(handlerAssumption, value);
                    result = System.Threading.Interlocked.CompareExchange(ref _propertyChangedEventHandler, newHandler, handlerAssumption);
                }
            }
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return ((IPropertyInformationProvider)_diagramItem).AvailableProperties;
        }

        /// <summary>
        /// Always returns true, so a dynamic read of any name yields a value (null for unlisted
        /// names) instead of a binder error. For example, reading Width twice calls
        /// GetPropertyValue only once.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (!_propertyCache.TryGetValue(binder.Name, out result))
            {
                if (!((IPropertyInformationProvider)_diagramItem).AvailableProperties.Contains(binder.Name))
                {
                    result = null;
                }
                else
                {
                    result = ((IPropertyInformationProvider)_diagramItem).GetPropertyValue(binder.Name);
                }

                _propertyCache.Add(binder.Name, result);
            }

            return true;
        }

        /// <summary>
        /// For a listed name, it drops that cached value and forwards the event. A null or empty
        /// name means all properties changed, so it clears the whole cache and raises the event
        /// with an empty name. Any other name is ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.GetDynamicMemberNames().Contains(e.PropertyName))
            {
                if (_propertyCache.ContainsKey(e.PropertyName))
                {
                    _propertyCache.Remove(e.PropertyName);
                }

                // The cache entry is removed before the event is raised, so handlers that read the
                // property in response get a fresh value through TryGetMember.
                _propertyChangedEventHandler?.Invoke(this, new PropertyChangedEventArgs(e.PropertyName));
            }
            else if (string.IsNullOrEmpty(e.PropertyName))
            {
                _propertyCache.Clear();
                _propertyChangedEventHandler?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
