namespace TalbeRia.Core.Diagrams.Documents
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents a line spacing value.
    /// </summary>
    public class LineSpacing
    {
        private float value;
        private bool absolute;

        /// <summary>
        /// Initializes a new instance of the <see cref="LineSpacing"/> class.
        /// </summary>
        /// <param name="value">The spacing value.</param>
        /// <param name="isAbsolute">Indicates if this spacing value is absolute.</param>
        public LineSpacing(float value, bool isAbsolute)
        {
            this.value = value;
            this.absolute = isAbsolute;
        }

        /// <summary>
        /// Gets or sets the spacing value.
        /// </summary>
        public float Value
        {
            get => this.value;
            set => this.value = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is absolute.
        /// </summary>
        public bool IsAbsolute
        {
            get => this.absolute;
            set => this.absolute = value;
        }

        /// <summary>
        /// Parses a string representation of an <see cref="LineSpacing"/>.
        /// </summary>
        /// <param name="text">The string to be parsed.</param>
        /// <returns>
        /// A new instance of the <see cref="LineSpacing"/> class.
        /// </returns>
        public static LineSpacing Parse(string text)
        {
            // Group 1 is the number before the optional "p". When the whole text does not match,
            // the group value is empty and float.Parse throws a FormatException.
            var valueText = Regex.Match(text, @"^(-?[\d.]+)p?$").Groups[1].Value;
            // A trailing "p" marks an absolute spacing value, matching the suffix written by
            // ToString.
            var absolute = text.EndsWith("p");
            // InvariantCulture makes parsing use "." as the decimal separator whatever the
            // machine's locale, matching how ToString writes the value.
            return new LineSpacing(float.Parse(valueText, CultureInfo.InvariantCulture), absolute);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var result = new StringBuilder();
            // Invariant formatting keeps the saved text readable on every locale. For example, 1.5
            // absolute is written as "1.5p", and 2 relative as "2".
            result.Append(this.Value.ToString(CultureInfo.InvariantCulture));
            if (this.IsAbsolute)
            {
                result.Append("p");
            }

            return result.ToString();
        }
    }
}
