namespace TalbeRia.Controls.Diagrams
{
    /// <summary>
    /// Measurement units for sizes and positions on the label.
    /// </summary>
    public enum Unit
    {
        Pixels,
        Inches,
        Mils,
        Centimeters,

        /// <summary>
        /// The imperial unit shown to the user: inches.
        /// </summary>
        Imperial = Inches
    }
}
