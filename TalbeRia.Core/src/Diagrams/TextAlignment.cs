/*
 * Horizontal text alignment options with fixed numeric values.
 */
namespace TalbeRia.Core.Diagrams
{
  public enum TextAlignment
  {
    Left = 0,
    Right = 1,
    Center = 2,
    Justify = 3
  }
}
