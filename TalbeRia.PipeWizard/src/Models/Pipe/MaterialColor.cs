namespace TalbeRia.PipeWizard.Models.Pipe {
    using TalbeRia.Infrastructure.Model;

    /// <summary>
    /// Represents a material color.
    /// </summary>
    public class MaterialColor {

        /// <summary>
        /// Gets the name of the color.
        /// </summary>
        public string Name { get => _name; }

        /// <summary>
        /// Gets the foreground color.
        /// </summary>
        public SupplyColor ForegroundColor { get => _foreColor; }

        /// <summary>
        /// Gets the background color.
        /// </summary>
        public SupplyColor BackgroundColor { get => _backColor; }

        /// <summary>
        /// Name is the display text; the pair below gives the text colour and the background behind
        /// it.
        /// </summary>
        private string _name;
        private SupplyColor _foreColor;
        private SupplyColor _backColor;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">The name of the material color.</param>
        /// <param name="foreColor">The foreground color.</param>
        /// <param name="backColor">The background color.</param>
        public MaterialColor(string name, SupplyColor foreColor, SupplyColor backColor) {
            // Colours are kept as given, with no check that foreground and background differ or
            // are non-null.
            _name = name;
            _foreColor = foreColor;
            _backColor = backColor;
        }
    }
}
