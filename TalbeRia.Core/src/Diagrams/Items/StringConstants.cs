namespace TalbeRia.Core.Diagrams.Items
{
    /// <summary>
    /// Names and separators shared by the symbol item and the barcode sources.
    /// </summary>
    public static class StringConstants
    {
        /// <summary>
        /// The XML element of a symbol item, as XmlDiagramItemFactory reads it.
        /// </summary>
        public const string ElementName = "Symbol";

        /// <summary>
        /// A property name, so a field binding finds the property by it.
        /// </summary>
        public const string SvgSymbol = "SvgSymbol";

        public const string ForegroundColor = "ForegroundColor";

        /// <summary>
        /// Separates the values of a collection source in its XML content; XML keeps a line feed
        /// as it is.
        /// </summary>
        public const string ContentSeparator = "\n";
    }
}
