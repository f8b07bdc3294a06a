/*
 * Converts a WPF FlowDocument into a Telerik RadDocument. The provider first imports the content.
 * Then each source block's font weight, family and size, alignment, top margin and local line
 * height are copied onto a new named style on the imported block with the same index in the first
 * section. Document-level alignment, line height and font settings are copied onto the document
 * style only where they are set locally. Finally the undo history is cleared, so the returned
 * document starts with no undo steps.
 */
using System.Linq;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.MsRichTextBoxXaml;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using TalbeRia.Controls.Utils;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik;

public static class DocumentConverter
{
    public static RadDocument ConvertToRadDocument(FlowDocument document) {
        var radDocument = new MsRichTextBoxXamlFormatProvider().Import(document);
        var styleNumber = 0;

        for (var i = 0; i < document.Blocks.Count; i++)
        {
            var block = document.Blocks.ElementAt(i);
            // Relies on the import placing the source blocks in the first section in the same
            // order, so the one index i pairs each source block with its imported counterpart.
            var radBlock = radDocument.Sections.First.Blocks.ElementAt(i);

            // Each block gets its own style, named from the localized style-name text plus a
            // counter that starts at 0; for example, the third block's style name ends in " 2".
            radBlock.Style = new StyleDefinition(radBlock)
            {
                Name = $"{Resources.Localization.TxtStyleName} {styleNumber++}"
            };

            radBlock.Style.SpanProperties.FontWeight = block.FontWeight;
            radBlock.Style.SpanProperties.FontFamily = block.FontFamily;
            radBlock.Style.SpanProperties.FontSize = block.FontSize;
            radBlock.Style.ParagraphProperties.TextAlignment = block.TextAlignment.FromNative();

            _ = block.Margin; 
            // A NaN top margin means no value, so only a real number becomes SpacingBefore.
            if (!double.IsNaN(block.Margin.Top))
            {
                radBlock.Style.ParagraphProperties.SpacingBefore = block.Margin.Top;
            }


            // If line height is not defined default is NaN
            if (block.IsLocalValueSet(System.Windows.Documents.Block.LineHeightProperty))
            {
                // Only a non-NaN result is used, and it is applied as an exact height rather than
                // a multiple.
                var lineSpacing = TextOperations.GetLineSpacing(block);
                if (!double.IsNaN(lineSpacing))
                {
                    radBlock.Style.ParagraphProperties.LineSpacing = lineSpacing;
                    radBlock.Style.ParagraphProperties.LineSpacingType = LineSpacingType.Exact;
                }
            }
        }

        if (document.IsLocalValueSet(FlowDocument.TextAlignmentProperty))
        {
            radDocument.Style.ParagraphProperties.TextAlignment = document.TextAlignment.FromNative();
        }

        if (document.IsLocalValueSet(FlowDocument.LineHeightProperty))
        {
            // The document line height becomes a multiple of its font size, stored as Auto
            // spacing; for example, LineHeight 24 with FontSize 12 gives 2.
            var lineSpacing = document.LineHeight / document.FontSize;
            radDocument.Style.ParagraphProperties.LineSpacing = lineSpacing;
            radDocument.Style.ParagraphProperties.LineSpacingType = LineSpacingType.Auto;
        }

        if (document.IsLocalValueSet(FlowDocument.FontSizeProperty))
        {
            radDocument.Style.SpanProperties.FontSize = document.FontSize;
        }

        if (document.IsLocalValueSet(FlowDocument.FontFamilyProperty))
        {
            radDocument.Style.SpanProperties.FontFamily = document.FontFamily;
        }

        if (document.IsLocalValueSet(FlowDocument.FontWeightProperty))
        {
            radDocument.Style.SpanProperties.FontWeight = document.FontWeight;
        }

        if (document.IsLocalValueSet(FlowDocument.FontStyleProperty))
        {
            radDocument.Style.SpanProperties.FontStyle = document.FontStyle;
        }

        // Clears the undo history so the style assignments made above cannot be undone as edits.
        radDocument.History.Clear();

        return radDocument;
    }
}
