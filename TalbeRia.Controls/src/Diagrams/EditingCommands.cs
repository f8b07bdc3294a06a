/*
 * Declares a fixed set of WPF routed commands for editing text and item appearance, each built
 * once when the class is first used. The commands hold no logic of their own. An element that
 * handles one adds a CommandBinding, and executing the command raises routed events that travel
 * through the element tree until a binding handles them.
 */
namespace TalbeRia.Controls.Diagrams
{
    using System.Windows.Input;

    public static class EditingCommands
    {
        /// <summary>
        /// The static constructor finishes before any of these fields can be read, so callers never
        /// see them unset.
        /// </summary>
        public static readonly RoutedUICommand InvertColorsCommand;
        public static readonly RoutedUICommand ToggleStriketroughCommand;
        public static readonly RoutedUICommand ToggleTextDirectionCommand;
        public static readonly RoutedUICommand ChangeBorderThicknessCommand;
        public static readonly RoutedUICommand ChangeBorderColorCommand;
        public static readonly RoutedUICommand ChangeBackgroundCommand;
        public static readonly RoutedUICommand ChangeFontSizeCommand;
        public static readonly RoutedUICommand ChangeFontFamilyCommand;
        public static readonly RoutedUICommand ChangeTextColorCommand;
        public static readonly RoutedUICommand ChangeLineSpacingCommand;
        public static readonly RoutedUICommand DuplicateTextCommand;

        /// <summary>
        /// Each command gets a display text, its own field name as its Name via nameof, and this
        /// class as owner type. Renaming a field therefore also changes that command's Name. A
        /// MenuItem bound to one of these commands shows the Text as its header when it has no
        /// Header of its own.
        /// </summary>
        static EditingCommands()
        {
            InvertColorsCommand = new RoutedUICommand("InvertColors", nameof(InvertColorsCommand), typeof(EditingCommands));
            ToggleStriketroughCommand = new RoutedUICommand("ToggleStriketrough", nameof(ToggleStriketroughCommand), typeof(EditingCommands));
            ToggleTextDirectionCommand = new RoutedUICommand("ToggleTextDirection", nameof(ToggleTextDirectionCommand), typeof(EditingCommands));
            ChangeBorderThicknessCommand = new RoutedUICommand("ChangeBorderThickness", nameof(ChangeBorderThicknessCommand), typeof(EditingCommands));
            ChangeBorderColorCommand = new RoutedUICommand("ChangeBorderColor", nameof(ChangeBorderColorCommand), typeof(EditingCommands));
            ChangeBackgroundCommand = new RoutedUICommand("ChangeBackground", nameof(ChangeBackgroundCommand), typeof(EditingCommands));
            ChangeFontSizeCommand = new RoutedUICommand("ChangeFontSize", nameof(ChangeFontSizeCommand), typeof(EditingCommands));
            ChangeFontFamilyCommand = new RoutedUICommand("ChangeFontFamily", nameof(ChangeFontFamilyCommand), typeof(EditingCommands));
            ChangeTextColorCommand = new RoutedUICommand("ChangeTextColor", nameof(ChangeTextColorCommand), typeof(EditingCommands));
            ChangeLineSpacingCommand = new RoutedUICommand("ChangeLineSpacing", nameof(ChangeLineSpacingCommand), typeof(EditingCommands));
            DuplicateTextCommand = new RoutedUICommand("DuplicateText", nameof(DuplicateTextCommand), typeof(EditingCommands));
        }
    }
}
