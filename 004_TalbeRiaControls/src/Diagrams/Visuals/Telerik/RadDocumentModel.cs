using System;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Serialization;
using Telerik.Windows.Documents.Media;
using Telerik.Windows.Documents.Model;
using TextAlignment = TalbeRia.Core.Diagrams.TextAlignment;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik;

public class RadDocumentModel : DocumentModel
{
    /// <summary>
    /// Counts paragraphs created by this model; the first paragraph gets id 1.
    /// </summary>
    private int paragraphIndex;
    private IParagraphDiagramItem propertyInfoProvider;

    public RadDocumentModel()
    {
    }

    protected override IItemFactory<ParagraphModel> CreateParagraphModelFactory () {
        return new SimpleItemFactory<ParagraphModel>("Paragraph", () => CreateParagraph());
    }

    public IParagraphDiagramItem PropertyInfoProvider
    {
        get => propertyInfoProvider;
        set => propertyInfoProvider = value;
    }

    public override object Build()
    {
        RadDocument document = new RadDocument();
        document.Sections.Add(new Section());

        foreach (RadParagraphModel paragraph in Paragraphs)
        {
            document.Sections.First.Blocks.Add(paragraph.Build());
        }

        // Clearing history keeps the built content from being undoable in the editor.
        document.History.Clear();
        return document;
    }

    /// <summary>
    /// When a provider is set, each new paragraph takes its font, alignment, spacing and text
    /// binding from it; otherwise it keeps the defaults.
    /// </summary>
    public override ParagraphModel CreateParagraph()
    {
        paragraphIndex++;
        var paragraphModel = new RadParagraphModel(this, paragraphIndex);
        if (propertyInfoProvider != null)
        {
            // These casts throw if the provider returns a value of another type or null for the
            // value types.
            paragraphModel.FontFamily = (string) propertyInfoProvider.GetPropertyValue("txtFontFamily");
            paragraphModel.FontSize = (float) propertyInfoProvider.GetPropertyValue("txtFontSize");
            paragraphModel.IsBold = (bool) propertyInfoProvider.GetPropertyValue("txtIsBold");
            paragraphModel.IsItalic = (bool) propertyInfoProvider.GetPropertyValue("txtIsItalic");
            paragraphModel.IsUnderline = (bool) propertyInfoProvider.GetPropertyValue("txtIsUnderline");
            paragraphModel.TextAlignment =
                (TextAlignment) propertyInfoProvider.GetPropertyValue("txtAlignment");

            // With absolute spacing the value is kept as is; otherwise it is turned from DIPs to
            // points and marked as relative.
            var lineSpacingAbsolute = (float) propertyInfoProvider.GetPropertyValue("txtLineSpacing");
            var isLineSpacingAbsolute = (bool) propertyInfoProvider.GetPropertyValue("txtIsAbsoluteLineSpacing");
            var lineSpacing = new LineSpacing(
                isLineSpacingAbsolute 
                    ? lineSpacingAbsolute 
                    : Convert.ToSingle(Unit.DipToPoint(lineSpacingAbsolute)),
                !isLineSpacingAbsolute);
            paragraphModel.LineSpacing = lineSpacing;

            // The provider must also implement IFieldBindingTarget, or this cast throws.
            var fieldBinding = ((IFieldBindingTarget) propertyInfoProvider).GetPropertyBinding("txtText");
            if (fieldBinding != null)
            {
                // Only a bound text property is carried over; unbound text stays as set on the
                // paragraph.
                paragraphModel.BindPropertyToField("txtText", fieldBinding.Field);
            }
        }

        return paragraphModel;
    }
}
