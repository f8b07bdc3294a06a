/*
 * Builds paragraph models and assembles them into a Telerik RadDocument. CreateParagraph numbers
 * each paragraph and, when a property provider is set, seeds the paragraph's font, style,
 * alignment, line spacing and bound text colour from it. Build puts every paragraph into a single
 * new section and clears the undo history. The provider must be assigned before paragraphs are
 * created for it to affect them.
 */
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
    /// Incremented before each paragraph is created, so ids start at 1 and each new paragraph of
    /// this model gets the next number.
    /// </summary>
    private int paragraphIndex;
    private IParagraphDiagramItem propertyInfoProvider;

    public RadDocumentModel()
    {
    }

    protected override IItemFactory<ParagraphModel> CreateParagraphModelFactory () {
        // Registers paragraph creation under the element name "Paragraph", routed through
        // CreateParagraph so numbering and provider defaults apply.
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

        // The foreach casts each item, so Paragraphs must hold only RadParagraphModel instances,
        // which is what CreateParagraph produces.
        foreach (RadParagraphModel paragraph in Paragraphs)
        {
            document.Sections.First.Blocks.Add(paragraph.Build());
        }

        // Clears the undo history so the assembled content is not recorded as edits.
        document.History.Clear();
        return document;
    }

    public override ParagraphModel CreateParagraph()
    {
        paragraphIndex++;
        var paragraphModel = new RadParagraphModel(this, paragraphIndex);
        // Without a provider, the paragraph keeps the model's own defaults.
        if (propertyInfoProvider != null)
        {
            // These are unboxing casts, so each provider value must be of exactly the cast type; a
            // null or differently typed value throws.
            paragraphModel.FontFamily = (string) propertyInfoProvider.GetPropertyValue("FontFamily");
            paragraphModel.FontSize = (float) propertyInfoProvider.GetPropertyValue("FontSize");
            paragraphModel.IsBold = (bool) propertyInfoProvider.GetPropertyValue("IsBold");
            paragraphModel.IsItalic = (bool) propertyInfoProvider.GetPropertyValue("IsItalic");
            paragraphModel.IsUnderline = (bool) propertyInfoProvider.GetPropertyValue("IsUnderline");
            paragraphModel.TextAlignment =
                (TextAlignment) propertyInfoProvider.GetPropertyValue("TextAlignment");

            // With the editor's default (relative) spacing the value is a multiple and is kept as
            // is; otherwise it is an exact height, turned from DIPs to points and marked absolute.
            var lineSpacingAbsolute = (float) propertyInfoProvider.GetPropertyValue("LineSpacing");
            var isLineSpacingAbsolute = (bool) propertyInfoProvider.GetPropertyValue("LineSpacingIsDefault");
            // For example, an exact height of 24 DIPs is passed on as 18 points.
            var lineSpacing = new LineSpacing(
                isLineSpacingAbsolute 
                    ? lineSpacingAbsolute 
                    : Convert.ToSingle(global::Telerik.Windows.Documents.Media.Unit.DipToPoint(lineSpacingAbsolute)),
                !isLineSpacingAbsolute);
            paragraphModel.LineSpacing = lineSpacing;

            // The provider must also implement IFieldBindingTarget, or this cast throws.
            var fieldBinding = ((IFieldBindingTarget) propertyInfoProvider).GetPropertyBinding(PropertyNames.Foreground);
            if (fieldBinding != null)
            {
                // Only a bound text colour is carried over; an unbound one stays as set on the
                // paragraph.
                paragraphModel.BindPropertyToField(PropertyNames.Foreground, fieldBinding.Field);
            }
        }

        return paragraphModel;
    }
}
