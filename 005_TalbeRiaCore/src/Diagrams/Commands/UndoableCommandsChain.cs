using System.Collections.Generic;
using System.Linq;

namespace TalbeRia.Core.Diagrams.Commands
{
	/// <summary>
	/// Undo runs the commands in the same order as Execute, not in reverse, so the commands should
	/// not depend on each other's undo order.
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
			foreach (var c in this._cmds) c.Undo();
		}

		public void Execute()
		{
			foreach (var c in this._cmds) c.Execute();
		}
	}
}
