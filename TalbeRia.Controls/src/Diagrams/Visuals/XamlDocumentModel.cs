/*
 * Builds WPF FlowDocuments from the core document model: XamlDocumentModel creates
 * XamlParagraphModel instances, and Build turns each one into a Paragraph block. Each paragraph
 * model stores its formatting changes as actions. An action runs at once if a paragraph has
 * already been built, and all stored actions run again on every later Build. As a result,
 * formatting set before or after Build ends up on the paragraph that Build returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Serialization;
using Splat;
using Telerik.Windows.Documents.Media;

namespace TalbeRia.Controls.Diagrams.Visuals
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public class XamlDocumentModel : DocumentModel
    {
        protected override IItemFactory<ParagraphModel> CreateParagraphModelFactory()
        {
            // Registers XamlParagraphModel under the name "Paragraph" with the base model's item
            // factory.
            return new SimpleItemFactory<ParagraphModel>("Paragraph", () => new XamlParagraphModel(this));
        }

        public override object Build()
        {
            var document = new System.Windows.Documents.FlowDocument();
            // The foreach cast throws for any paragraph that is not a XamlParagraphModel; this
            // class's factory and CreateParagraph create only that type.
            foreach (XamlParagraphModel p in Paragraphs)
            {
                document.Blocks.Add(p.Build());
            }

            return document;
        }

        public override ParagraphModel CreateParagraph()
        {
            return new XamlParagraphModel(this);
        }
    }

    public class XamlParagraphModel : ParagraphModel
    {
        /// <summary>
        /// Grows with every formatting change and is replayed in order, so the last change to a
        /// property wins.
        /// </summary>
        private readonly List<System.Action<Paragraph>> paragraphActions;

        /// <summary>
        /// The paragraph built most recently, or null before the first Build.
        /// </summary>
        private Paragraph paragraph;

        public XamlParagraphModel(XamlDocumentModel document)
            : base(document)
        {
            paragraphActions = new List<System.Action<Paragraph>>();
        }

        protected override IItemFactory<IInlineModel> CreateInlineModelFactory()
        {
            // Two inline kinds are known: "Run" creates text runs and "lb" creates line breaks.
            return new DictionaryItemFactory<IInlineModel>()
                .AddCreateFunction("Run", () => new XamlRunModel(this))
                .AddCreateFunction("lb", () => new XamlLineBreakModel());
        }

        protected override void OnTextAlignmentChanged(TalbeRia.Core.Diagrams.TextAlignment oldTextAlignment, TalbeRia.Core.Diagrams.TextAlignment newTextAlignment)
        {
            PerformParagraphOperation(paragraph => paragraph.TextAlignment = (System.Windows.TextAlignment)newTextAlignment);
        }

        protected override void OnLineSpacingChanged(LineSpacing oldLineSpacing, LineSpacing newLineSpacing)
        {
            PerformParagraphOperation(paragraph =>
            {
                // Relative spacing multiplies the font size the paragraph has when the action
                // runs, so its order relative to font-size actions matters. For example, 1.5 with
                // a FontSize of 16 DIP gives 24, which is then converted as points to 32 DIP.
                var spacing = paragraph.FontSize * newLineSpacing.Value;
                if (newLineSpacing.IsAbsolute)
                {
                    spacing = newLineSpacing.Value;
                }

                var nativeLineSpacing = global::Telerik.Windows.Documents.Media.Unit.PointToDip(spacing);

                TextOperations.SetLineSpacing(paragraph, nativeLineSpacing);
            });
        }

        protected override void OnFontFamilyChanged(string oldFontFamily, string newFontFamily)
        {
            PerformParagraphOperation(paragraph => paragraph.FontFamily = new System.Windows.Media.FontFamily(newFontFamily));
        }

        protected override void OnFontSizeChanged(float oldFontSize, float newFontSize)
        {
            PerformParagraphOperation(paragraph => paragraph.FontSize = global::Telerik.Windows.Documents.Media.Unit.PointToDip(newFontSize));
        }

        protected override void OnIsBoldChanged(bool old, bool value)
        {
            PerformParagraphOperation(paragraph => paragraph.FontWeight = value ? FontWeights.Bold : FontWeights.Normal);
        }

        protected override void OnIsItalicChanged(bool old, bool value)
        {
            PerformParagraphOperation(paragraph => paragraph.FontStyle = value ? FontStyles.Italic : FontStyles.Normal);
        }

        protected override void OnIsUnderlineChanged(bool old, bool value)
        {
        }

        protected override void OnTextColorChanged(System.Drawing.Color? oldTextColor, System.Drawing.Color? newTextColor)
        {
            // A null color is ignored, and the current foreground stays.
            if (!newTextColor.HasValue)
            {
                return;
            }

            PerformParagraphOperation(para => para.Foreground = newTextColor.Value.ToNativeBrush());
        }

        protected override void OnSpacingBeforeChanged(float oldSpacing, float newSpacing)
        {
            void Action(Paragraph paragraph)
            {
                // Only the top margin changes; the other sides keep their current values.
                paragraph.Margin = new Thickness(paragraph.Margin.Left,
                    (double)newSpacing,
                    paragraph.Margin.Right,
                    paragraph.Margin.Bottom);
            }

            PerformParagraphOperation(Action);
        }

        public Paragraph Build()
        {
            // Each Build creates a new paragraph and replaces the cached one, so later changes
            // reach only the newest paragraph. Alignment starts as Left before the recorded
            // actions run.
            paragraph = new Paragraph { TextAlignment = System.Windows.TextAlignment.Left };
            foreach (IXamlInlineModel run in Inlines)
            {
                paragraph.Inlines.Add(run.Build());
            }

            // Recorded formatting runs after the inlines are added, in the order it was recorded.
            foreach (var action in paragraphActions)
            {
                action(paragraph);
            }

            return paragraph;
        }

        private void PerformParagraphOperation(System.Action<Paragraph> action)
        {
            // The action is stored first, so that a later Build applies it again to the new
            // paragraph.
            paragraphActions.Add(action);
            if (paragraph != null)
            {
                action(paragraph);
            }
        }

        public override LineBreakModel CreateLineBreak()
        {
            return new XamlLineBreakModel();
        }

        public override RunModel CreateRun()
        {
            return new XamlRunModel(this);
        }
    }
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
}
