/*
 * Command that runs a supplied action when executed and reports the same fixed name for every
 * instance.
 */
using System;

namespace TalbeRia.Core.Diagrams.Commands
{
     public class DelegateDiagramItemCommand : IDiagramItemCommand
     {
          private Action _a;

          public DelegateDiagramItemCommand(Action action)
          { this._a = action; }
          public string Name
          { get
          { return "DelegateCommand"; } }
          public void Execute()
          { this._a();  }
     }
}
