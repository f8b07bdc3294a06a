namespace TalbeRia.App.EditModule
{
    /// <summary>
    /// The history categories of the editor. Each is also the kind its entries are rebuilt as, so
    /// an entry stored without a type is still rebuilt from the category it was stored under.
    /// </summary>
    public static class SerializationCategories
    {
        /// <summary>
        /// Pictures opened from files, SVG files among them.
        /// </summary>
        public const string Images = LabelConsts.Image;

        /// <summary>
        /// Symbols from the symbol libraries; a symbol re-inserted from the history is stored here
        /// again under the kind it was rebuilt as.
        /// </summary>
        public const string Symbols = LabelConsts.PlainText;

        /// <summary>
        /// The type of a new symbol entry, whatever category it is stored under.
        /// </summary>
        public const string Default = LabelConsts.PlainText;
    }
}
