using System.Windows.Media;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// A supply colour is identified by its ID alone; name, colour value and graphic are carried
    /// data only.
    /// </summary>
    public class SupplyColor
    {
        private int _id;
        private int? _graphicID;
        private string _name;
        private Color _color;

        /// <summary>
        /// Initializes a new instance of the <see cref="SupplyColor"/> class.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <param name="name">The name.</param>
        public SupplyColor(int id, string name, Color color, int? graphicID)
        {
            _id = id;
            _name = name;
            _color = color;
            _graphicID = graphicID;
        }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        public int ID { get { return _id; } }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get { return _name; } }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public Color Color { get { return _color; } }

        /// <summary>
        /// Gets the graphic ID.
        /// </summary>
        /// <value>
        /// The graphic ID.
        /// </value>
        public int? GraphicID { get { return _graphicID; } }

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

            var other = obj as SupplyColor;
            if (other == null)
            {
                return false;
            }

            // Only the ID is compared, so two instances with the same ID but different names or
            // colours are treated as the same entry in sets and lookups.
            return _id == other._id;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same single field that Equals compares, keeping the two consistent.
            return _id.GetHashCode();
        }
    }
}
