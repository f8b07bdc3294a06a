using System.Text;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Immutable supply size in millimetres. Length is null for supplies without a fixed label
    /// length; header and footer are optional margins.
    /// </summary>
    public class SupplyDimension
    {
        private decimal _width;
        private decimal? _length;
        private decimal? _header;
        private decimal? _footer;

        /// <summary>
        /// Initializes a new instance of the <see cref="SupplyDimension"/> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="length">The length.</param>
        /// <param name="header">The header.</param>
        /// <param name="footer">The footer.</param>
        public SupplyDimension(decimal width, decimal? length, decimal? header, decimal? footer)
        {
            _width = width;
            _length = length;
            _header = header;
            _footer = footer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SupplyDimension"/> class with no header or footer.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="length">The length.</param>
        public SupplyDimension(decimal width, decimal? length) : this(width, length, null, null)
        {
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public decimal Width { get { return _width; } }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public decimal? Length { get { return _length; } }

        /// <summary>
        /// Gets the header.
        /// </summary>
        /// <value>
        /// The header.
        /// </value>
        public decimal? Header { get { return _header; } }

        /// <summary>
        /// Gets the footer.
        /// </summary>
        /// <value>
        /// The footer.
        /// </value>
        public decimal? Footer { get { return _footer; } }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var builder = new StringBuilder();
            // The width is always printed; the length is appended only when known, so 50 by null
            // gives "50 mm" and 50 by 30 gives "50 mm x 30 mm".
            builder.AppendFormat("{0} mm", _width);

            if (Length.HasValue)
            {
                builder.AppendFormat(" x {0} mm", _length.Value);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as SupplyDimension;
            if (other == null)
            {
                return false;
            }

            // Header and footer take no part in equality, so two sizes that differ only in margins
            // compare equal.
            return _width == other._width && _length == other._length;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // When length is null the XOR lifts to null and the hash falls back to 0, so every
            // open-length size shares one hash bucket regardless of width. This stays consistent
            // with Equals because equal objects still hash alike.
            return (_width.GetHashCode() ^ _length?.GetHashCode()) ?? 0;
        }
    }
}
