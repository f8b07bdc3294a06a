// Stand-in for Telerik UI for WPF: one entry of a document's undo history
// (Telerik.Windows.Documents.History.SplitDocumentChangeData), handed to the history's events.
// StyleChanges is the record of what the entry changed; it is the same object for the entry's
// creation, undo and redo.
using System;

namespace Telerik.Windows.Documents.History
{
	internal class SplitDocumentChangeData : EventArgs
	{
		internal SplitDocumentChangeData(object styleChanges, Action undo, Action redo)
		{
			StyleChanges = styleChanges;
			Undo = undo;
			Redo = redo;
		}

		public object StyleChanges { get; }

		internal Action Undo { get; }

		internal Action Redo { get; }
	}
}
