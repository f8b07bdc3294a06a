using System;
using System.Reflection;

namespace TalbeRia.Core.Diagrams.Fields
{
    /// <summary>
    /// Represents an expression that handles a <see cref="Field"/> value.
    /// </summary>
    public abstract class FieldExpressionBase
    {
        Field _field;
        object _target;
        string _propertyName;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldExpressionBase"/> class.
        /// </summary>
        /// <param name="field">The field containing the value.</param>
        /// <param name="target">The target of the property that should be set to the value of the <see cref="Field"/>.</param>
        /// <param name="propertyName">The name of the property.</param>
        public FieldExpressionBase(Field field, object target, string propertyName)
        {
            _target = target;
            _propertyName = propertyName;

            // The handler is attached here, but the value is not pushed yet because derived
            // classes still need to finish their own setup; each derived constructor pushes it
            // itself.
            _field = field;
            UpdateEventHandler(null, _field);
        }

        /// <summary>
        /// Gets or sets the field associated with the value.
        /// </summary>
        public Field Field
        {
            get => _field;
            set
            {
                // Only reference identity counts here; assigning the same instance skips both the
                // resubscription and the push.
                if (ReferenceEquals(_field, value))
                    return;

                var oldField = _field;
                _field = value;

                UpdateEventHandler(oldField, _field);

                // Swapping fields pushes the new field's value at once, and a null field pushes
                // null.
                SendFieldValueToTarget();
            }
        }

        /// <summary>
        /// Gets the target of the property targeted by this expression.
        /// </summary>
        public object Target => _target;

        /// <summary>
        /// Gets the name of the property targeted by this expression.
        /// </summary>
        public string PropertyName => _propertyName;

        private void _OnFieldValueChanged(object obj) => SendFieldValueToTarget();

        /// <summary>
        /// Detaching from the old field before attaching to the new one stops a replaced field from
        /// still updating the target.
        /// </summary>
        private void UpdateEventHandler(Field oldValue, Field newValue)
        {
            if (oldValue != null)
                oldValue.ValueChanged -= _OnFieldValueChanged;

            if (newValue != null)
                newValue.ValueChanged += _OnFieldValueChanged;
        }

        /// <summary>
        /// Sends the field value to the target property.
        /// </summary>
        protected abstract void SendFieldValueToTarget();

        /// <summary>
        /// Returns the name of the field.
        /// </summary>
        public override string ToString() => $"%{Field?.Name}";
    }

    /// <summary>
    /// Represents an expression that passes a <see cref="Field"/> value to a callback.
    /// </summary>
    public class CallbackFieldExpression : FieldExpressionBase
    {
        readonly Action<object> _callback;

        /// <summary>
        /// Initializes a new instance of the <see cref="CallbackFieldExpression"/> class.
        /// </summary>
        /// <param name="field">The field containing the value.</param>
        /// <param name="target">The target of the property that should be set to the value of the <see cref="Field"/>.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="callback">The callback that receives the field value.</param>
        public CallbackFieldExpression(Field field, object target, string propertyName, Action<object> callback)
            : base(field, target, propertyName)
        {
            _callback = callback;
            // This first push runs only after the callback is stored, because the base constructor
            // runs before this body.
            SendFieldValueToTarget();
        }

        /// <summary>
        /// Sends the field value to the target property.
        /// </summary>
        protected override void SendFieldValueToTarget() => _callback.Invoke(Field?.Value);
    }

    /// <summary>
    /// Represents an expression that handles a <see cref="Field"/> value.
    /// </summary>
    public class FieldExpression : FieldExpressionBase
    {
        PropertyInfo _info;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldExpression"/> class.
        /// </summary>
        /// <param name="field">The field containing the value.</param>
        /// <param name="target">The target of the property that should be set to the value of the <see cref="Field"/>.</param>
        /// <param name="propertyName">The name of the property.</param>
        public FieldExpression(Field field, object target, string propertyName)
            : base(field, target, propertyName)
        {
            // The property is looked up once by name on the target's runtime type; if it is not
            // found, pushes are silently skipped.
            _info = Target.GetType().GetRuntimeProperty(PropertyName);

            SendFieldValueToTarget();
        }

        /// <summary>
        /// Sends the field value to the target property.
        /// </summary>
        protected override void SendFieldValueToTarget()
        {
            if (_info == null)
                return;

            // The value is assigned as it is, with no conversion, so its type must match the
            // property or SetValue throws.
            _info.SetValue(Target, Field?.Value);
        }
    }
}
