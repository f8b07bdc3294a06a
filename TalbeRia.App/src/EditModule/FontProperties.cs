namespace TalbeRia.App.EditModule
{
    /// <summary>
    /// Names of the text properties of new items, as the items expose them and as their field
    /// bindings find them.
    /// </summary>
    public static class FontProperties
    {
        /// <summary>
        /// The font of a barcode's human-readable text.
        /// </summary>
        public const string FontFamily = "FontFamily";

        /// <summary>
        /// The colour a barcode is drawn in.
        /// </summary>
        public const string FontColor = "Foreground";

        /// <summary>
        /// The colour of a paragraph's text.
        /// </summary>
        public const string FontName = "TextColor";
    }
}
