/*
 * Three horizontal and three vertical item alignments, each with a fixed value.
 */
namespace TalbeRia.Core.Diagrams.Services
{
  public enum ItemAlignment
  {
    HorizontalLeft = 0,
    HorizontalCenter = 1,
    HorizontalRight = 2,
    VerticalTop = 3,
    VerticalCenter = 4,
    VerticalBottom = 5
  }
}
