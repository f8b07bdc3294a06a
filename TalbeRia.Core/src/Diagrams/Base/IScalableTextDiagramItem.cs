/*
 * Free-form text item with styling, alignment, font, width and line spacing; it binds to fields
 * and a data source and can invert its colors.
 */
using System.Drawing;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IScalableTextDiagramItem : IDiagramItem, IFieldBindingTarget, IDataSourceTarget, IInvertableDiagramItem
  {
    Color? BorderColor { get; set; }
    float BorderThickness { get; set; }
    bool IsBold { get; set; }
    bool IsItalic { get; set; }
    bool IsUnderline { get; set; }
    bool IsStriketrough { get; set; }

    bool IsTextHorizontal { get; set; }

    bool KeepTextAspectRatio { get; set; }

    Color TextColor { get; set; }
    string Text { get; set; }
    float TextWidth { get; set; }

    /// <summary>
    /// Gets or sets the line spacing which is a row spacing in text.
    /// </summary>
    float LineSpacing { get; set; }

    TextAlignment TextAlignment { get; set; }

    string FontFamily { get; set; }

    int TextDuplicateCount { get; set; }

    /// <summary>
    /// Pairs with the paragraph item's ConvertToScalableText, so an item can switch between the two
    /// kinds in either direction.
    /// </summary>
    IParagraphDiagramItem ConvertToParagraph();
  }
}
