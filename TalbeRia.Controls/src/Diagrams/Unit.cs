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
        /// The names the application's settings give the inch and the metric display.
        /// </summary>
        Imperial = Inches,
        Millimeter = Centimeters
    }
}
