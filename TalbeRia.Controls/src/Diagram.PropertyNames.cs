namespace TalbeRia.Controls
{
    /// <summary>
    /// The names under which the selected items expose the properties that the editing commands
    /// change; a command can run when the selection exposes its property.
    /// </summary>
    public partial class Diagram
    {
        private const string PropertyNameSubscript = "IsSubscript";
        private const string PropertyNameUnderline = "IsUnderline";
        private const string PropertyNameBold = "IsBold";
        private const string PropertyNameFontFamily = "FontFamily";
        private const string PropertyNameFontSize = "FontSize";
        private const string PropertyNameItalic = "IsItalic";
        private const string PropertyNameLineSpacing = "LineSpacing";
        private const string PropertyNameTextColor = "TextColor";
        private const string PropertyNameSuperscript = "IsSuperScript";
        private const string PropertyNameStriketrough = "IsStriketrough";
        private const string PropertyNameTextDirection = "IsTextHorizontal";
        private const string PropertyNameLeftAlign = "TextAlignment";
        private const string PropertyNameBorderColor = "BorderColor";
        private const string PropertyNameBorderThickness = "BorderThickness";
        private const string PropertyNameBackground = "Background";
        private const string PropertyNameRenderChecksum = "RenderChecksum";
        private const string PropertyNameDisplayChecksum = "ShowChecksum";
        private const string PropertyNameDisplayText = "ShowText";
        private const string PropertyNameKeepTextAtCenter = "KeepTextAspectRatio";
        private const string PropertyNameChecksumToTextDistance = "ChecksumDistance";
        private const string PropertyNameChecksumMapMode = "ChecksumPosition";
        private const string PropertyNameBearerBars = "BearerBars";
        private const string PropertyNameBearerBarWidth = "BearerBarWidth";
        private const string PropertyNameModuleWidth = "ModuleWidth";
    }
}
