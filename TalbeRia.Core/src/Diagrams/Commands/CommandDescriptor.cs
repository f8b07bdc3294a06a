namespace TalbeRia.Core.Diagrams.Commands
{
     /// <summary>
     /// Names of the graph's own undoable commands.
     /// </summary>
     public static class CommandDescriptor
     {
          public const string Group = "Group";
          public const string Ungroup = "Ungroup";
     }
}
