/*
 * Writes an object to and reads it from XmlSerializationInfo.
 */
namespace TalbeRia.Core.Diagrams.Serialization
{
  public interface ISerializable
  {
    void Serialize(XmlSerializationInfo info);
    void Deserialize(XmlSerializationInfo info);
  }
}
