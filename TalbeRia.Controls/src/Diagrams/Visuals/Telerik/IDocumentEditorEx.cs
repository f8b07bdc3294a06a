using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik
{
    /// <summary>
    /// Defines a set of new methods and properties that compliment and <see cref="global::Telerik.Windows.Documents.UI.RadDocumentEditor">RadDocumentEditor</see> object.
    /// </summary>
    public interface IDocumentEditorEx 
    {
        /// <summary>
        /// Changes the FontFamily of the selected element.
        /// </summary>
        void ChangeFontFamily(FontFamily fontFamily);

        /// <summary>
        /// Changes the Font of the selected element.
        /// </summary>
        /// <param name="fontSize">Size of the font.</param>
        void ChangeFontSize(double fontSize);

        /// <summary>
        /// runs the equivalent of the Telerik change formatting 'RadDocumentEditorCommands.ChangeForeColor' but without the UI colorpicker window displayed
        /// </summary>
        /// <param name="color">The color.</param>
        void ChangeForeColor(Color color);

        /// <summary>
        /// Increments the size of the font.
        /// </summary>
        void IncrementFontSize();

        /// <summary>
        /// Decrements the size of the font.
        /// </summary>
        void DecrementFontSize();

        /// <summary>
        /// Changes the paragraph text alignment.
        /// </summary>
        /// <param name="alignment">text alignment.</param>
        void ChangeParagraphTextAlignment(RadTextAlignment alignment);

        /// <summary>
        /// Changes the paragraph line spacing - voice: paragraph spacing - type = 'Fixed' vs 'Atleast' - 1 ln vs 1,5 ln vs. 2 ln.
        /// </summary>
        /// <param name="lineSpacing">The line spacing.</param>
        /// <param name="lineSpacingType">Type of the line spacing.</param>
        void ChangeParagraphLineSpacing(double lineSpacing, LineSpacingType lineSpacingType);

        /// <summary>
        /// Toggles the bold.
        /// </summary>
        void ToggleBold();
        /// <summary>
        /// Toggles the italic.
        /// </summary>
        void ToggleItalic();
        /// <summary>
        /// Toggles the underline.
        /// </summary>
        void ToggleUnderline();
        /// <summary>
        /// Toggles the strikethrough.
        /// </summary>
        void ToggleStrikethrough();
        /// <summary>
        /// Toggles the subscript.
        /// </summary>
        void ToggleSubscript();
        /// <summary>
        /// Toggles the superscript.
        /// </summary>
        void ToggleSuperscript();
        
    }
}
