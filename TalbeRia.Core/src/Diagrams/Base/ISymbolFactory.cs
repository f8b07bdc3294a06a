/*
 * Rebuilds an ISymbol from its serialized string form.
 */
namespace TalbeRia.Core.Diagrams.Base
{
  public interface ISymbolFactory
  {
    ISymbol CreateSymbol(string serialized);
  }
}
