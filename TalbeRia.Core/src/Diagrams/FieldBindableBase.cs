using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Serialization;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace TalbeRia.Core.Diagrams
{
    /// <summary>
    /// Base for designer objects whose properties can be tied to shared fields; each property name
    /// holds at most one binding, kept in a dictionary keyed by that name.
    /// </summary>
    public class FieldBindableBase : LogicBindableBaseBindableBase, IFieldBindingTarget
    {
        protected readonly IDictionary<string, FieldExpressionBase> _registeredFieldExpressions;

        /// <summary>
        /// Runs when the object joins a drawing, so bindings made earlier end up pointing at the
        /// drawing's own field objects rather than private copies.
        /// </summary>
        protected override void OnAttachedToGraph(IGraphController controller)
        {
            // Loop through all of the expressions attached to this IBindable object
            foreach (var fieldExpression in _registeredFieldExpressions.Values)
            {
                var field = controller.GetField(fieldExpression.Field.Name);
                if (field == null)
                {
                    // The drawing has no field of this name yet, so this binding's field becomes
                    // the shared one.
                    controller.RegisterField(fieldExpression.Field);
                }
                else
                {
                    // A field with the same name already exists; the binding is switched to it so
                    // all objects share one instance.
                    fieldExpression.Field = field;
                }
            }
        }

        /// <summary>
        /// Binds the specified property of this object to the specifed field
        /// </summary>
        /// <param name="property">The property to bind the field to</param>
        /// <param name="field">The field to bind with</param>
        /// <returns>A field expression</returns>
        public FieldExpressionBase BindPropertyToField(string property, Field field)
        {
            var expression = CreateFieldExpression(property, field);
            // Dictionary.Add throws if the property is already bound, so callers must clear the
            // old binding first, as SetProperty does.
            _registeredFieldExpressions.Add(property, expression);

            ((ILogicalItem)this).Graph?.RegisterField(field);

            return expression;
        }
        /// <summary>
        /// Removes the binding for the specified property name
        /// </summary>
        /// <param name="property">Property to remove binding for</param>
        /// <param name="updateExpression">Whether to update the expression before removing it</param>
        /// <returns>True if the binding was removed</returns>
        public bool ClearPropertyBinding(string property, bool updateExpression = true)
        {
            // A property with no binding returns false and changes nothing.
            if (_registeredFieldExpressions.TryGetValue(property, out FieldExpressionBase expression))
            {
                // Do we want to update the field
                if (updateExpression) expression.Field = null;

                // With updateExpression false, the removed expression keeps its field reference.
                return _registeredFieldExpressions.Remove(property);
            }
            return false;
        }
        /// <summary>
        /// Gets a property value or field object
        /// </summary>
        /// <param name="propertySelector">An expression to compile</param>
        /// <returns>An object</returns>
        public object GetPropertyValue<T>(Expression<Func<T>> propertySelector)
        {
            var propInfo = GetPropertyFromExpression(propertySelector);
            // Determine if the value we are requesting is a field
            if (_registeredFieldExpressions.TryGetValue(propInfo.Name, out FieldExpressionBase expression))
            {
                // For a bound property the Field object itself is returned, not the property's
                // stored value.
                return expression.Field;
            }
            return propInfo.GetValue(this);
        }
        /// <summary>
        /// Gets the FieldExpressionBase for the specified property
        /// </summary>
        /// <param name="property">The name of the property</param>
        /// <returns>The expression bound to this item's property</returns>
        public FieldExpressionBase GetPropertyBinding(string property)
        {
            // Returns null when the property has no binding.
            _registeredFieldExpressions.TryGetValue(property, out FieldExpressionBase expression);
            return expression;
        }
        /// <summary>
        /// Sets a property or field value
        /// </summary>
        /// <param name="propertySelector">An expression to compile that returns an object</param>
        /// <param name="value">The value to set</param>
        public void SetProperty<T>(Expression<Func<T>> propertySelector, object value)
        {
            var propInfo = GetPropertyFromExpression(propertySelector);
            // The property name found by the selector doubles as the binding key.
            SetProperty(propInfo.Name, value, v => propInfo.SetValue(this, v));
        }
        /// <summary>
        /// Sets a property or field value
        /// </summary>
        /// <param name="propertyName">The name of the property to set</param>
        /// <param name="value">The value to set</param>
        /// <param name="valueSetter">A delegate that sets the the value of the property</param>
        public void SetProperty(string propertyName, object value, Action<object> valueSetter)
        {
            // A Field value creates a binding and leaves the underlying property untouched; any
            // other value, null included, drops the binding and is written through the setter.
            if (value is Field)
            {
                // Determine if the property was already registered
                if (_registeredFieldExpressions.ContainsKey(propertyName))
                {
                    ClearPropertyBinding(propertyName, true);
                }
                // A Field subclass passes the is check, so the as cast never yields null here.
                BindPropertyToField(propertyName, value as Field);
                return;
            }

            ClearPropertyBinding(propertyName, true);
            valueSetter(value);
        }
        /// <summary>
        /// Serializes a property value and checks to see if the value should be stored as a raw value or a field expression
        /// </summary>
        /// <typeparam name="TValue">The type of the property to serialize</typeparam>
        /// <param name="name">The name of the property</param>
        /// <param name="info">The XmlSerializationInfo object to serialize to</param>
        /// <param name="isValueSet">Determines whether the value was explicitly set since object initialization</param>
        /// <param name="valueSelect">Delegate that returns the value of the property to be serialized</param>
        protected void SerializeProperty<TValue>(string name, XmlSerializationInfo info, bool isValueSet, Func<TValue> valueSelect)
        {
            // Determine if the value being read is a field
            if (_registeredFieldExpressions.TryGetValue(name, out FieldExpressionBase expression))
            {
                // A binding whose field is null or not marked ShouldSerialize falls through and is
                // saved as its plain property value.
                if (expression.Field?.ShouldSerialize ?? false)
                {
                    ((XmlSerializationInfoBase)info).AddProperty(name, expression.ToString());
                    return;
                }
            }
            // Plain values never set since construction are left out of the output entirely; a
            // saved binding is written above even while the plain value is still the default.
            if (!isValueSet) return;
            // If any of the above conditions are not met, then we simply store the normal value
            info.GetType().GetRuntimeMethod(nameof(XmlSerializationInfo.AddProperty), new[] { typeof(string), typeof(TValue) }).Invoke(info, new object[] { name, valueSelect() });
        }
        /// <summary>
        /// Deserializes a property value and checks to see if the value should be stored as a raw value or a field expression
        /// </summary>
        /// <param name="name">The name of the property</param>
        /// <param name="info">The XmlSerializationInfo object that contains the serialized properties</param>
        /// <param name="readProperty">Delegate that reads a property from the XmlSerializationInfo object</param>
        protected void DeserializeProperty(string name, XmlSerializationInfo info, Action<string> readProperty)
        {
            // A saved field reference wins over a plain value, and the binding is restored without
            // calling readProperty.
            if (info.IsFieldProperty(name))
            {
                var field = info.ReadField(name);
                BindPropertyToField(name, field);
                return;
            }
            // Properties absent from the saved data are skipped, so their current values stay as
            // they are.
            if (info.ContainsProperty(name)) readProperty(name);
        }

        /// <summary>
        /// Override to supply a different expression type for a binding.
        /// </summary>
        protected virtual FieldExpressionBase CreateFieldExpression(string property, Field field)
        {
            return new FieldExpression(field, this, property);
        }

        /// <summary>
        /// Gets the PropertyInfo instance from a method body
        /// </summary>
        /// <param name="expression">The expression to retrieve property info from</param>
        /// <returns>The property info instance that represents the property referenced</returns>
        private static PropertyInfo GetPropertyFromExpression(LambdaExpression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }
            // Only a direct member access such as () => Width is accepted; other lambda shapes,
            // fields and static properties are rejected.
            if (!(expression.Body is MemberExpression memberExpression))
            {
                throw new ArgumentException();
            }
            if (!(memberExpression.Member is PropertyInfo propInfo))
            {
                throw new ArgumentException();
            }
            // Static properties are rejected because their values are not per object.
            if (propInfo.GetMethod.IsStatic)
            {
                throw new ArgumentException();
            }

            return propInfo;
        }

        public FieldBindableBase() : base()
        {
            _registeredFieldExpressions = new Dictionary<string, FieldExpressionBase>();
        }
    }
}
