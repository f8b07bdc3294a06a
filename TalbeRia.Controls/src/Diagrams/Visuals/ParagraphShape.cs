/*
 * A control that shows an editable rich-text paragraph for a diagram item. It hosts a RichTextBox
 * taken from its template and gives it the Document dependency property. It pairs the box's undo
 * stack with the diagram graph's UndoRedoService and re-raises the box's SelectionChanged and
 * TextChanged events as its own. OnApplyTemplate has to run before edit mode changes, because
 * OnIsInEditModeChanged uses the box without a null check.
 */
using TalbeRia.Controls.Diagrams.Visuals.UndoStack;
using TalbeRia.Controls.Utils;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams.Base;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace TalbeRia.Controls.Diagrams.Visuals
{
  public class ParagraphShape : EditableControl
  {
    private static string PART_RTB = "rtb";

    public static readonly DependencyProperty DocumentProperty =
        DependencyProperty.Register("Document", typeof(FlowDocument), typeof(ParagraphShape), new PropertyMetadata());

    private RichTextBox _rtb;

    static ParagraphShape()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ParagraphShape),
          new FrameworkPropertyMetadata(typeof(ParagraphShape)));
    }

    public ParagraphShape(IParagraphDiagramItem item)
        : base(item)
    {
    }

    public event RoutedEventHandler SelectionChanged;

    public event TextChangedEventHandler TextChanged;

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The template must contain a RichTextBox under this part name, because the lines that
      // follow use _rtb without a null check.
      _rtb = this.GetTemplateChild(PART_RTB) as RichTextBox;
      _rtb.ContextMenu = null;
      // The document is handed to the box only here, since the Document registration has no change
      // callback.
      _rtb.Document = Document;

      var undoWrapper = new TextBoxBaseUndoStackWrapper(_rtb);
      // DataContext must be an IDiagramItem, or reading Graph throws.
      var graph = (this.DataContext as IDiagramItem).Graph;

      var sync = new UndoStackSync(undoWrapper, graph.UndoRedoService);

      _rtb.SelectionChanged += _rtb_SelectionChanged;
      _rtb.TextChanged += _rtb_TextChanged;

      // The box's first visual child exists only once the box has loaded, so the Border's opacity
      // is set then.
      _rtb.ExecuteWhenLoaded(() =>
      {
        var border = VisualTreeHelper.GetChild(_rtb, 0) as Border;
        if (border != null)
          border.Opacity = 1.0;
      });
    }

    public System.Windows.Documents.FlowDocument Document
    {
      get { return (FlowDocument)GetValue(DocumentProperty); }
      set { SetValue(DocumentProperty, value); }
    }

    public TextSelection Selection
    {
      get
      {
        // Before the template is applied there is no box, so the selection is null.
        if (_rtb == null) return null;
        return _rtb.Selection;
      }
    }

    protected override void OnIsInEditModeChanged(bool oldMode, bool newMode)
    {
      _rtb.IsEnabled = newMode;
      if (newMode)
      {
        // Focus and caret placement are queued on the dispatcher, so they run after this handler
        // returns and put the caret at the end of the document.
        Dispatcher.BeginInvoke(new Action(() =>
        {
          _rtb.Focus();
          _rtb.CaretPosition = _rtb.Document.ContentEnd;
        }));
      }
    }

    private void _rtb_SelectionChanged(object sender, RoutedEventArgs e)
    {
      SelectionChanged?.Invoke(this, e);
    }

    private void _rtb_TextChanged(object sender, TextChangedEventArgs e)
    {
      TextChanged?.Invoke(this, e);
    }
  }
}
