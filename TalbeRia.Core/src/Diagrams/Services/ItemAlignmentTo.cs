/*
 * Target that items align against: the selection or the surface.
 */
namespace TalbeRia.Core.Diagrams.Services
{
  public enum ItemAlignmentTo
  {
    Selection = 0,
    Surface = 1
  }
}
