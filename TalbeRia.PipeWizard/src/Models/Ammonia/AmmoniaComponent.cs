namespace TalbeRia.PipeWizard.Models.Ammonia {
    using TalbeRia.PipeWizard.Properties;

    /// <summary>
    /// Describes a component.
    /// </summary>
    public class AmmoniaComponent {

        /// <summary>
        /// Gets the component name.
        /// </summary>
        public string Name { get => _name; }

        /// <summary>
        /// Gets the component abbreviation.
        /// </summary>
        public string Abbreviation { get => _abbreviation; }

        /// <summary>
        /// Gets the component physical state.
        /// </summary>
        public PhysicalState PhysicalState { get => _physicalState; }

        /// <summary>
        /// Gets the component pressure.
        /// </summary>
        public PressureLevel Pressure { get => _pressure; }

        /// <summary>
        /// Each field is assigned once in the constructor and exposed read-only.
        /// </summary>
        private string _name;
        private string _abbreviation;
        private PhysicalState _physicalState;
        private PressureLevel _pressure;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">The component name.</param>
        /// <param name="abbreviation">The component abbreviation.</param>
        /// <param name="physicalState">The component physical state.</param>
        /// <param name="pressure">The component pressure.</param>
        public AmmoniaComponent( string name, string abbreviation, PhysicalState physicalState, PressureLevel pressure ) {
            // Name and abbreviation are stored as given; nothing ties the abbreviation to the name
            // or checks for empty text.
            _name = name;
            _abbreviation = abbreviation;
            _physicalState = physicalState;
            // State and pressure together place the component, so both must be given for every
            // entry.
            _pressure = pressure;
        }
    }
}
