namespace TalbeRia.Core.Diagrams.Data {
  /// <summary>
  /// The XML element and attribute names of a saved data view query.
  /// </summary>
  public static class XmlNames {
    public const string DataViewElement = "data-view";
    public const string IdProperty = "id";
    public const string SourceIdProperty = "source-id";
    public const string ColumnNameProperty = "column-name";
    public const string StartingRowProperty = "starting-row";
    public const string NumberOfRecordsProperty = "number-of-records";
  }
}
