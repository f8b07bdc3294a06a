/*
 * Ties a diagram paragraph item to a WPF ParagraphShape, which the constructor creates and which
 * every base-class change hook (size, position, rotation, z-index, visibility, colors, border,
 * flip) then updates. Text arrives through SetText, which builds one styled paragraph, or through
 * the RTF and XAML setters; each of these replaces the FlowDocument through the Document property,
 * which hands it to the shape. Formatting is read back from a text range over the whole document,
 * either to build a scalable text item or to restyle new data-driven text. Edit mode is kept on
 * the shape and decides which context menu is returned.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Controls.Utils;
using Splat;
using Telerik.Windows.Documents.Media;
using Color = System.Drawing.Color;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;
using TextAlignment = TalbeRia.Core.Diagrams.TextAlignment;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// <see cref="ParagraphDiagramItem"/> with a visual representation based on WPF items.
    /// Uses a WPF <see cref="System.Windows.Documents.Paragraph"/> to visualize text.
    /// </summary>
    public class WpfParagraphDiagramItem : ParagraphDiagramItem, IVisualizableDiagramItem, ICommandExecutor, IEditableItem
    {
        /// <summary>
        /// Menu returned while the shape is not in edit mode; the null entries sit between groups
        /// of commands.
        /// </summary>
        private static readonly MenuInformation[] readOnlyMenuInfos = new MenuInformation[]
        {
            new MenuInformation("Edit Mode", ShapeCommands.ToggleEditModeCommand),
            null,
            new MenuInformation("Cut", ApplicationCommands.Cut),
            new MenuInformation("Copy", ApplicationCommands.Copy),
            null,
            new MenuInformation("Delete", ApplicationCommands.Delete),
            null,
            new MenuInformation("Convert to Scalable Text", ShapeCommands.ConvertToScalableCommand)
        };
        /// <summary>
        /// Menu returned while the shape is in edit mode; unlike the read-only menu it offers Undo,
        /// Redo and Paste, and Delete uses the text-editing command.
        /// </summary>
        private static readonly MenuInformation[] menuInfos = new MenuInformation[]
        {
            new MenuInformation("Undo", ApplicationCommands.Undo),
            new MenuInformation("Redo", ApplicationCommands.Redo),
            null,
            new MenuInformation("Exit Edit Mode", ShapeCommands.ToggleEditModeCommand),
            null,
            new MenuInformation("Cut", ApplicationCommands.Cut),
            new MenuInformation("Copy", ApplicationCommands.Copy),
            new MenuInformation("Paste", ApplicationCommands.Paste),
            new MenuInformation("Delete", System.Windows.Documents.EditingCommands.Delete)
        };
        /// <summary>
        /// Assign this through the Document property so that the shape always shows the current
        /// document.
        /// </summary>
        private System.Windows.Documents.FlowDocument document;

        private ParagraphShape visual;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public WpfParagraphDiagramItem()
        {
            // Every change hook writes to the shape, so it must exist before any property of the
            // item changes.
            InitializeVisual();
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Documents.FlowDocument"/> used to display text.
        /// </summary>
        public System.Windows.Documents.FlowDocument Document
        {
            get { return document; }
            set
            {
                // Reference comparison, so assigning the same instance again does not push it to
                // the shape a second time.
                if (document == value)
                {
                    return;
                }

                document = value;
                OnDocumentChanged(value);
            }
        }

        public UIElement Visual => visual;

        /// <summary>
        /// Data-driven items are read-only.
        /// </summary>
        public bool IsReadOnly => IsDataDriven;

        public bool IsInEditMode => visual.IsInEditMode;

        /// <summary>
        /// Creates a new FlowDocument object from the specified text.
        /// </summary>
        public System.Windows.Documents.FlowDocument CreateDocument(string text)
        {
            // Returns a document holding one unstyled paragraph and does not assign it to this
            // item.
            return new System.Windows.Documents.FlowDocument(CreateParagraph(text));
        }

        /// <summary>
        /// Creates a new Paragraph object from the specified text.
        /// </summary>
        public static System.Windows.Documents.Paragraph CreateParagraph(string text)
        {
            return new System.Windows.Documents.Paragraph(new Run(text));
        }

        /// <summary>
        /// Sets the text which should be displayed by this item.
        /// </summary>
        /// <param name="text">The text to display.</param>
        /// <param name="isBold">true, if the text should be displayed in a bold style.</param>
        /// <param name="isItalic">true, if the text should be displayed in an italics style.</param>
        /// <param name="isUnderline">true, if the text should be displayed in an underline style.</param>
        /// <param name="textColor">The color of the text to display.</param>
        /// <param name="fontFamily">The name of the font used to display text.</param>
        /// <param name="fontSize">The size of the font used to display text.</param>
        public override void SetText(string text, bool isBold = false, bool isItalic = false, bool isUnderline = false,
            Color textColor = default(Color), string fontFamily = "", double fontSize = Double.NaN,
            TextAlignment textAlignment = TextAlignment.Left)
        {
            var paragraph = CreateParagraph(text);
            // The cast maps by numeric value, so the core alignment enum must keep the same order
            // as the WPF enum.
            paragraph.TextAlignment = (System.Windows.TextAlignment)textAlignment;
            if (isBold)
            {
                paragraph.FontWeight = FontWeights.Bold;
            }

            if (isItalic)
            {
                paragraph.FontStyle = FontStyles.Italic;
            }

            if (isUnderline)
            {
                paragraph.TextDecorations = System.Windows.TextDecorations.Underline;
            }

            // The default (empty) color means no color was given, and the foreground is then
            // inherited.
            if (textColor != default(Color))
            {
                paragraph.Foreground = textColor.ToNativeBrush();
            }

            // A null or empty font name keeps the inherited font.
            if (!String.IsNullOrEmpty(fontFamily))
            {
                paragraph.FontFamily = new System.Windows.Media.FontFamily(fontFamily);
            }

            // NaN marks an unset size; sizes arrive in points and are converted to
            // device-independent pixels, e.g. 12 pt becomes 16 DIP.
            if (!Double.IsNaN(fontSize))
            {
                paragraph.FontSize = global::Telerik.Windows.Documents.Media.Unit.PointToDip(fontSize);
            }

            // Replaces any earlier content and, through the property setter, shows the new
            // paragraph in the shape.
            Document = new System.Windows.Documents.FlowDocument(paragraph);
        }


        /// <summary>
        /// Formatting is read from a range that spans the whole document, so each value reflects
        /// the document as a single unit. The new item comes from the graph's factory, and border,
        /// z-index and the state saved from this item are copied onto it.
        /// </summary>
        public override IScalableTextDiagramItem ConvertToScalableText()
        {
            var range = new TextRange(document.ContentStart, document.ContentEnd);

            var result = ((ILogicalItem)this).Graph.ItemFactory.CreateScalableTextDiagramItem();
            // TextRange.Text ends paragraphs with a line break, so trailing CR and LF characters
            // are trimmed, e.g. "Hi\r\n" becomes "Hi".
            result.Text = range.Text.TrimEnd(Environment.NewLine.ToCharArray());
            result.TextColor = range.GetPropertyValue(TextElement.ForegroundProperty).SafeDependencyPropertyCast<SolidColorBrush>()
                .Color.FromNative();
            result.FontFamily = range.GetPropertyValue(TextElement.FontFamilyProperty).SafeDependencyPropertyCast<FontFamily>().Source;
            result.TextAlignment = (TextAlignment)range.GetPropertyValue(Block.TextAlignmentProperty).SafeDependencyPropertyCast(System.Windows.TextAlignment.Left);
            result.IsBold = range.GetPropertyValue(TextElement.FontWeightProperty).SafeDependencyPropertyCast<FontWeight>() ==
                FontWeights.Bold;
            // Compares against the shared Underline collection by reference, so it is true only
            // when that same instance is set, as SetText does.
            result.IsUnderline = range.GetPropertyValue(System.Windows.Documents.Paragraph.TextDecorationsProperty) ==
                System.Windows.TextDecorations.Underline;
            result.IsItalic = range.GetPropertyValue(TextElement.FontStyleProperty).SafeDependencyPropertyCast<FontStyle>() ==
                FontStyles.Italic;
            result.BorderColor = BorderColor;
            result.BorderThickness = BorderThickness;
            result.SetZIndex(ZIndex);
            result.ApplyState(SaveState());
            return result;
        }

        /// <summary>
        /// Updates the data-driven properties of this item with new information from the given text.
        /// </summary>
        /// <param name="text">The new data-driven text.</param>
        public override void UpdateTextDataDrivenNextRecord(string text)
        {
            // Captures the current style first, so that text from the next record is shown with
            // the same formatting.
            var range = new TextRange(document.ContentStart, document.ContentEnd);

            var textColor = range.GetPropertyValue(TextElement.ForegroundProperty).SafeDependencyPropertyCast<SolidColorBrush>()
                .Color.FromNative();

            var fontFamily = range.GetPropertyValue(TextElement.FontFamilyProperty).SafeDependencyPropertyCast<FontFamily>().Source;

            TextAlignment alignment = (TextAlignment)range.GetPropertyValue(Block.TextAlignmentProperty).SafeDependencyPropertyCast(System.Windows.TextAlignment.Left);

            var isBold = range.GetPropertyValue(TextElement.FontWeightProperty).SafeDependencyPropertyCast<FontWeight>() ==
                FontWeights.Bold;

            var isUnderline = range.GetPropertyValue(System.Windows.Documents.Paragraph.TextDecorationsProperty) == System.Windows.TextDecorations.Underline;

            var isItalic = range.GetPropertyValue(TextElement.FontStyleProperty).SafeDependencyPropertyCast<FontStyle>() ==
                FontStyles.Italic;

            // Converted back to points because SetText converts points to DIP again, e.g. 16 DIP
            // becomes 12 pt and then 16 DIP.
            var fontSize = global::Telerik.Windows.Documents.Media.Unit.DipToPoint(range.GetPropertyValue(TextElement.FontSizeProperty).SafeDependencyPropertyCast<double>());

            SetText(text, isBold, isItalic, isUnderline, textColor, fontFamily, fontSize, alignment);
        }

        protected override DocumentModel CreateDocumentModel()
        {
            // The XAML model builds a FlowDocument from paragraph and inline models.
            return new XamlDocumentModel();
        }

        public void CancelEdit()
        {
            visual.IsInEditMode = false;
        }

        public void ExecuteCommand(System.Windows.Input.ICommand command, object parameter, ICommandAggregator aggregator)
        {
            // Only the edit-mode toggle is handled; any other command is ignored.
            if (command == ShapeCommands.ToggleEditModeCommand)
            {
                visual.IsInEditMode = !visual.IsInEditMode;
            }
        }

        public MenuInformation[] GetContextMenu()
        {
            return visual.IsInEditMode ? menuInfos : readOnlyMenuInfos;
        }

        protected override void OnSizeChanged(SizeF old, SizeF newSize)
        {
            // The shape follows the item's size exactly.
            visual.Width = newSize.Width;
            visual.Height = newSize.Height;
        }

        protected override void OnPositionChanged(PointF oldPosition, PointF newPosition)
        {
            // These attached properties affect layout only when the shape's parent is a Canvas.
            Canvas.SetLeft(visual, newPosition.X);
            Canvas.SetTop(visual, newPosition.Y);
        }

        protected override void OnRotationAngleChanged(float old, float value)
        {
            // A RotateTransform is created once, turning around the shape's center, and later
            // angle changes reuse it; any other kind of transform already present is replaced.
            var transform = Visual.RenderTransform as RotateTransform;
            if (transform == null)
            {
                transform = new RotateTransform();
                Visual.RenderTransform = transform;
                Visual.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            }

            transform.Angle = value;
        }

        protected override void OnZIndexChanged(int oldZIndex, int newZIndex)
        {
            // Panel.SetZIndex orders the shape among its siblings in the parent panel.
            Panel.SetZIndex(Visual, newZIndex);
        }

        protected override void OnIsVisibleChanged(bool old, bool value)
        {
            // Collapsed rather than Hidden, so a hidden item takes no layout space.
            visual.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        protected virtual void OnDocumentChanged(System.Windows.Documents.FlowDocument document)
        {
            visual.Document = document;
        }

        protected override void OnBackgroundChanged(Color? old, Color? newFill)
        {
            // A null color clears the brush.
            visual.Background = newFill?.ToNativeBrush();
        }

        protected override void OnBorderColorChanged(Color? old, Color? value)
        {
            visual.BorderBrush = value?.ToNativeBrush();
        }

        protected override void OnBorderThicknessChanged(float old, float value)
        {
            // A zero thickness clears the local value, so the shape's default border thickness
            // applies again.
            if (value != 0.0f)
            {
                visual.BorderThickness = new Thickness(value);
            }
            else
            {
                visual.ClearValue(Control.BorderThicknessProperty);
            }
        }


        protected override string GetDocumentAsRtf()
        {
            // The range covers the whole document; null is returned when it cannot be saved as
            // RTF.
            TextRange textRange = GetTextRange();

            if (!textRange.CanSave(DataFormats.Rtf))
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                textRange.Save(stream, DataFormats.Rtf);
                stream.Flush();
                // The encoding must match the one SetDocumentAsRtf uses, so that saved RTF loads
                // back unchanged.
                return Encoding.Default.GetString(stream.ToArray());
            }
        }

        protected override void SetDocumentAsRtf(string rtfText)
        {
            // A fresh, empty document is assigned through the property first, so the shape shows
            // it, and the RTF is then loaded into its range.
            Document = new System.Windows.Documents.FlowDocument();
            TextRange textRange = GetTextRange();

            if (!textRange.CanLoad(DataFormats.Rtf))
            {
                return;
            }

            using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(rtfText)))
            {
                textRange.Load(stream, DataFormats.Rtf);
            }
        }

        protected override void SetDocumentAsXaml(string xamlText)
        {
            // The XAML root must be a FlowDocument, otherwise the cast throws
            // InvalidCastException.
            Document = (System.Windows.Documents.FlowDocument)XamlReader.Parse(xamlText);
        }

        protected override void SetDocumentFromModel(DocumentModel model, bool keepModel)
        {
        }



        private void InitializeVisual()
        {
            // The shape is given a reference back to this item.
            visual = new ParagraphShape(this) { SnapsToDevicePixels = true };
        }

        private TextRange GetTextRange()
        {
            return new TextRange(document.ContentStart, document.ContentEnd);
        }

        protected override void OnFlipXChanged(bool oldValue, bool newValue)
        {
            // Flipping is delegated to the inherited helpers, which act on the shape.
            OnFlipX(newValue, Visual);
        }

        protected override void OnFlipYChanged(bool oldValue, bool newValue)
        {
            OnFlipY(newValue, Visual);
        }
    }
}
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
