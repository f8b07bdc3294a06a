/*
 * One-way commands that push a preset value into a target through a setter on Execute and offer no
 * undo. ApplyStateCommand applies a fixed item state this way.
 */
using System;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Commands
{
     public class ValueDelegateCommand<TContext, T> : IDiagramItemCommand
     {
          private TContext         _t;
          private T                _v;
          private Action<TContext,T>      _ss;
          private string           _n;

          public ValueDelegateCommand(string name,TContext target, Action<TContext,T> set, T @new)
          { this._n = name;  this._t = target;  this._ss = set;  this._v = @new;  }

          public string Name
          { get { return this._n; }  }
          /// <summary>
          /// Running Execute again reapplies the value captured at construction, so repeated runs
          /// set the same value each time.
          /// </summary>
          public void Execute()
          { this._ss(this._t,this._v);  }
     }
	/// <summary>
	/// As with UndoableStateCommand, SApplyState is the setter given to the base constructor.
	/// </summary>
	public class ApplyStateCommand : ValueDelegateCommand<IDiagramItem,DiagramItemState>
	{
		public ApplyStateCommand(string name, IDiagramItem item, DiagramItemState state)
		: base(name, item, SApplyState, state) { }
		private static void SApplyState(IDiagramItem a,DiagramItemState b)
		{ a.ApplyState(b); }
	}
}
