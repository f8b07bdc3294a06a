// Stand-in for Telerik UI for WPF: StyleUIHelper (Telerik.Windows.Controls.RichTextBoxUI), which
// reads the formatting in force where the rich text box's selection is (or at the caret). A
// value is null when the selected text does not share it, or when the box has no document.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using BaselineAlignment = Telerik.Windows.Documents.Model.BaselineAlignment;

namespace Telerik.Windows.Controls.RichTextBoxUI
{
	public class StyleUIHelper
	{
		private readonly RadRichTextBox _owner;

		public StyleUIHelper(RadRichTextBox owner)
		{
			_owner = owner;
		}

		public FontWeight? GetFontWeightOfSpanStyle()
		{
			return (FontWeight?) Common(s => s.FontWeight);
		}

		public FontStyle? GetFontStyleOfSpanStyle()
		{
			return (FontStyle?) Common(s => s.FontStyle);
		}

		public bool? GetUnderline()
		{
			var decoration = GetUnderlineDecoration();
			return decoration != null ? decoration != UnderlineTypes.None : (bool?) null;
		}

		public IUnderlineUIDecorationProvider GetUnderlineDecoration()
		{
			return (IUnderlineUIDecorationProvider) Common(s => s.UnderlineDecoration);
		}

		public bool? GetStrikeThroughOfSpanStyle()
		{
			return (bool?) Common(s => s.Strikethrough);
		}

		public BaselineAlignment? GetBaselineAlignment()
		{
			return (BaselineAlignment?) Common(s => s.BaselineAlignment);
		}

		public double? GetFontSizeOfSpanStyle()
		{
			return (double?) Common(s => s.FontSize);
		}

		public FontFamily GetFontFamilyOfSpanStyle()
		{
			return (FontFamily) Common(s => s.FontFamily);
		}

		public Color? GetForeColorOfSpanStyle()
		{
			return (Color?) Common(s => s.ForeColor);
		}

		public double? GetLineSpacingOfParagraphStyle()
		{
			return (double?) CommonOfParagraphs(p => p.LineSpacing);
		}

		public LineSpacingType? GetLineSpacingTypeOfParagraphStyle()
		{
			return (LineSpacingType?) CommonOfParagraphs(p => p.LineSpacingType);
		}

		private object Common(Func<SpanProperties, object> value)
		{
			if (_owner.Document == null)
				return null;

			return Single(DocumentEditor.GetSpanTargets(_owner.Document).Select(t => value(new SpanProperties(t))));
		}

		private object CommonOfParagraphs(Func<ParagraphProperties, object> value)
		{
			if (_owner.Document == null)
				return null;

			var pieces = _owner.Document.Selection.GetTargetPieces();
			return Single(DocumentEditor.GetParagraphTargets(pieces).Select(t => value(new ParagraphProperties(t))));
		}

		private static object Single(System.Collections.Generic.IEnumerable<object> values)
		{
			var distinct = values.Distinct().Take(2).ToList();
			return distinct.Count == 1 ? distinct[0] : null;
		}
	}
}
