/*
 * Serializable symbol identified by a string, whose content is loaded asynchronously.
 */
using TalbeRia.Core.Diagrams.Serialization;
using System.Threading.Tasks;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface ISymbol : ISerializable
  {
    string Identifier { get; }

    Task<string> GetContent();
  }
}
