namespace TalbeRia.Core.Diagrams.Base
{
  /// <summary>
  /// Names of item properties, used for change notification, field bindings and XML attributes.
  /// A binding finds its property by this name, so each value is the name of the property it
  /// stands for.
  /// </summary>
  public static class PropertyNames
  {
    public const string CenterVertical = "CenterVertical";
    public const string DataViewQuery = "DataViewQuery";
    // The fill of a shape (GeometryDiagramItem).
    public const string FillColor = "Background";
    public const string Foreground = "TextColor";
    public const string Invert = "IsInverted";
    public const string IsTemplate = "IsTemplate";
    public const string OversetIndicatorVisibility = "ShowOversetIndicator";
    public const string Text = "Text";
    // The outline of a shape (GeometryDiagramItem).
    public const string TextColor = "BorderColor";
  }
}
