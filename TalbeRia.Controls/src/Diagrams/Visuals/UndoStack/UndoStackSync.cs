/*
 * Mirrors a control's local undo history into a shared IUndoRedoService. Each Create notification
 * becomes a command pushed both onto a local stack and into the service. A local Undo or Redo
 * moves a command between the two stacks and steps the service silently. When the service itself
 * undoes or redoes, the command calls back into the proxy, and _undoInProgress stops that call
 * from stepping the service a second time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Controls.Diagrams.Visuals.UndoStack
{
	public class UndoStackSync
	{
		/// <summary>
		/// Notifications without an entry here, such as Merge or None from a text box, are ignored.
		/// </summary>
		private Dictionary<UndoAction, Action> _handlers = new Dictionary<UndoAction, Action>();

		private Stack<IUndoableCommand> _undoStack = new Stack<IUndoableCommand>();
		private Stack<IUndoableCommand> _redoStack = new Stack<IUndoableCommand>();

		private IUndoStack _undoProxy;
		private bool _undoInProgress;
		private IUndoRedoService _service;

		public UndoStackSync(IUndoStack notifier, IUndoRedoService undoService)
		{
			_service = undoService;
			_undoProxy = notifier;
			_undoProxy.UndoStackChanged += OnUndoStackChanged;

			_handlers = new Dictionary<UndoAction, Action>();

			_handlers.Add(UndoAction.Clear, OnClear);
			_handlers.Add(UndoAction.Create, OnCreate);
			_handlers.Add(UndoAction.Undo, OnUndo);
			_handlers.Add(UndoAction.Redo, OnRedo);
		}

		private void OnUndoStackChanged(UndoAction arg1, object arg2)
		{
			if(_handlers.TryGetValue(arg1, out Action handler))
			{
				handler();
			}
		}

		/// <summary>
		/// Removes every mirrored command from the service, so a cleared local history leaves none
		/// of its commands in the shared one.
		/// </summary>
		private void OnClear()
		{
			foreach(IUndoableCommand cmd in _undoStack)
			{
				_service.Remove(cmd);
			}

			_undoStack.Clear();

			foreach(IUndoableCommand cmd in _redoStack)
			{
				_service.Remove(cmd);
			}

			_redoStack.Clear();
		}

		private void OnCreate()
		{
			var cmd = new UndoableDelegateCommand<UndoStackSync>("TextChanged", this, DoRedo, DoUndo);
			_undoStack.Push(cmd);
			// A new edit discards anything that could be redone, matching what the local stack
			// does.
			_redoStack.Clear();

			_service.Add(cmd);
		}

		private void OnUndo()
		{
			// Edits made before this sync was attached have no shared command to move.
			if(_undoStack.Count == 0)
				return;

			_redoStack.Push(_undoStack.Pop());

			// Skipped when DoUndo caused this notification, because the service is already
			// carrying out that undo.
			if(!_undoInProgress)
				_service.UndoSilent();
		}

		private void OnRedo()
		{
			if(_redoStack.Count == 0)
				return;

			_undoStack.Push(_redoStack.Pop());

			if(!_undoInProgress)
				_service.RedoSilent();
		}

		/// <summary>
		/// Runs when the service undoes the command; the flag marks the proxy's resulting Undo
		/// notification as already handled.
		/// </summary>
		private static void DoUndo(UndoStackSync sender)
		{
			sender._undoInProgress = true;
			sender._undoProxy.Undo();
			sender._undoInProgress = false;
		}

		private static void DoRedo(UndoStackSync sender)
		{
			sender._undoInProgress = true;
			sender._undoProxy.Redo();
			sender._undoInProgress = false;
		}
	}
}
