// Stand-in for Telerik UI for WPF: the editor of a rich text box's document
// (Telerik.Windows.Documents.Model.IDocumentEditor), as RadRichTextBox.ActiveDocumentEditor
// gives it. Each call changes the selected text (or the text at the caret) as one undoable
// change of the document's history.
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;

namespace Telerik.Windows.Documents.Model
{
	public interface IDocumentEditor
	{
		void ChangeFontFamily(FontFamily fontFamily);

		void ChangeFontSize(double fontSize);

		void ChangeForeColor(Color color);

		void IncrementFontSize();

		void DecrementFontSize();

		void ChangeParagraphTextAlignment(RadTextAlignment alignment);

		void ChangeParagraphLineSpacing(double lineSpacing, LineSpacingType lineSpacingType);

		void ToggleBold();

		void ToggleItalic();

		void ToggleStrikethrough();
	}
}
