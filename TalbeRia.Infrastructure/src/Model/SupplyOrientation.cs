using System.Printing;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Pairs a stored orientation ID with its WPF print orientation value.
    /// </summary>
    public class SupplyOrientation
    {
        private int _id;
        private PageOrientation _orientation;

        /// <summary>
        /// Initializes a new instance of the <see cref="SupplyOrientation"/> class.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <param name="orientation">The orientation.</param>
        public SupplyOrientation(int id, PageOrientation orientation)
        {
            _id = id;
            _orientation = orientation;
        }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        public int ID { get { return _id; } }

        /// <summary>
        /// Gets the orientation.
        /// </summary>
        /// <value>
        /// The orientation.
        /// </value>
        public PageOrientation Orientation { get { return _orientation; } }
    }
}
