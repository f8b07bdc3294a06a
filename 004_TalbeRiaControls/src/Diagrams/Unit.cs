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
        Imperial,
        Millimeter
    }
}
