/*
 * Serializable object that also names its XML element.
 */
namespace TalbeRia.Core.Diagrams.Serialization
{
  public interface IXmlSerializable : ISerializable
  {
    string ElementName { get; }
  }
}
