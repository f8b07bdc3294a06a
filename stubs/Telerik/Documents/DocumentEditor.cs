// Stand-in for Telerik UI for WPF: the editor behind RadRichTextBox.ActiveDocumentEditor. It
// changes the formatting of what the selection covers (or of the text at the caret): spans for
// character formatting, paragraphs for paragraph formatting. Each call is one change of the
// document's history, which undoes and redoes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Media;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using BaselineAlignment = Telerik.Windows.Documents.Model.BaselineAlignment;

namespace Telerik.Windows.Documents
{
	internal class DocumentEditor : IDocumentEditor
	{
		private readonly RadRichTextBox _owner;

		internal DocumentEditor(RadRichTextBox owner)
		{
			_owner = owner;
		}

		public void ChangeFontFamily(FontFamily fontFamily)
		{
			ChangeSpans(s => s.FontFamily = fontFamily);
		}

		public void ChangeFontSize(double fontSize)
		{
			ChangeSpans(s => s.FontSize = fontSize);
		}

		public void ChangeForeColor(Color color)
		{
			ChangeSpans(s => s.ForeColor = color);
		}

		/// <summary>
		/// One point larger.
		/// </summary>
		public void IncrementFontSize()
		{
			ChangeSpans(s => s.FontSize += Unit.PointToDip(1));
		}

		/// <summary>
		/// One point smaller, but not below one point.
		/// </summary>
		public void DecrementFontSize()
		{
			ChangeSpans(s => s.FontSize = Math.Max(Unit.PointToDip(1), s.FontSize - Unit.PointToDip(1)));
		}

		public void ChangeParagraphTextAlignment(RadTextAlignment alignment)
		{
			ChangeParagraphs(p => p.TextAlignment = alignment);
		}

		public void ChangeParagraphLineSpacing(double lineSpacing, LineSpacingType lineSpacingType)
		{
			ChangeParagraphs(p =>
			{
				p.LineSpacing = lineSpacing;
				p.LineSpacingType = lineSpacingType;
			});
		}

		public void ToggleBold()
		{
			ToggleSpans(s => s.FontWeight == FontWeights.Bold, (s, on) => s.FontWeight = on ? FontWeights.Bold : FontWeights.Normal);
		}

		public void ToggleItalic()
		{
			ToggleSpans(s => s.FontStyle == FontStyles.Italic, (s, on) => s.FontStyle = on ? FontStyles.Italic : FontStyles.Normal);
		}

		public void ToggleStrikethrough()
		{
			ToggleSpans(s => s.Strikethrough, (s, on) => s.Strikethrough = on);
		}

		internal void ToggleUnderline()
		{
			ToggleSpans(s => s.UnderlineDecoration != UnderlineTypes.None, (s, on) => s.UnderlineDecoration = on ? UnderlineTypes.Line : UnderlineTypes.None);
		}

		internal void ToggleSubscript()
		{
			ToggleSpans(s => s.BaselineAlignment == BaselineAlignment.Subscript, (s, on) => s.BaselineAlignment = on ? BaselineAlignment.Subscript : BaselineAlignment.Baseline);
		}

		internal void ToggleSuperscript()
		{
			ToggleSpans(s => s.BaselineAlignment == BaselineAlignment.Superscript, (s, on) => s.BaselineAlignment = on ? BaselineAlignment.Superscript : BaselineAlignment.Baseline);
		}

		/// <summary>
		/// The spans the selection covers; with none (an empty paragraph), the paragraphs, so that
		/// text put in them later takes the formatting.
		/// </summary>
		internal static List<LocalValues> GetSpanTargets(RadDocument document)
		{
			var pieces = document.Selection.GetTargetPieces();
			var spans = pieces.Select(p => p.Inline).OfType<Span>().Select(s => s.Values).ToList();
			return spans.Count > 0 ? spans : GetParagraphTargets(pieces);
		}

		internal static List<LocalValues> GetParagraphTargets(List<DocumentPiece> pieces)
		{
			return pieces.Select(p => p.Paragraph).Distinct().Select(p => p.Values).ToList();
		}

		/// <summary>
		/// Turns the formatting off when every target has it, else on for all.
		/// </summary>
		private void ToggleSpans(Func<SpanProperties, bool> isOn, Action<SpanProperties, bool> set)
		{
			var targets = GetSpanTargets(_owner.Document);
			var turnOn = !targets.All(t => isOn(new SpanProperties(t)));
			Change(targets, t => set(new SpanProperties(t), turnOn));
		}

		private void ChangeSpans(Action<SpanProperties> change)
		{
			Change(GetSpanTargets(_owner.Document), t => change(new SpanProperties(t)));
		}

		private void ChangeParagraphs(Action<ParagraphProperties> change)
		{
			Change(GetParagraphTargets(_owner.Document.Selection.GetTargetPieces()), t => change(new ParagraphProperties(t)));
		}

		private void Change(List<LocalValues> targets, Action<LocalValues> change)
		{
			var before = targets.Select(t => t.Snapshot()).ToList();
			targets.ForEach(change);
			var after = targets.Select(t => t.Snapshot()).ToList();

			_owner.Document.History.Record(after, () => Restore(targets, before), () => Restore(targets, after));
		}

		private static void Restore(List<LocalValues> targets, List<Dictionary<string, object>> values)
		{
			for (var i = 0; i < targets.Count; i++)
				targets[i].Restore(values[i]);
		}
	}
}
