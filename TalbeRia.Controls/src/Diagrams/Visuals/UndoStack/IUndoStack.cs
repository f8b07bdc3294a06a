using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalbeRia.Controls.Diagrams.Visuals.UndoStack
{
    /// <summary>
    /// Defines an interface for an undo stack implementation. 
    /// The main usage for any implemntation is that it may consume all <see cref="ICommand">commands</see>
    /// throws by the UI and store command-state information before the command execution and reverts
    /// depending on the needs.
    /// </summary>
    public interface IUndoStack
    {
        /// <summary>
        /// Raised after the stack changes, with the kind of change and an associated object. Undo
        /// and Redo are the visible entry points here, so listeners can use this event to refresh
        /// undo/redo UI state.
        /// </summary>
        event Action<UndoAction, object> UndoStackChanged;

        /// <summary>
        /// Undoes the transalted command - revert the state information. 
        /// </summary>
        void Undo();
        /// <summary>
        /// Redoes the transalted command- re-executes a command.
        /// </summary>
        void Redo();
    }
}
