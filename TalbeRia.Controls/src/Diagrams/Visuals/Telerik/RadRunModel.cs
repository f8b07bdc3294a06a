using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using TalbeRia.Core.Diagrams.Documents;
using Telerik.Windows.Documents.Model;
using Splat;
using TalbeRia.Core.Diagrams.Documents;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik
{
	/// <summary>
	/// Represents formated text with all instances with the same attributes.
	/// </summary>
	public class RadRunModel : RunModel, IRadInlineModel
	{
		#region Fields
		/// <summary>
		/// Every setter that ran, replayed in order on each new span so it starts with the model's
		/// current formatting.
		/// </summary>
		private List<Action<Span>> _postBuild;
		private Span _span;
		private InlineCollection _inlines;
		private int _index;
		#endregion

		#region Constructor(s)

		/// <summary>
		/// Initializes a new instance of the <see cref="RadRunModel" /> class.
		/// </summary>
		public RadRunModel(RadParagraphModel paragraph)
			: base(paragraph)
		{
			_postBuild = new List<Action<Span>>();
		}
		#endregion

		#region Event Handler(s)

		/// <summary>
		/// Called when <see cref="HtmlModel.Text" /> is changed.
		/// </summary>
		/// <param name="oldText">
		/// The old text.
		/// </param>
		/// <param name="newText">
		/// The new text.
		/// </param>
		protected override void OnTextChanged(string oldText, string newText)
		{
			// Keeps the span's membership in the paragraph in step with the text: an empty run is
			// taken out of the inlines and put back when text returns.
			this.TransformOrTransfer(span =>
			{
				if(_inlines != null && string.IsNullOrEmpty(newText) && _inlines.Any(c=>c == _span))
					_inlines.Remove(_span);

				span.Text = newText ?? string.Empty;

				if(_inlines != null && !string.IsNullOrEmpty(newText) && !_inlines.Any(c=>c == _span))
				{
					// Reinserts at the position recorded by Build; index 0 goes before the first
					// inline, otherwise after the inline at _index - 1, so a run that was emptied
					// and refilled returns to its place while the preceding inlines are unchanged.
					if(_inlines.Count == 0)
					{
						_inlines.Add(_span);
					}
					else if (_index == 0)
					{
						_inlines.AddBefore(_inlines.ElementAt(0), _span);
					}
					else
					{
						_inlines.AddAfter(_inlines.ElementAt(_index - 1), _span);
					}
				}

			});
		}

		/// <summary>
		/// Called when the <see cref="RunModel.FontFamily" /> is changed.
		/// </summary>
		protected override void OnFontFamilyChanged(string oldFontFamily, string newFontFamily)
		{
			this.TransformOrTransfer(span =>
			{
				span.FontFamily = string.IsNullOrEmpty(newFontFamily) ? null : new System.Windows.Media.FontFamily(newFontFamily);
			});
		}

		/// <summary>
		/// Called when the <see cref="RunModel.FontSize" /> is changed.
		/// </summary>
		protected override void OnFontSizeChanged(float oldFontSize, float newFontSize)
		{
			this.TransformOrTransfer(span =>
			{
				// The model's size is in points; the span takes DIPs, as the paragraph's style does.
				span.FontSize = global::Telerik.Windows.Documents.Media.Unit.PointToDip(newFontSize);
			});
		}

		/// <summary>
		/// Called when the <see cref="RunModel.IsBold" /> is changed.
		/// </summary>
		protected override void OnIsBoldChanged(bool old, bool value)
		{
			this.TransformOrTransfer(span =>
			{
				span.FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
			});
		}

		/// <summary>
		/// Called when the <see cref="RunModel.IsItalic" /> is changed.
		/// </summary>
		protected override void OnIsItalicChanged(bool old, bool value)
		{
			this.TransformOrTransfer(span =>
			{
				span.FontStyle = value ? FontStyles.Italic : FontStyles.Normal;
			});
		}

		/// <summary>
		/// Called when the <see cref="RunModel.IsUnderline" /> is changed.
		/// </summary>
		protected override void OnIsUnderlineChanged(bool old, bool value)
		{
			this.TransformOrTransfer(span =>
			{
				if (value)
					span.UnderlineDecoration = global::Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.Line;
				else
					span.UnderlineDecoration = global::Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.None;
			});
		}

		/// <summary>
		/// Called when the text color of the run is changed.
		/// </summary>
		protected override void OnTextColorChanged(Color? oldTextColor, Color? newTextColor)
		{
			// A null color leaves the span's current color as it is rather than clearing it.
			if ( !newTextColor.HasValue ) return;

			this.TransformOrTransfer(span =>
			{
				span.ForeColor = newTextColor.Value.ToNative();
			});
		}

		/// <summary>
		/// Builds the element from properties.
		/// </summary>
		/// <returns>
		/// The built <see cref="Inline" />.
		/// </returns>
		/// <param name="inlines"></param>
		[NotNull]
		public Inline Build(InlineCollection inlines)
		{
			// Each Build makes a new span; later property changes apply only to this latest span.
			_span = new Span();
			// The replay sets only the new span; the inlines of an earlier build are left alone.
			_inlines = null;

			// Replays queued changes before the text check below, so the latest text decides
			// whether the span is added.
			foreach (var modelAction in _postBuild)
			{
				modelAction(_span);
			}

			_inlines = inlines;
			// Records the run's slot as the count before adding, e.g. the third inline gets index
			// 2, used to reinsert after an emptied run is refilled.
			_index = _inlines.Count;

			// An empty run is not added to the document but is still returned and tracked, so it
			// can be inserted later when text is set.
			if ( !string.IsNullOrEmpty(_span.Text) )
				inlines.Add(_span);

			return _span;
		}

		/// <summary>
		/// The change is queued for replay by later builds; after Build it is also applied to the
		/// built span at once.
		/// </summary>
		private void TransformOrTransfer(Action<Span> c)
		{
			if ( _span != null )
				c(_span);
			_postBuild.Add(c);
		}
		#endregion
	}
}
