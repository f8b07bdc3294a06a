using System.Drawing;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  /// <summary>
  /// A rich-text item whose document may be fed from a data view.
  /// </summary>
  public interface IParagraphDiagramItem : IDiagramItem, IFieldBindingTarget, IDataSourceTarget, IInvertableDiagramItem
  {
    /// <summary>
    /// A null colour means no border colour is set.
    /// </summary>
    Color? BorderColor { get; set; }

    /// <summary>
    /// Border thickness in diagram units (mm)
    /// </summary>
    float BorderThickness { get; set; }

    /// <summary>
    /// A null colour means no background.
    /// </summary>
    Color? Background { get; set; }

    /// <summary>
    /// Gets or sets the document content.
    /// </summary>
    DocumentModel DocumentSource { get; set; }

    /// <summary>
    /// Gets whether the paragraph is a template.
    /// </summary>
    bool IsTemplate { get; }

    /// <summary>
    /// Defines whether to show indicator of overset text.
    /// </summary>
    bool ShowOversetIndicator { get; set; }

    /// <summary>
    /// Gets or sets the text duplicate count; value is saved to XML file.
    /// </summary>
    int TextDuplicateCount { get; set; }

    /// <summary>
    /// Sets the <see cref="DocumentSource"/> content from <see cref="DataSource"/>.
    /// if the data source is null or not avaliable (e.g. file has been deleted) current content will be cleared.
    /// </summary>
    void SetDocumentFromSource();

    /// <summary>
    /// A fontSize of NaN and an empty fontFamily mean no value was given.
    /// </summary>
    void SetText(string text, bool isBold = false, bool isItalic = false, bool isUnderline = false,
        Color textColor = default, string fontFamily = "", double fontSize = double.NaN,
        TextAlignment textAlignment = TextAlignment.Left);

    /// <summary>
    /// Turns this item into scalable text; ConvertToParagraph goes the other way.
    /// </summary>
    IScalableTextDiagramItem ConvertToScalableText();
  }
}
