/*
 * Undoable command wrappers built from delegates. Each one stores a name, optional context values
 * and its callbacks; Execute and Undo just call those callbacks with the stored context. The
 * variants differ in how many context values they hold, whether undo has its own callback, and
 * whether the change is a value swap between an old and a new value.
 */
using System;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Commands
{
     public class UndoableDelegateCommand : IUndoableCommand
     {
         private string _n;
         private Action _a;

         public UndoableDelegateCommand(string name, Action method)
         { this._n = name; this._a = method; }

         public string Name
         { get { return this._n; }  }
         /// <summary>
         /// Undo calls the same action as Execute, so this form fits only actions that reverse
         /// themselves when run twice, such as a toggle.
         /// </summary>
         public void Undo()
         { this._a(); }
         public void Execute()
         { this._a();  }
     }
     public class UndoableDelegateCommand<TContext> : IUndoableCommand
     {
          private string          _n;
          /// <summary>
          /// The context captured at construction is passed unchanged to both callbacks; for a
          /// reference type, both see the same object.
          /// </summary>
          private TContext        _t;
          private Action<TContext>     _m;
          private Action<TContext>     _u;

          public UndoableDelegateCommand(string name,TContext context,Action<TContext> execute, Action<TContext> undo)
          { this._n = name; this._t = context; this._m = execute; this._u = undo; }

          public string Name
          { get { return this._n; }  }
          public void Undo()
          { this._u(this._t); }
          public void Execute()
          { this._m(this._t);  }
     }
     public class UndoableDelegateCommand<TContext1,TContext2> : IUndoableCommand
     {
          private string          _n;
          private TContext1        _t1;
          private TContext2        _t2;
          private Action<TContext1,TContext2>     _m;
          private Action<TContext1,TContext2>     _u;

          public UndoableDelegateCommand(string name,TContext1 context1,TContext2 context2,Action<TContext1,TContext2> execute, Action<TContext1,TContext2> undo)
          { this._n = name; this._t1 = context1;  this._t2 = context2;  this._m = execute; this._u = undo; }

          public string Name
          { get { return this._n; }  }
          public void Undo()
          { this._u(this._t1,this._t2); }
          public void Execute()
          { this._m(this._t1,this._t2);  }
     }
     /// <summary>
     /// Execute sets the new value and Undo sets the old one through the same setter. For example,
     /// old 1 and new 5 leave the target at 5 after Execute and at 1 after Undo, whatever it held
     /// before.
     /// </summary>
     public class UndoableValueDelegateCommand<TContext, T> : IUndoableCommand
     {
          private TContext        _t;
          private T                    _v,_ov;
          private Action<TContext,T>      _ss;
          private string          _n;

          public UndoableValueDelegateCommand(string name,TContext target, Action<TContext,T> set, T old, T @new)
          { this._n = name;  this._t = target;  this._ss = set; this._ov = old; this._v = @new;  }

          public string Name
          { get { return this._n; }  }
          public void Undo()
          { this._ss(this._t,this._ov); }
          public void Execute()
          { this._ss(this._t,this._v);  }
     }
	/// <summary>
	/// Applies the new state of an item on Execute and its old state on Undo, with SApplyState as
	/// the setter.
	/// </summary>
	public class UndoableStateCommand : UndoableValueDelegateCommand<IDiagramItem, DiagramItemState>
	{
		 public UndoableStateCommand(string name, IDiagramItem item, DiagramItemState old, DiagramItemState @new)
		 : base(name, item, SApplyState, old, @new) { }
		 /// <summary>
		 /// The setter is static because a constructor initializer cannot refer to instance members
		 /// when it passes this method to the base.
		 /// </summary>
		 private static void SApplyState(IDiagramItem a, DiagramItemState b)
		 { a.ApplyState(b); }
     }
}
