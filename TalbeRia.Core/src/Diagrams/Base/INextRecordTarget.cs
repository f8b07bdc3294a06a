namespace TalbeRia.Core.Diagrams.Base
{
  /// <summary>
  /// Container for NextRecordNo of diagram items.
  /// </summary>
  public interface INextRecordTarget
  {
    /// <summary>
    /// NextRecordNo and NextRecordPageSize are used only while this is enabled.
    /// </summary>
    bool IsNextRecordEnable { get; set; }

    int NextRecordNo { get; set; }

    int NextRecordPageSize { get; set; }
  }
}
