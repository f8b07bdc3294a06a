namespace TalbeRia.Core.Diagrams.Serialization
{
  /// <summary>
  /// To mark that class supports tac deserialization (what can't be post-serialized)
  /// </summary>
  public interface ITacSerializable
  {
    /// <summary>
    /// Reads data that the XML path cannot restore afterwards.
    /// </summary>
    void Deserialize(TacSerializationInfo info);
  }
}
