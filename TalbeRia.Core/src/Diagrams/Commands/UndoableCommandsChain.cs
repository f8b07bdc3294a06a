using System.Collections.Generic;
using System.Linq;

namespace TalbeRia.Core.Diagrams.Commands
{
	/// <summary>
	/// Undo runs the commands in reverse order of Execute, so later commands may build on
	/// state set by earlier ones.
	/// </summary>
	public class UndoableCommandsChain : IUndoableCommand
	{
		private string _name;
		private List<IUndoableCommand> _cmds;

		public UndoableCommandsChain(string name)
		{
			this._name = name;
			this._cmds = new List<IUndoableCommand>();
		}
		public UndoableCommandsChain(string name, params IUndoableCommand[] cmds)
		{
			this._name = name;
			this._cmds = cmds.ToList();
		}
		public UndoableCommandsChain(string name, IEnumerable<IUndoableCommand> cmds)
		{
			this._name = name;
			this._cmds = cmds.ToList();
		}

		public void Add(IUndoableCommand command)
		{ this._cmds.Add(command);  }

		/// <summary>
		/// Removes only the first matching command and returns false when it is absent.
		/// </summary>
		public bool Remove(IUndoableCommand command)
		{
			return this._cmds.Remove(command);
		}

		public string Name
		{ get { return this._name; } }
		public void Undo()
		{
			for (int i = this._cmds.Count - 1; i >= 0; i--) this._cmds[i].Undo();
		}

		public void Execute()
		{
			foreach (var c in this._cmds) c.Execute();
		}
	}
}
