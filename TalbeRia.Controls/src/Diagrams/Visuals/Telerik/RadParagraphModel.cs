/*
 * Maps a paragraph model onto a Telerik Paragraph. Each formatting change handler wraps its effect
 * in an action passed to RunInit. RunInit records the action and applies it right away if a
 * paragraph has already been built. Build creates a fresh paragraph with a numbered default style,
 * builds the inlines into it, and then replays every recorded action in order. As a result, later
 * changes win, and each rebuilt paragraph ends up with the same formatting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Splat;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Media;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Serialization;
using TextAlignment = TalbeRia.Core.Diagrams.TextAlignment;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik;

public class RadParagraphModel : ParagraphModel
{
    /// <summary>
    /// Changes are queued here and replayed on each new paragraph.
    /// </summary>
    private readonly List<Action<Paragraph>> postInitActions;

    /// <summary>
    /// Null until the first Build; after that it holds the latest built paragraph, which RunInit
    /// updates directly.
    /// </summary>
    private Paragraph paragraph;
    /// <summary>
    /// Used only to number the paragraph's style name.
    /// </summary>
    private int id;

    public RadParagraphModel(RadDocumentModel document, int id)
        : base(document)
    {
        this.id = id;
        postInitActions = new List<Action<Paragraph>>();
    }

    protected override IItemFactory<IInlineModel> CreateInlineModelFactory()
    {
        // Maps the element names "Run" and "lb" to run and line-break creation.
        return new DictionaryItemFactory<IInlineModel>()
            .AddCreateFunction("Run", () => CreateRun())
            .AddCreateFunction("lb", () => CreateLineBreak());
    }

    protected override void OnTextAlignmentChanged(TextAlignment oldTextAlignment, TextAlignment newTextAlignment)
    {
        RunInit(p => p.TextAlignment = newTextAlignment.FromNative());
    }

    protected override void OnLineSpacingChanged(LineSpacing oldLineSpacing, LineSpacing newLineSpacing)
    {
        RunInit(p =>
        {
            var style = p.Style.ParagraphProperties;
            // A null spacing is treated as single relative spacing, which is a multiple of 1 and
            // not absolute.
            newLineSpacing = newLineSpacing ?? new LineSpacing(1, false);
            if (newLineSpacing.IsAbsolute)
            {
                // Absolute spacing is held in points and converted to DIPs for an exact height;
                // for example, 18 points becomes 24 DIPs.
                style.LineSpacing = global::Telerik.Windows.Documents.Media.Unit.PointToDip(newLineSpacing.Value);
                style.LineSpacingType = LineSpacingType.Exact;
            }
            else
            {
                // Relative spacing is a multiple of the line height, so it is passed on unchanged
                // as Auto.
                style.LineSpacing = newLineSpacing.Value;
                style.LineSpacingType = LineSpacingType.Auto;
            }
        });
    }

    protected override void OnFontFamilyChanged(string oldFontFamily, string newFontFamily)
    {
        // A null or empty name stores null instead of constructing a FontFamily from it.
        RunInit(p => p.Style.SpanProperties.FontFamily = string.IsNullOrEmpty(newFontFamily) ? null : new System.Windows.Media.FontFamily(newFontFamily));
    }

    protected override void OnFontSizeChanged(float oldFontSize, float newFontSize)
    {
        // Sizes are held in points and converted to DIPs; for example, 12 points becomes 16 DIPs.
        RunInit(p => p.Style.SpanProperties.FontSize = global::Telerik.Windows.Documents.Media.Unit.PointToDip(newFontSize));
    }

    protected override void OnIsBoldChanged(bool old, bool value)
    {
        RunInit(p => p.Style.SpanProperties.FontWeight = value ? FontWeights.Bold : FontWeights.Normal);
    }

    protected override void OnIsItalicChanged(bool old, bool value)
    {
        RunInit(p => p.Style.SpanProperties.FontStyle = value ? FontStyles.Italic : FontStyles.Normal);
    }

    protected override void OnIsUnderlineChanged(bool old, bool value)
    {
        RunInit(p =>
        {
            if (value)
            {
                p.Style.SpanProperties.UnderlineDecoration = UnderlineTypes.Line;
            }
            else
            {
                p.Style.SpanProperties.UnderlineDecoration = UnderlineTypes.None;
            }
        });
    }

    protected override void OnTextColorChanged(Color? oldTextColor, Color? newTextColor)
    {
        // A null colour falls back to black before being converted.
        RunInit(p => p.Style.SpanProperties.ForeColor = (newTextColor ?? Color.Black).ToNative());
    }

    protected override void OnSpacingBeforeChanged(float oldSpacing, float newSpacing)
    {
        // The spacing value is passed through with no unit conversion, unlike font size and
        // absolute line spacing.
        RunInit(p => p.SpacingBefore = newSpacing);
    }

    public Paragraph Build()
    {
        // Each call replaces the stored paragraph, so only the newest one receives changes that
        // RunInit applies directly.
        paragraph = new Paragraph();
        var style = new StyleDefinition(paragraph)
        {
            Name = $"{Resources.Localization.TxtStyleName} {id}",
        };

        // Left alignment and the default style are applied first; the queued actions run
        // afterwards and take precedence over them.
        style.ParagraphProperties.TextAlignment = RadTextAlignment.Left;
        TelerikParagraphDiagramItem.ApplyDefaultStyle(style);
        
        paragraph.Style = style;

        // Every inline must implement IRadInlineModel; the cast throws otherwise.
        foreach (var inline in Inlines)
        {
            ((IRadInlineModel) inline).Build(paragraph.Inlines);
        }

        // Replaying after the inlines are built puts every recorded change on top of the default
        // style, in the order it was made.
        foreach (var action in postInitActions)
        {
            action(paragraph);
        }

        return paragraph;
    }

    /// <summary>
    /// Queues the change for Build and applies it now if the paragraph exists.
    /// </summary>
    private void RunInit(Action<Paragraph> action)
    {
        // Every change is kept, so a later Build replays the full sequence and the last value of
        // each property wins.
        postInitActions.Add(action);
        if (paragraph == null)
        {
            return;
        }

        action(paragraph);
    }

    public override LineBreakModel CreateLineBreak()
    {
        return new RadLineBreakModel();
    }

    public override RunModel CreateRun()
    {
        return new RadRunModel(this);
    }
}
