namespace TalbeRia.Core.Diagrams.Commands
{
     /// <summary>
     /// Names of the undoable commands that items create.
     /// </summary>
     public static class CommandNames
     {
          public const string ChangeColor = "Change Color";
     }
}
