/*
 * Reports a text box's undo changes as IUndoStack notifications by forwarding the UndoAction and
 * Changes of each TextChanged event, and passes Undo and Redo straight to the box.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TalbeRia.Controls.Diagrams.Visuals.UndoStack
{
	public class TextBoxBaseUndoStackWrapper : IUndoStack, IDisposable
	{
		private TextBoxBase _textBox;

		public TextBoxBaseUndoStackWrapper(TextBoxBase tb)
		{
			_textBox = tb;
			_textBox.TextChanged += OnTextChanged;
		}

		public event Action<UndoAction, object> UndoStackChanged;

		public void Undo()
		{
			_textBox.Undo();
		}

		public void Redo()
		{
			_textBox.Redo();
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			UndoStackChanged?.Invoke(e.UndoAction, e.Changes);
		}

		/// <summary>
		/// Unsubscribes so the text box no longer holds a reference to this wrapper.
		/// </summary>
		void IDisposable.Dispose()
		{
			_textBox.TextChanged -= OnTextChanged;
		}
	}
}
