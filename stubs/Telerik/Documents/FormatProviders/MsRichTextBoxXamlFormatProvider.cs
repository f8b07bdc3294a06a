// Stand-in for Telerik UI for WPF: MsRichTextBoxXamlFormatProvider
// (Telerik.Windows.Documents.FormatProviders.MsRichTextBoxXaml), which turns a WPF FlowDocument
// into a RadDocument: one paragraph per block of the flow document, in order, and for each run a
// span with its text and the character formatting set on the run or on the inline spans around
// it (what a block or the flow document sets is left to the caller).
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using Inline = System.Windows.Documents.Inline;
using InlineCollection = System.Windows.Documents.InlineCollection;
using RadParagraph = Telerik.Windows.Documents.Model.Paragraph;
using RadSpan = Telerik.Windows.Documents.Model.Span;
using Section = Telerik.Windows.Documents.Model.Section;

namespace Telerik.Windows.Documents.FormatProviders.MsRichTextBoxXaml
{
	public class MsRichTextBoxXamlFormatProvider
	{
		public RadDocument Import(FlowDocument flowDocument)
		{
			var document = new RadDocument();
			var section = new Section();
			document.Sections.Add(section);

			foreach (var block in flowDocument.Blocks)
			{
				var paragraph = new RadParagraph();
				if (block is System.Windows.Documents.Paragraph source)
					AddInlines(paragraph, source.Inlines);
				else
					paragraph.Inlines.Add(new RadSpan(new TextRange(block.ContentStart, block.ContentEnd).Text));

				section.Blocks.Add(paragraph);
			}

			return document;
		}

		private static void AddInlines(RadParagraph paragraph, InlineCollection inlines)
		{
			foreach (var inline in inlines)
			{
				if (inline is Run run && !string.IsNullOrEmpty(run.Text))
					paragraph.Inlines.Add(CreateSpan(run));
				else if (inline is LineBreak)
					paragraph.Inlines.Add(new Break(BreakType.LineBreak));
				else if (inline is System.Windows.Documents.Span span)
					AddInlines(paragraph, span.Inlines);
			}
		}

		private static RadSpan CreateSpan(Run run)
		{
			var span = new RadSpan(run.Text);
			if (GetLocal(run, TextElement.FontFamilyProperty) is FontFamily fontFamily)
				span.FontFamily = fontFamily;
			if (GetLocal(run, TextElement.FontSizeProperty) is double fontSize)
				span.FontSize = fontSize;
			if (GetLocal(run, TextElement.FontWeightProperty) is FontWeight fontWeight)
				span.FontWeight = fontWeight;
			if (GetLocal(run, TextElement.FontStyleProperty) is FontStyle fontStyle)
				span.FontStyle = fontStyle;
			if (GetLocal(run, TextElement.ForegroundProperty) is SolidColorBrush foreground)
				span.ForeColor = foreground.Color;
			if (GetLocal(run, Inline.TextDecorationsProperty) is TextDecorationCollection decorations)
			{
				span.UnderlineDecoration = decorations.Any(d => d.Location == TextDecorationLocation.Underline) ? UnderlineTypes.Line : UnderlineTypes.None;
				span.Properties.Strikethrough = decorations.Any(d => d.Location == TextDecorationLocation.Strikethrough);
			}

			if (GetLocal(run, Inline.BaselineAlignmentProperty) is System.Windows.BaselineAlignment baseline)
				span.Properties.BaselineAlignment = baseline == System.Windows.BaselineAlignment.Superscript ? Model.BaselineAlignment.Superscript
					: baseline == System.Windows.BaselineAlignment.Subscript ? Model.BaselineAlignment.Subscript : Model.BaselineAlignment.Baseline;

			return span;
		}

		/// <summary>
		/// The value set on the run itself, else on the nearest inline around it; null when
		/// none sets it.
		/// </summary>
		private static object GetLocal(Inline inline, DependencyProperty property)
		{
			for (var element = inline; element != null; element = element.Parent as Inline)
			{
				var value = element.ReadLocalValue(property);
				if (value != DependencyProperty.UnsetValue)
					return value;
			}

			return null;
		}
	}
}
