namespace TalbeRia.App.EditModule
{
    /// <summary>
    /// The kinds of item a stored history entry can be rebuilt as; TimestampItemFactory picks its
    /// builder by these names.
    /// </summary>
    public static class LabelConsts
    {
        public const string Barcode = "Barcode";

        public const string Image = "Image";

        public const string FormattedText = "FormattedText";

        public const string PlainText = "PlainText";
    }
}
