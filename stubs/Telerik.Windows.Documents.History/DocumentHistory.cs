// Stand-in for Telerik UI for WPF: the undo history of a RadDocument (Telerik.Windows.Documents.History).
// Each editor change is one entry that knows how to undo and redo itself. The history reports
// its changes through non-public events, as DocumentHistoryUndoStackWrapper reaches them by
// reflection; each event carries the entry (a SplitDocumentChangeData) whose StyleChanges
// names that entry.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Telerik")]

namespace Telerik.Windows.Documents.History
{
	public class DocumentHistory
	{
		private readonly Stack<SplitDocumentChangeData> _undo = new Stack<SplitDocumentChangeData>();
		private readonly Stack<SplitDocumentChangeData> _redo = new Stack<SplitDocumentChangeData>();

		internal event EventHandler UndoStackCreateChangeRequested;
		internal event EventHandler OnUndoApplied;
		internal event EventHandler OnRedoApplied;
		internal event EventHandler OnHistoryCleared;

		/// <summary>
		/// Records a change that has just been made; a new change drops what could be redone.
		/// </summary>
		internal void Record(object styleChanges, Action undo, Action redo)
		{
			var change = new SplitDocumentChangeData(styleChanges, undo, redo);
			_undo.Push(change);
			_redo.Clear();
			UndoStackCreateChangeRequested?.Invoke(this, change);
		}

		public void Undo()
		{
			if (_undo.Count == 0)
				return;

			var change = _undo.Pop();
			change.Undo();
			_redo.Push(change);
			OnUndoApplied?.Invoke(this, change);
		}

		public void Redo()
		{
			if (_redo.Count == 0)
				return;

			var change = _redo.Pop();
			change.Redo();
			_undo.Push(change);
			OnRedoApplied?.Invoke(this, change);
		}

		public void Clear()
		{
			_undo.Clear();
			_redo.Clear();
			OnHistoryCleared?.Invoke(this, EventArgs.Empty);
		}
	}
}
