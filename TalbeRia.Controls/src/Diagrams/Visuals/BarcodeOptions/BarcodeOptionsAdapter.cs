/*
 * Serves as the base for barcode option objects. It finds the properties marked as exposed, reads
 * their values by name through reflection and dispatches commands to handlers that subclasses
 * register. The handler table is built once in the constructor by calling the virtual
 * AddCommandHandlers, and ExecuteCommand looks commands up there. Serialize and Deserialize do
 * nothing at this level; subclasses override them and use SerializeProperty and
 * DeserializeProperty to write only set values and read only present ones.
 */
using TalbeRia.Core;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace TalbeRia.Controls.Diagrams.Visuals.BarcodeOptions
{
    public class BarcodeOptionsAdapter : BindableBase, IBarcodeOptions, ICommandExecutor
    {
        /// <summary>
        /// This set is filled on the first access to AvailableProperties and then reused for the
        /// object's lifetime.
        /// </summary>
        private ISet<string> _availableProperties;
        private IDictionary<ICommand, Action<object, ICommandAggregator>> _commandHandlers;

        public BarcodeOptionsAdapter()
        {
            // This virtual call runs from the constructor, so overrides execute before any derived
            // constructor body. They must not depend on fields that body sets, though lambdas that
            // read state later are unaffected.
            InitializeCommandHandlers();
        }

        #region Public properties

        public ISet<string> AvailableProperties
        {
            get
            {
                if (_availableProperties == null)
                {
                    _availableProperties = GetAvailableProperties();
                }

                return _availableProperties;
            }
        }

        public string ElementName
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Public methods

        public virtual void Serialize(XmlSerializationInfo info)
        {
        }

        public virtual void Deserialize(TacSerializationInfo info)
        {
        }

        public virtual void Deserialize(XmlSerializationInfo info)
        {
        }

        public virtual object GetPropertyValue(string propertyName)
        {
            // The property is resolved on the runtime type by name. An unknown name returns null
            // instead of throwing, so null can mean either a missing property or a null value.
            PropertyInfo propertyInfo = GetType().GetRuntimeProperty(propertyName);

            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(this);
            }

            return null;
        }

        #endregion

        #region Protected methods

        protected virtual ISet<string> GetAvailableProperties()
        {
            // The lookup includes inherited properties, so exposed properties declared in base
            // classes are listed too.
            IEnumerable<PropertyInfo> properties = GetType().GetRuntimeProperties()
                .Where(p => p.GetCustomAttribute<ExposedPropertyAttribute>() != null);

            return new HashSet<string>(properties.Select(p => p.Name));
        }

        /// <summary>
        /// The AddProperty overload is found by reflection using TValue. If no overload matches,
        /// the lookup returns null and the call throws. valueSelect runs only when isValueSet is
        /// true.
        /// </summary>
        protected void SerializeProperty<TValue>(string name, XmlSerializationInfo info, bool isValueSet, Func<TValue> valueSelect)
        {
            if (isValueSet)
            {
                info.GetType()
                    .GetRuntimeMethod("AddProperty", new Type[] { typeof(string), typeof(TValue) })
                    .Invoke(info, new object[] { name, valueSelect() });
            }
        }

        protected void DeserializeProperty(string name, XmlSerializationInfo info, Action<string> readProperty)
        {
            // An absent name leaves the current value untouched and never invokes readProperty.
            if (info.ContainsProperty(name))
            {
                readProperty(name);
            }
        }

        #endregion

        #region ICommandExecutor implementation

        public void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
        {
            Action<object, ICommandAggregator> handler;
            // Commands with no registered handler are ignored without error.
            if (_commandHandlers.TryGetValue(command, out handler))
            {
                handler(parameter, aggregator);
            }
        }

        protected virtual void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
        {
        }

        #endregion

        #region Private methods

        private void InitializeCommandHandlers()
        {
            // Each instance gets its own table because the handlers capture that instance.
            _commandHandlers = new Dictionary<ICommand, Action<object, ICommandAggregator>>();
            AddCommandHandlers(_commandHandlers);
        }

        #endregion
    }
}
