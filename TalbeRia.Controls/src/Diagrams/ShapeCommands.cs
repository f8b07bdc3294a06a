/*
 * Declares WPF routed commands for shape actions: converting text items, wrapping text width,
 * toggling edit mode, text display and the checksum settings, and changing checksum position and
 * distance, bearer bars and module width. Each command is created once in the static constructor
 * and carries no behaviour. Handlers are supplied by whichever elements register a CommandBinding
 * for it, and execution routes through the element tree until one handles it.
 */
namespace TalbeRia.Controls.Diagrams
{
    using System.Windows.Input;

    /// <summary>
    /// Unlike EditingCommands, this class is not static, so it can be instantiated or derived from.
    /// It still has no instance members, and every command field is shared.
    /// </summary>
    public class ShapeCommands
    {
        public static readonly RoutedUICommand ConvertToParagraphCommand;
        public static readonly RoutedUICommand ConvertToScalableCommand;
        public static readonly RoutedUICommand WrapTextWidthCommand;
        public static readonly RoutedUICommand ToggleEditModeCommand;
        public static readonly RoutedUICommand ToggleShowTextCommand;
        public static readonly RoutedUICommand ToggleRenderChecksumCommand;
        public static readonly RoutedUICommand ToggleShowChecksumCommand;
        public static readonly RoutedUICommand ToggleKeepTextAspectRatioCommand;
        public static readonly RoutedUICommand ChangeChecksumPositionCommand;
        public static readonly RoutedUICommand ChangeChecksumDistanceCommand;
        public static readonly RoutedUICommand ChangeBearerBarsCommand;
        public static readonly RoutedUICommand ChangeBearerBarWidthCommand;
        public static readonly RoutedUICommand ChangeModuleWidthCommand;

        /// <summary>
        /// Each command gets a display text, its own field name as its Name via nameof, and
        /// ShapeCommands as owner type. A command with the same name declared in another class is
        /// still a distinct object that needs its own binding. A MenuItem with no Header uses the
        /// command's Text.
        /// </summary>
        static ShapeCommands()
        {
            ConvertToParagraphCommand = new RoutedUICommand("ConvertToParagraph", nameof(ConvertToParagraphCommand), typeof(ShapeCommands));
            ConvertToScalableCommand = new RoutedUICommand("ConvertToScalable", nameof(ConvertToScalableCommand), typeof(ShapeCommands));
            WrapTextWidthCommand = new RoutedUICommand("WrapTextWidth", nameof(WrapTextWidthCommand), typeof(ShapeCommands));
            ToggleEditModeCommand = new RoutedUICommand("ToggleEditMode", nameof(ToggleEditModeCommand), typeof(ShapeCommands));
            ToggleShowTextCommand = new RoutedUICommand("ToggleShowText", nameof(ToggleShowTextCommand), typeof(ShapeCommands));
            ToggleRenderChecksumCommand = new RoutedUICommand("ToggleRenderChecksum", nameof(ToggleRenderChecksumCommand), typeof(ShapeCommands));
            ToggleShowChecksumCommand = new RoutedUICommand("ToggleShowChecksum", nameof(ToggleShowChecksumCommand), typeof(ShapeCommands));
            ToggleKeepTextAspectRatioCommand = new RoutedUICommand("ToggleKeepTextAspectRatioCommand", nameof(ToggleKeepTextAspectRatioCommand), typeof(ShapeCommands));
            ChangeChecksumPositionCommand = new RoutedUICommand("ChangeChecksumPosition", nameof(ChangeChecksumPositionCommand), typeof(ShapeCommands));
            ChangeChecksumDistanceCommand = new RoutedUICommand("ChangeChecksumDistance", nameof(ChangeChecksumDistanceCommand), typeof(ShapeCommands));
            ChangeBearerBarsCommand = new RoutedUICommand("ChangeBearerBars", nameof(ChangeBearerBarsCommand), typeof(ShapeCommands));
            ChangeBearerBarWidthCommand = new RoutedUICommand("ChangeBearerBarWidth", nameof(ChangeBearerBarWidthCommand), typeof(ShapeCommands));
            ChangeModuleWidthCommand = new RoutedUICommand("ChangeModuleWidth", nameof(ChangeModuleWidthCommand), typeof(ShapeCommands));
        }
    }
}
