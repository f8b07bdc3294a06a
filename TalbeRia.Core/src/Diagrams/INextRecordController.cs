using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams
{
  /// <summary>
  /// Container for more specific events regarding next record.
  /// </summary>
  public interface INextRecordController
  {
    /// <summary>
    /// Called as next-record targets are added or removed.
    /// </summary>
    void UpdateNextRecordOnAddItem(INextRecordTarget target);
    void UpdateNextRecordOnDeleteItem(INextRecordTarget target);
    void UpdateItemsForNextRecordEnabled();
  }
}
