using System;

namespace TalbeRia.Core.Diagrams.Fields
{
    /// <summary>
    /// Represents a Field that can be used to retrieve data.
    /// </summary>
    public class Field
    {
        string _name;
        object _value;
        bool _shouldSerialize;

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        /// </summary>
        /// <param name="name">The name of the intended value.</param>
        public Field(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        /// </summary>
        /// <param name="name">The name of the intended value.</param>
        /// <param name="value">The current value.</param>
        public Field(string name, object value)
            : this(name)
        {
            _value = value;
        }

        /// <summary>
        /// Occurs when the value has changed.
        /// </summary>
        public event Action<object> ValueChanged;

        /// <summary>
        /// Gets the name of the value.
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Gets a value indicating whether the item should be serialized.
        /// </summary>
        public bool ShouldSerialize
        {
            get => _shouldSerialize;
            set => _shouldSerialize = value;
        }

        /// <summary>
        /// Gets whether the value has been set.
        /// </summary>
        public bool IsSet => _value != null;

        /// <summary>
        /// Gets or sets the value for the Field.
        /// </summary>
        public object Value
        {
            get => _value;
            set
            {
                // Equals compares values, so assigning an equal value again does not raise
                // ValueChanged.
                if (Equals(value, _value))
                    return;

                _value = value;

                // Handlers receive the new value only, not the old one.
                ValueChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Returns whether the specified string is a serialized <see cref="Field"/> expression.
        /// </summary>
        /// <param name="serialized">The string to test.</param>
        public static bool IsField(string serialized) => serialized?.StartsWith("%") ?? false;

        /// <summary>
        /// Deserializes the specified string as a <see cref="Field"/> expression.
        /// </summary>
        public static Field Parse(string value) => new Field(value.Trim('%'));
    }
}
