/*
 * Command that runs its commands in list order: first those given to the constructor, then those
 * appended by Add. Both constructors copy the input into a new list.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalbeRia.Core.Diagrams.Commands
{
	public class DiagramItemCommandChain : IDiagramItemCommand
	{
		private List<IDiagramItemCommand> _cmds;

		public DiagramItemCommandChain(params IDiagramItemCommand[] cmds)
		{ this._cmds = cmds.ToList(); }

		public DiagramItemCommandChain(IEnumerable<IDiagramItemCommand> cmds)
		{ this._cmds = cmds.ToList(); }

		public string Name
		{
			get
			{ return "DiagramItemChainCommand"; }
		}

		public void Add(IDiagramItemCommand command)
		{ this._cmds.Add(command);  }

		public void Execute()
		{
			foreach (IDiagramItemCommand c in this._cmds)
				c.Execute();
		}
	}
}
