/*
 * Adapts a rich-text document history to IUndoStack by hooking its non-public events through
 * reflection. The static constructor resolves the events and the StyleChanges property once. Each
 * instance builds matching delegates, and setting History moves those delegates from the old
 * history to the new one. Each history event is reported through UndoStackChanged as Create, Undo,
 * Redo or Clear, with the StyleChanges value from the event arguments as payload.
 */
using System;
using System.Reflection;
using System.Windows.Controls;

using Telerik.Windows.Documents.History;

namespace TalbeRia.Controls.Diagrams.Visuals.UndoStack
{
	public class DocumentHistoryUndoStackWrapper : IUndoStack
	{
		private DocumentHistory _history;

		private Delegate _onCreateHandler;
		private Delegate _onUndoHandler;
		private Delegate _onRedoHandler;
		private Delegate _onClearHandler;

		/// <summary>
		/// Looked up once per type by name with non-public instance binding, since these events are
		/// not public.
		/// </summary>
		private static readonly EventInfo _onCreateEvent;
		private static readonly EventInfo _onUndoEvent;
		private static readonly EventInfo _onRedoEvent;
		private static readonly EventInfo _onClearEvent;
		private static readonly PropertyInfo _changesProperty;

		static DocumentHistoryUndoStackWrapper()
		{
			Type historyType = typeof(DocumentHistory);

			_onCreateEvent = historyType.GetEvent("UndoStackCreateChangeRequested", BindingFlags.Instance | BindingFlags.NonPublic);
			_onUndoEvent = historyType.GetEvent("OnUndoApplied", BindingFlags.Instance | BindingFlags.NonPublic);
			_onRedoEvent = historyType.GetEvent("OnRedoApplied", BindingFlags.Instance | BindingFlags.NonPublic);
			_onClearEvent = historyType.GetEvent("OnHistoryCleared", BindingFlags.Instance | BindingFlags.NonPublic);

			// The change-data type is resolved by name from its assembly; its StyleChanges
			// property supplies the payload for create, undo and redo notifications.
			Type diffType = Assembly.Load("Telerik.Windows.Documents.History").GetType("Telerik.Windows.Documents.History.SplitDocumentChangeData");

			_changesProperty = diffType.GetProperty("StyleChanges");
		}

		public DocumentHistoryUndoStackWrapper()
		{
			// Each delegate is built once and kept, so the instance removed later is the same one
			// that was added.
			_onCreateHandler = CreateHandler(_onCreateEvent, OnCreateHandler);
			_onUndoHandler = CreateHandler(_onUndoEvent, OnUndoHandler);
			_onRedoHandler = CreateHandler(_onRedoEvent, OnRedoHandler);
			_onClearHandler = CreateHandler(_onClearEvent, OnClearHandler);
		}

		public DocumentHistory History
		{
			get { return _history; }
			set
			{
				// Setting the same history again returns early, which keeps the handlers from
				// being added twice.
				if(object.ReferenceEquals(_history, value))
				{
					return;
				}

				DocumentHistory old = _history;

				_history = value;

				ChangeHistoryItems(old, _history);
			}
		}

		private void ChangeHistoryItems(DocumentHistory from, DocumentHistory to)
		{
			if(from != null)
			{
				RemoveEventHandler(from, _onCreateEvent, _onCreateHandler);
				RemoveEventHandler(from, _onUndoEvent, _onUndoHandler);
				RemoveEventHandler(from, _onRedoEvent, _onRedoHandler);
				RemoveEventHandler(from, _onClearEvent, _onClearHandler);

				// Listeners get a Clear when the old history is detached, since its entries are no
				// longer reported through this wrapper.
				UndoStackChanged?.Invoke(UndoAction.Clear, null);
			}

			if(to != null)
			{
				AddEventHandler(to, _onCreateEvent, _onCreateHandler);
				AddEventHandler(to, _onUndoEvent, _onUndoHandler);
				AddEventHandler(to, _onRedoEvent, _onRedoHandler);
				AddEventHandler(to, _onClearEvent, _onClearHandler);
			}
		}

		public event Action<UndoAction, object> UndoStackChanged;

		public void Undo()
		{
			_history.Undo();
		}

		public void Redo()
		{
			_history.Redo();
		}

		/// <summary>
		/// Reads StyleChanges through reflection, because the arguments reach this handler typed
		/// only as EventArgs.
		/// </summary>
		private void OnCreateHandler(object sender, EventArgs e)
		{
			object changes = _changesProperty.GetValue(e);
			UndoStackChanged?.Invoke(UndoAction.Create, changes);
		}

		private void OnUndoHandler(object sender, EventArgs e)
		{
			object changes = _changesProperty.GetValue(e);
			UndoStackChanged?.Invoke(UndoAction.Undo, changes);
		}

		private void OnRedoHandler(object sender, EventArgs e)
		{
			object changes = _changesProperty.GetValue(e);
			UndoStackChanged?.Invoke(UndoAction.Redo, changes);
		}

		private void OnClearHandler(object sender, EventArgs e)
		{
			UndoStackChanged?.Invoke(UndoAction.Clear, null);
		}

		/// <summary>
		/// Calls the event's add accessor directly, since a non-public event can't be subscribed
		/// with += from outside its type.
		/// </summary>
		private static void AddEventHandler(object sender, EventInfo eventInfo, Delegate handler)
		{
			MethodInfo method = eventInfo.GetAddMethod(nonPublic: true);
			method.Invoke(sender, new object[] { handler });
		}

		private static void RemoveEventHandler(object sender, EventInfo eventInfo, Delegate handler)
		{
			MethodInfo method = eventInfo.GetRemoveMethod(nonPublic: true);
			method.Invoke(sender, new object[] { handler });
		}

		/// <summary>
		/// Builds a delegate of the event's own handler type from an EventHandler's target and
		/// method; binding accepts this because the handler's EventArgs parameter is a base of the
		/// event's argument type.
		/// </summary>
		private static Delegate CreateHandler(EventInfo eventInfo, EventHandler handler)
		{
			return Delegate.CreateDelegate(eventInfo.EventHandlerType, handler.Target, handler.Method);
		}
	}
}
