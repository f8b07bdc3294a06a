// Stand-in for Telerik UI for WPF: RadRichTextBox (Telerik.Windows.Controls), the rich text
// editor control. It holds a RadDocument and changes its formatting through
// ActiveDocumentEditor. It is a plain stand-in for the control itself: it draws nothing, takes
// no typing and opens no menu or mini toolbar of its own.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.RichTextBoxUI;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Controls
{
	public class RadRichTextBox : Control
	{
		private RadDocument _document;
		private readonly DocumentEditor _editor;

		public RadRichTextBox()
		{
			_editor = new DocumentEditor(this);
			SelectionMiniToolBar = new SelectionMiniToolBar();
			ContextMenu = new RichTextBoxUI.ContextMenu();
			VerticalScrollBar = new ScrollBar { Orientation = Orientation.Vertical };
		}

		public RadDocument Document
		{
			get { return _document; }
			set
			{
				if (_document == value)
					return;

				_document = value;
				DocumentChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler DocumentChanged;

		public IDocumentEditor ActiveDocumentEditor
		{
			get { return _editor; }
		}

		public SelectionMiniToolBar SelectionMiniToolBar { get; }

		public new RichTextBoxUI.ContextMenu ContextMenu { get; }

		/// <summary>
		/// Nothing is laid out, so nothing overflows: the bar's maximum stays 0.
		/// </summary>
		public ScrollBar VerticalScrollBar { get; }

		public void ToggleUnderline()
		{
			_editor.ToggleUnderline();
		}

		public void ToggleSubscript()
		{
			_editor.ToggleSubscript();
		}

		public void ToggleSuperscript()
		{
			_editor.ToggleSuperscript();
		}

		public void UpdateEditorLayout()
		{
			InvalidateMeasure();
		}

		/// <summary>
		/// Nothing is laid out, so there is nothing to scroll.
		/// </summary>
		public void ScrollToHorizontalOffset(double offset)
		{
		}

		public void ScrollToVerticalOffset(double offset)
		{
		}
	}
}
