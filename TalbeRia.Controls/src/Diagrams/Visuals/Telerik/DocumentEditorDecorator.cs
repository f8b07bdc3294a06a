/*
 * Formatting calls for a diagram item's Telerik rich text box pass through here, and each one goes
 * to the active document editor. When the item is not in edit mode, or the whole document is
 * selected, a matching command also rewrites the document's default span or paragraph style. Each
 * such command is keyed by the history entry the editor created, found by briefly listening to the
 * wrapped undo stack. Later Undo and Redo notifications for that key then replay the style change,
 * so the document history and the default style stay in step.
 */
using TalbeRia.Controls.Diagrams.Visuals.UndoStack;
using TalbeRia.Core.Diagrams.Commands;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using Telerik.Windows.Controls.RichTextBoxUI;
using BaselineAlignment = Telerik.Windows.Documents.Model.BaselineAlignment;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik {
  /// <summary>
  /// Every public formatting method follows the same pattern: an editor action, plus a factory for
  /// a style command, both handed to UndoCommand.
  /// </summary>
  public class DocumentEditorDecorator : IDocumentEditorEx {

    #region Fields

    /// <summary>
    /// The wrapped diagram item; all document, visual and edit-mode reads go through it.
    /// </summary>
    protected readonly TelerikParagraphDiagramItem _item;
    /// <summary>
    /// Adapts the document's History to UndoStackChanged events, and is re-pointed whenever the
    /// rich text box swaps documents.
    /// </summary>
    private readonly DocumentHistoryUndoStackWrapper _diagramItemUndoStack;
    /// <summary>
    /// Style commands that are currently applied, keyed by the history data the editor produced for
    /// the same change.
    /// </summary>
    private readonly Dictionary<object, IUndoableCommand> _diagramItemCommands;
    /// <summary>
    /// Style commands that have been undone and are waiting for a redo. These are cleared when a
    /// new history entry is created, because the redo branch is then gone.
    /// </summary>
    private readonly Dictionary<object, IUndoableCommand> _diagramItemUndoCommands;
    private readonly StyleUIHelper _styleUI;

    #endregion Fields

    #region Constructors

    public DocumentEditorDecorator(TelerikParagraphDiagramItem documentEditor) {
      _item = documentEditor;
      _diagramItemUndoStack = new DocumentHistoryUndoStackWrapper();
      // Subscribed before History is assigned, so the handler sees every notification from the
      // first document on.
      _diagramItemUndoStack.UndoStackChanged += DiagramItemUndoStack_UndoStackChanged;
      // The item may not have a document yet; Visual_DocumentChanged attaches the history once one
      // arrives.
      if (Document?.History != null)
        _diagramItemUndoStack.History = Document.History;
      _diagramItemCommands = new Dictionary<object, IUndoableCommand>();
      _diagramItemUndoCommands = new Dictionary<object, IUndoableCommand>();
      Visual.DocumentChanged += Visual_DocumentChanged;
      _styleUI = new StyleUIHelper(Visual);
    }

    #endregion Constructors

    #region Properties

    public RadDocument Document {
      get { return _item.Document; }
    }

    public RadRichTextBox Visual {
      get { return _item.Visual as RadRichTextBox; }
    }

    public IDocumentEditor Editor {
      get { return Visual.ActiveDocumentEditor; }
    }

    #endregion Properties

    #region Methods

    #region Public

    public virtual void ChangeFontFamily(FontFamily fontFamily) {
      void action() => Editor.ChangeFontFamily(fontFamily);
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, FontFamily>("Change font familly",
        Document.Style.SpanProperties,
        (style, ffamily) => style.FontFamily = ffamily, Document.Style.SpanProperties.FontFamily, fontFamily);
      // The old value passed to the command is read when the factory runs, which is after the
      // editor action.
      UndoCommand(action, createCommand);
    }

    public virtual void ChangeFontSize(double fontSize) {
      void action() => Editor.ChangeFontSize(fontSize);
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, double>("Change font size",
        Document.Style.SpanProperties,
        (style, fsize) => style.FontSize = fsize, Document.Style.SpanProperties.FontSize, fontSize);
      UndoCommand(action, createCommand);
    }

    public virtual void ChangeForeColor(Color color) {
      void action() => Editor.ChangeForeColor(color);
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, Color>("Change font color",
        Document.Style.SpanProperties,
        (style, fcolor) => style.ForeColor = fcolor, Document.Style.SpanProperties.ForeColor, color);
      UndoCommand(action, createCommand);
    }

    public virtual void IncrementFontSize() {
      void action() => Editor.IncrementFontSize();
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, double>("Increment font size",
        Document.Style.SpanProperties,
        (style, fsize) => style.FontSize = fsize, Document.Style.SpanProperties.FontSize, _styleUI.GetFontSizeOfSpanStyle().Value);
      UndoCommand(action, createCommand);
    }

    public virtual void DecrementFontSize() {
      void action() => Editor.DecrementFontSize();
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, double>("Decrement font size",
        Document.Style.SpanProperties,
        (style, fsize) => style.FontSize = fsize, Document.Style.SpanProperties.FontSize, _styleUI.GetFontSizeOfSpanStyle().Value);
      UndoCommand(action, createCommand);
    }

    public virtual void ChangeParagraphTextAlignment(RadTextAlignment alignment) {
      void action() => Editor.ChangeParagraphTextAlignment(alignment);
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<ParagraphProperties, RadTextAlignment>("Change text align",
        Document.Style.ParagraphProperties,
        (style, palignment) => style.TextAlignment = palignment, Document.Style.ParagraphProperties.TextAlignment, alignment);
      UndoCommand(action, createCommand);
    }

    public virtual void ChangeParagraphLineSpacing(double lineSpacing, LineSpacingType lineSpacingType) {
      void action() => Editor.ChangeParagraphLineSpacing(lineSpacing, lineSpacingType);
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<ParagraphProperties, Tuple<double, LineSpacingType>>("Change line spacing",
        Document.Style.ParagraphProperties,
        (style, pspacing) => {
          style.LineSpacing = pspacing.Item1;
          style.LineSpacingType = pspacing.Item2;
        }, Tuple.Create(Document.Style.ParagraphProperties.LineSpacing, Document.Style.ParagraphProperties.LineSpacingType), Tuple.Create(lineSpacing, lineSpacingType));
      UndoCommand(action, createCommand);
    }

    public virtual void ToggleBold() {
      void action() => Editor.ToggleBold();
      // Current weight is read before the action; anything other than Normal, including a missing
      // value, is recorded as toggling to Normal unless it already was Normal.
      FontWeight fw = _styleUI.GetFontWeightOfSpanStyle() ?? FontWeights.Normal;
      FontWeight newfw = fw == FontWeights.Normal ? FontWeights.Bold : FontWeights.Normal;
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, FontWeight>("Toggle bold",
        Document.Style.SpanProperties,
        (style, fweight) => style.FontWeight = fweight, fw, newfw);
      UndoCommand(action, createCommand);
    }

    public virtual void ToggleItalic() {
      void action() => Editor.ToggleItalic();
      FontStyle fs = _styleUI.GetFontStyleOfSpanStyle() ?? FontStyles.Normal;
      FontStyle newfs = fs == FontStyles.Normal ? FontStyles.Italic : FontStyles.Normal;
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, FontStyle>("Toggle italic",
        Document.Style.SpanProperties,
        (style, fstyle) => style.FontStyle = fstyle, fs, newfs);
      UndoCommand(action, createCommand);
    }

    public virtual void ToggleStrikethrough() {
      void action() => Editor.ToggleStrikethrough();
      // A missing strikethrough value counts as off, so the command records false → true.
      bool strike = _styleUI.GetStrikeThroughOfSpanStyle() ?? false;
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, bool>("Toggle strikethrough",
        Document.Style.SpanProperties,
        (style, striketrough) => style.Strikethrough = striketrough, strike, !strike);
      UndoCommand(action, createCommand);
    }

    public virtual void ToggleUnderline() {
      // Underline, subscript and superscript go through the rich text box itself rather than the
      // active editor.
      void action() => Visual.ToggleUnderline();
      // Any decoration other than None, for example a wavy line, toggles to None; only None
      // toggles to a plain line.
      IUnderlineUIDecorationProvider underline = _styleUI.GetUnderlineDecoration() ?? UnderlineTypes.None;
      IUnderlineUIDecorationProvider newDecoration = underline.Equals(UnderlineTypes.None) ? UnderlineTypes.Line : UnderlineTypes.None;
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, IUnderlineUIDecorationProvider>("Toggle underline",
        Document.Style.SpanProperties,
        (style, decoration) => style.UnderlineDecoration = decoration, underline, newDecoration);
      UndoCommand(action, createCommand);
    }

    public virtual void ToggleSubscript() {
      void action() => Visual.ToggleSubscript();
      // Superscript counts as not Baseline here, so toggling subscript on superscript text records
      // a change back to Baseline.
      BaselineAlignment current = _styleUI.GetBaselineAlignment() ?? BaselineAlignment.Baseline;
      BaselineAlignment newAlign = current == BaselineAlignment.Baseline ? BaselineAlignment.Subscript : BaselineAlignment.Baseline;
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, BaselineAlignment>("Toggle subscript",
        Document.Style.SpanProperties,
        (style, align) => style.BaselineAlignment = align, current, newAlign);
      UndoCommand(action, createCommand);
    }

    public virtual void ToggleSuperscript() {
      void action() => Visual.ToggleSuperscript();
      BaselineAlignment current = _styleUI.GetBaselineAlignment() ?? BaselineAlignment.Baseline;
      BaselineAlignment newAlign = current == BaselineAlignment.Baseline ? BaselineAlignment.Superscript : BaselineAlignment.Baseline;
      IUndoableCommand createCommand() => new UndoableValueDelegateCommand<SpanProperties, BaselineAlignment>("Toggle superscript",
        Document.Style.SpanProperties,
        (style, align) => style.BaselineAlignment = align, current, newAlign);
      UndoCommand(action, createCommand);
    }
    #endregion Public

    #region Private

    private void Visual_DocumentChanged(object sender, EventArgs e) {
      // Null when the new document is null, which detaches the wrapper from the old history.
      _diagramItemUndoStack.History = Document?.History;
    }

    /// <summary>
    /// Keeps the two dictionaries in line with the history: Undo moves a command from applied to
    /// undone, and Redo moves it back.
    /// </summary>
    private void DiagramItemUndoStack_UndoStackChanged(UndoAction action, object data) {
      if (action == UndoAction.Create)
        _diagramItemUndoCommands.Clear();
      else if (action == UndoAction.Clear) {
        _diagramItemCommands.Clear();
        _diagramItemUndoCommands.Clear();
      }
      // Entries that have no style command, which is most typing, or that carry no data, are
      // ignored.
      if (data == null || (!_diagramItemCommands.TryGetValue(data, out IUndoableCommand cmd) && !_diagramItemUndoCommands.TryGetValue(data, out cmd))) return;
      if (action == UndoAction.Undo) {
        cmd.Undo();
        _diagramItemCommands.Remove(data);
        _diagramItemUndoCommands.Add(data, cmd);
      } else if (action == UndoAction.Redo) {
        ((IDiagramItemCommand)cmd).Execute();
        _diagramItemUndoCommands.Remove(data);
        _diagramItemCommands.Add(data, cmd);
      }
    }

    /// <summary>
    /// Only the history entry created during action() is captured, so the command can be tied to
    /// that exact entry. If the action creates none, the style change still runs but is never
    /// undone with the history.
    /// </summary>
    private void UndoCommand(Action action, Func<IUndoableCommand> command) {
      object undoData = null;
      void dataUndoStackChanged(UndoAction s, object c) {
        if (s == UndoAction.Create)
          undoData = c;
      }
      // The handler is attached only around the action call, so Create events from other edits are
      // not picked up.
      _diagramItemUndoStack.UndoStackChanged += dataUndoStackChanged;
      action();
      _diagramItemUndoStack.UndoStackChanged -= dataUndoStackChanged;

      // Inside edit mode with a partial selection, only the selected text changes; the document
      // default style is left alone.
      if (_item.IsInEditMode && !IsAllSelectionEditor(Document))
        return;
      var undoable = command();
      ((IDiagramItemCommand)undoable).Execute();
      if (undoData != null)
        _diagramItemCommands.Add(undoData, undoable);
    }

    /// <summary>
    /// True only when there is exactly one selection range and it runs from the first to the last
    /// position in the document; multiple ranges, even ones covering everything, give false.
    /// </summary>
    private static bool IsAllSelectionEditor(RadDocument document) {
      var start = new DocumentPosition(document);
      var end = new DocumentPosition(document);
      start.MoveToFirstPositionInDocument();
      end.MoveToLastPositionInDocument();

      return document.Selection.Ranges.Count == 1
        && document.Selection.Ranges.First.StartPosition == start
        && document.Selection.Ranges.First.EndPosition == end;
    }

    #endregion Private

    #endregion Methods
  }
}
