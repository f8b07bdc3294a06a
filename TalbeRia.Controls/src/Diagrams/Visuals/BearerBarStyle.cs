namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// Enumerates the supported bearer bar styles of a bar code.
    /// </summary>
    public enum BearerBarStyle
    {
        /// <summary>
        /// no bearer bar is rendered.
        /// </summary>
        None,
        /// <summary>
        /// a frame is rendered around the barcode.
        /// </summary>
        Frame,
        /// <summary>
        /// horizontal rules are rendered above and below the barcode.
        /// </summary>
        HorizontalRules
    }
}
