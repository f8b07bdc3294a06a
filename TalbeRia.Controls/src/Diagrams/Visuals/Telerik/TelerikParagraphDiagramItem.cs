/*
 * Shows a paragraph diagram item through a Telerik RadRichTextBox and keeps its RadDocument, undo
 * history and formatting properties in step with the diagram. Text arrives as a built RadDocument
 * (plain text, FlowDocument, XAML, RTF or a DocumentModel) and always enters through the Document
 * setter, which swaps it into the text box, moves event subscriptions and points the undo wrapper
 * at its history. Formatting values are read through RadDocumentPropertyProxy from the current
 * style of the text box. Commands go first to the item's own handler table and otherwise to the
 * current executor. That executor is the property proxy, which edits the rich text directly
 * through the editor, or a DocumentModelProxy, which edits paragraph models through undoable
 * commands while a document model is attached. Edit mode controls hit testing, keyboard focus and
 * whether the whole text is kept selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using TalbeRia.Controls.Diagrams.Visuals.UndoStack;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Data;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Shared;
using Splat;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;
using Telerik.Windows.Controls.RichTextBoxUI.Menus;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.FormatProviders.Txt;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Media;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using EWindow = System.Windows;
using BaselineAlignment = Telerik.Windows.Documents.Model.BaselineAlignment;
using Color = System.Drawing.Color;
using ContextMenuEventArgs = Telerik.Windows.Controls.RichTextBoxUI.Menus.ContextMenuEventArgs;
using FontFamily = System.Windows.Media.FontFamily;
using Paragraph = Telerik.Windows.Documents.Model.Paragraph;
using Point = System.Windows.Point;
using Section = Telerik.Windows.Documents.Model.Section;
using Span = Telerik.Windows.Documents.Model.Span;
using TextAlignment = TalbeRia.Core.Diagrams.TextAlignment;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik
{
	public partial class TelerikParagraphDiagramItem : ParagraphDiagramItem, IVisualizableDiagramItem, ICommandExecutor, IEditableItem
	{
		/// <summary>
		/// Names of the formatting properties this item adds; they drive serialization of field
		/// bindings, the available property set and the change notifications raised when content or
		/// caret changes.
		/// </summary>
		private static readonly string[] s__GetProperties;
		private static MenuInformation[] s_EditableContextMenuItems;
		/// <summary>
		/// Context menu for read-only (data-driven) items: no edit-mode toggle and no conversion
		/// entry; null entries sit between groups.
		/// </summary>
		private static MenuInformation[] s__ContextMenuItems;
		/// <summary>
		/// Created in InitializeVisual before the property proxy, because the proxy's StyleUIHelper
		/// wraps this text box.
		/// </summary>
		private RadRichTextBox _richTextBox;
		private RadDocument _document;
		/// <summary>
		/// Backing field for IsInEditMode; the text box's IsHitTestVisible is bound to it, so the
		/// box takes mouse input only in edit mode.
		/// </summary>
		private bool _isInEditMode;
		private RadDocumentPropertyProxy _propertyProxy;
		/// <summary>
		/// Receives commands not found in _commandHandlers; it starts as the property proxy,
		/// becomes a DocumentModelProxy while a document model is set, and returns to the property
		/// proxy when the model is removed.
		/// </summary>
		private ICommandExecutor _commandExecutor;
		/// <summary>
		/// Created on the first attach to a graph and kept afterwards; it links the undo wrapper to
		/// the graph controller's undo-redo service.
		/// </summary>
		private UndoStackSync _undoStackSync;
		/// <summary>
		/// Its History follows the current document's history, and is set to null while a document
		/// model is attached.
		/// </summary>
		private DocumentHistoryUndoStackWrapper _undoStackWrapper;
		/// <summary>
		/// Item-level command table filled by the virtual AddCommandHandlers; ExecuteCommand looks
		/// here before falling back to _commandExecutor.
		/// </summary>
		private IDictionary<ICommand, Action<object, ICommandAggregator>> _commandHandlers;
		private OverflowIndicatoAdorner _overflowAdorner;
		/// <summary>
		/// Editor decorator over this item; the property proxy reaches it through its Editor
		/// property.
		/// </summary>
		private IDocumentEditorEx _editor;
		/// <summary>
		/// Property-specific field expression factories used by CreateFieldExpression; names not
		/// listed here go to the base implementation.
		/// </summary>
		private static Dictionary<string, Func<Field, TelerikParagraphDiagramItem, FieldExpressionBase>> s_FieldExpressions;

		static TelerikParagraphDiagramItem()
		{
			s__GetProperties = new string[] { "TextColor", "TextAlignment", "FontFamily", "FontSize", "IsBold", "IsItalic", "IsUnderline", "LineSpacing", "IsStriketrough", "IsSubscript", "IsSuperScript", };
			s__ContextMenuItems = new[]
			{
				new MenuInformation(Resources.CutMenu, ApplicationCommands.Cut),
				new MenuInformation(Resources.CopyMenu, ApplicationCommands.Copy),
				null,
				new MenuInformation(Resources.DeleteMenu, ApplicationCommands.Delete),
			};
			s_EditableContextMenuItems = new[]
			{
				new MenuInformation(Resources.MakeNonEditableMenu, ShapeCommands.ToggleEditModeCommand),
				null,
				new MenuInformation(Resources.CutMenu, ApplicationCommands.Cut),
				new MenuInformation(Resources.CopyMenu, ApplicationCommands.Copy),
				null,
				new MenuInformation(Resources.DeleteMenu, ApplicationCommands.Delete),
				null,
				new MenuInformation(Resources.ConvertToRichTextMenu, ShapeCommands.ConvertToScalableCommand)
			};
			s_FieldExpressions = new Dictionary<string, Func<Field, TelerikParagraphDiagramItem, FieldExpressionBase>>
			{
				{ "TextColor", (field, target) => new CallbackFieldExpression(field, target, "TextColor", val => { if (target.Document != null) target._editor.ChangeForeColor(((Color) (val ?? Color.Black)).ToNative()); } ) },
			};
		}

		/// <summary>
		/// Order matters: InitializeVisual creates the text box and the property proxy that the
		/// rest depend on, and AddCommandHandlers is virtual, so an override runs here before a
		/// derived constructor body; _editor is assigned last, so Editor on the proxy is null until
		/// then.
		/// </summary>
		public TelerikParagraphDiagramItem()
		{
			InitializeVisual();
			InitializeCommandHandlers();
			_editor = new DocumentEditorDecorator(this);
		}

		public RadDocument Document
		{
			get { return _document; }
			// Assigning the instance already held is a no-op; any other value, including null,
			// goes through OnDocumentChanged.
			set
			{
				if (_document == value)
					return;

				_document = value;
				OnDocumentChanged(value);
			}
		}

		public EWindow.UIElement Visual
		{
			get { return _richTextBox; }
		}

		/// <summary>
		/// Mirrors IsDataDriven; a read-only item gets the shorter context menu and ToggleEditMode
		/// keeps it out of edit mode.
		/// </summary>
		public bool IsReadOnly
		{
			get { return this.IsDataDriven; }
		}

		public bool IsInEditMode
		{
			get { return _isInEditMode; }
			private set { this.SetProperty(ref _isInEditMode, value, OnIsInEditModeChanged, "IsInEditMode"); }
		}
		/// <summary>
		/// Builds a single section holding one paragraph with one span of the given text, with
		/// default paragraph spacing applied to the document style.
		/// </summary>
		public RadDocument CreateDocument(string text)
		{
			RadDocument radDocument = new RadDocument();
			ApplyDefaultStyle(radDocument.Style);

			Section section = new Section();
			Paragraph paragraph = new Paragraph();
			paragraph.Inlines.Add(new Span(text));
			section.Blocks.Add(paragraph);
			radDocument.Sections.Add(section);
			return radDocument;
		}

		/// <summary>
		/// The converted document's style is overwritten with the default spacing so imported text
		/// lays out like text built from a string.
		/// </summary>
		public RadDocument CreateDocument(FlowDocument document)
		{
			var radDocument = DocumentConverter.ConvertToRadDocument(document);
			ApplyDefaultStyle(radDocument.Style);

			return radDocument;
		}

		/// <summary>
		/// Formatting is written to the document style, not to the span, so it applies to the whole
		/// text; arguments left at their defaults (false, default Color, empty family, NaN size)
		/// leave the style untouched, while alignment is always set.
		/// </summary>
		public override void SetText(string text, bool isBold = false, bool isItalic = false, bool isUnderline = false,
			Color textColor = default(Color), string fontFamily = "", double fontSize = double.NaN, TextAlignment textAlignment = TextAlignment.Left)
		{
			var document = CreateDocument(text);
			if (isBold)
				document.Style.SpanProperties.FontWeight = FontWeights.Bold;

			if (isItalic)
				document.Style.SpanProperties.FontStyle = FontStyles.Italic;

			if (isUnderline)
				document.Style.SpanProperties.UnderlineDecoration = global::Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.Line;

			if (textColor != default(Color))
				document.Style.SpanProperties.ForeColor = textColor.ToNative();

			if (!string.IsNullOrEmpty(fontFamily))
				document.Style.SpanProperties.FontFamily = new FontFamily( fontFamily );

			// Points become device-independent pixels at 96/72, for example 12 pt gives 16 DIP.
			if (!double.IsNaN(fontSize))
				document.Style.SpanProperties.FontSize = global::Telerik.Windows.Documents.Media.Unit.PointToDip( fontSize );

			document.Style.ParagraphProperties.TextAlignment = textAlignment.FromNative();

			// History is cleared before the document is shown, so undo starts from this text.
			document.History.Clear();
			this.Document = document;
		}

		/// <summary>
		/// Rebuilds the document with new text while carrying over color, family, alignment, bold,
		/// underline, italic and size read from the current style through the property proxy.
		/// </summary>
		public override void UpdateTextDataDrivenNextRecord(string text)
		{
			var textColor = (Color) GetPropertyValue("TextColor");
			var fontFamily = (string) GetPropertyValue("FontFamily");
			var textAlignment = (TextAlignment) GetPropertyValue("TextAlignment");
			var isBold = (bool) GetPropertyValue("IsBold");
			var isUnderline = (bool) GetPropertyValue("IsUnderline");
			var isItalic = (bool) GetPropertyValue("IsItalic");
			var fontSize = (float) GetPropertyValue("FontSize");

			this.SetText(text, isBold, isItalic, isUnderline, textColor, fontFamily, fontSize, textAlignment);
		}
		
		/// <summary>
		/// After base data, writes the field binding of each formatting property as a string;
		/// properties with no binding yield null and are skipped.
		/// </summary>
		public override void Serialize(XmlSerializationInfo info)
		{
			base.Serialize(info);
			
			foreach (var field in s__GetProperties.Select(GetBaseFieldExpression).Where(p => p != null))
				info.AddProperty(field.PropertyName, field.ToString());
		}

		/// <summary>
		/// Only properties that are present and stored as field bindings are re-bound here; plain
		/// values are left to the base implementation.
		/// </summary>
		public override void Deserialize(XmlSerializationInfo info)
		{
			base.Deserialize(info);
			
			foreach (var property in s__GetProperties.Where(p => info.ContainsProperty(p)))
			{
				if (info.IsFieldProperty(property))
				{
					var field = info.ReadField(property);
					BindPropertyToField(property, field);
				}
			}
		}

		/// <summary>
		/// The model asks this item for property information.
		/// </summary>
		protected override DocumentModel CreateDocumentModel()
		{
			return new RadDocumentModel() { PropertyInfoProvider = this };
		}

		protected override FieldExpressionBase CreateFieldExpression(string property, Field field)
		{
			Func<Field, TelerikParagraphDiagramItem, FieldExpressionBase> factory;
			if (s_FieldExpressions.TryGetValue(property, out factory))
				return factory(field, this);

			return base.CreateFieldExpression(property, field);
		}

		/// <summary>
		/// Rebuilds the document with the text repeated newCount times, keeping the current
		/// formatting.
		/// </summary>
		protected override void OnTextDuplicateCountChanged(int oldCount, int newCount)
		{
			// Outside edit mode ResetSelection selects all text, so the selection normally holds
			// the whole text; trailing newline characters are trimmed.
			var oldText = _document.Selection.GetSelectedText().TrimEnd(Environment.NewLine.ToCharArray());
			// Text made for oldCount holds that many copies, each followed by two spaces; one copy
			// is taken back, so the new count is not applied to the copies already there.
			if (oldCount > 0)
			{
				// Example: oldCount 3 and "ab  ab  ab  " (12 chars) give 12 / 3 - 2 = 2, and three
				// copies of "ab" plus two spaces rebuild the text, so oldText becomes "ab"; text
				// that does not match the pattern is used whole as the unit.
				var length = oldText.Length / oldCount - 2;
				if (length >= 0 && string.Concat(Enumerable.Repeat(oldText.Substring(0, length) + "  ", oldCount)) == oldText)
					oldText = oldText.Substring(0, length);
			}

			var text = string.Empty;
			// Example: "ab" with newCount 2 gives "ab  ab  "; a newCount of zero gives empty text.
			for (var i = 0; i < newCount; i++)
				text += oldText + "  ";

			// All values are read before the document is replaced, because the proxy reads them
			// from the current document's style.
			var textColor = (Color) GetPropertyValue("TextColor");
			var fontFamily = (string) GetPropertyValue("FontFamily");
			var textAlignment = (TextAlignment) GetPropertyValue("TextAlignment");
			var isBold = (bool) GetPropertyValue("IsBold");
			var isUnderline = (bool) GetPropertyValue("IsUnderline");
			var isItalic = (bool) GetPropertyValue("IsItalic");
			var fontSize = (float) GetPropertyValue("FontSize");
			var lineSpacing = (float) GetPropertyValue("LineSpacing");
			var isSubscript = (bool) GetPropertyValue("IsSubscript");
			var isStrikethrough = (bool) GetPropertyValue("IsStriketrough");
			var isLineSpacingDefault = (bool) GetPropertyValue("LineSpacingIsDefault");

			var document = CreateDocument(text);
			if (isBold)
				document.Style.SpanProperties.FontWeight = FontWeights.Bold;

			if (isItalic)
				document.Style.SpanProperties.FontStyle = FontStyles.Italic;

			if (isUnderline)
				document.Style.SpanProperties.UnderlineDecoration = global::Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.Line;

			if (textColor != default(Color))
				document.Style.SpanProperties.ForeColor = textColor.ToNative();

			if (!string.IsNullOrEmpty(fontFamily))
				document.Style.SpanProperties.FontFamily = new FontFamily( fontFamily );

			if (!double.IsNaN(fontSize))
				document.Style.SpanProperties.FontSize = global::Telerik.Windows.Documents.Media.Unit.PointToDip( fontSize );

			document.Style.ParagraphProperties.TextAlignment = textAlignment.FromNative();
			document.Style.SpanProperties.Strikethrough = isStrikethrough;

			if (isSubscript)
                document.Style.SpanProperties.BaselineAlignment = BaselineAlignment.Subscript;

			// A positive, non-NaN spacing is applied as an exact line height.
			if (!double.IsNaN(lineSpacing) && lineSpacing > 0)
			{
				document.Style.ParagraphProperties.LineSpacing = lineSpacing;
                document.Style.ParagraphProperties.LineSpacingType = LineSpacingType.Exact;
			}

			// When the current spacing type is Auto, the type is set back to Auto while the
			// spacing value from above stays.
			if (isLineSpacingDefault)
				document.Style.ParagraphProperties.LineSpacingType = LineSpacingType.Auto;

            document.History.Clear();
			this.Document = document;
		}

		protected override ISet<string> GetAvailableProperties()
		{
			// Base names plus the formatting names; the set collapses names present in both.
			var properties = new HashSet<string>(base.GetAvailableProperties());
			properties.UnionWith(s__GetProperties);

			return properties;
		}

		protected override void OnDataSourceChanged(DataView oldSource, DataView newSource)
		{
			// Edit mode is left before the data source changes.
			IsInEditMode = false;
			base.OnDataSourceChanged(oldSource, newSource);
		}

		/// <summary>
		/// Names the proxy knows, including LineSpacingIsDefault, come from the current text style;
		/// other names go to the base implementation.
		/// </summary>
		public override object GetPropertyValue(string propertyName)
		{
			if (_propertyProxy.CanGetValue(propertyName))
				return _propertyProxy.GetValue(propertyName);

			return base.GetPropertyValue(propertyName);
		}

		/// <summary>
		/// The text goes over as plain text with trailing newlines trimmed, so only the single
		/// values the proxy reports for color, family, alignment, bold, underline and italic travel
		/// with it.
		/// </summary>
		public override IScalableTextDiagramItem ConvertToScalableText()
		{
			var scalableText = ((ILogicalItem) this).Graph.ItemFactory.CreateScalableTextDiagramItem();
			scalableText.Text = new TxtFormatProvider().Export(_document).TrimEnd(Environment.NewLine.ToCharArray());
			scalableText.TextColor = (Color) GetPropertyValue("TextColor");
			scalableText.FontFamily = (string) GetPropertyValue("FontFamily");
			scalableText.TextAlignment = (TextAlignment) GetPropertyValue("TextAlignment");
			scalableText.IsBold = (bool) GetPropertyValue("IsBold");
			scalableText.IsUnderline = (bool) GetPropertyValue("IsUnderline");
			scalableText.IsItalic = (bool) GetPropertyValue("IsItalic");
			scalableText.BorderColor = BorderColor;
			scalableText.BorderThickness = BorderThickness;
			scalableText.SetZIndex(ZIndex);
            scalableText.ApplyState(SaveState());

            return scalableText;
		}

		#region ICommandExecutor

		/// <summary>
		/// A command unknown to both the item table and the current executor has no effect, since
		/// both proxies ignore commands they have no handler for.
		/// </summary>
		public void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
		{
			Action<object, ICommandAggregator> commandHandler;
			if (_commandHandlers.TryGetValue(command, out commandHandler))
				commandHandler(parameter, aggregator);
			else if (_commandExecutor != null)
				_commandExecutor.ExecuteCommand(command, parameter, aggregator);
		}

		#endregion

		#region Context Menu

		public MenuInformation[] GetContextMenu()
		{
			if (IsReadOnly)
				return s__ContextMenuItems;

			return s_EditableContextMenuItems;
		}

		#endregion

		#region IEditableItem

		/// <summary>
		/// Also called when the item is deselected.
		/// </summary>
		public void CancelEdit()
		{
			this.IsInEditMode = false;
		}
		#endregion

		#region DiagramItemAdapter overrides
		protected override void OnSizeChanged(SizeF old, SizeF newSize)
		{
			_richTextBox.Width = newSize.Width;
			_richTextBox.Height = newSize.Height;
		}

		protected override void OnPositionChanged(PointF oldPosition, PointF newPosition)
		{
			Canvas.SetLeft(_richTextBox, newPosition.X);
			Canvas.SetTop(_richTextBox, newPosition.Y);
		}

		/// <summary>
		/// The RotateTransform is created on first use and centered on the middle of the box; later
		/// angle changes reuse it, and any other transform type found there is replaced.
		/// </summary>
		protected override void OnRotationAngleChanged(float old, float value)
		{
			var transform = this.Visual.RenderTransform as RotateTransform;
			if (transform == null)
			{
				transform = new RotateTransform();
				this.Visual.RenderTransform = transform;
				this.Visual.RenderTransformOrigin = new Point(0.5, 0.5);
			}

			transform.Angle = value;
		}

		protected override void OnZIndexChanged(int oldZIndex, int newZIndex)
		{
			Panel.SetZIndex(Visual, newZIndex);
		}

		protected override void OnIsVisibleChanged(bool old, bool value)
		{
			// Collapsed rather than Hidden, so the hidden box takes no layout space.
			_richTextBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Caret moves and content changes both raise change notifications for every formatting
		/// property, so values shown for the caret's position stay current; handlers move from the
		/// old document to the new one.
		/// </summary>
		protected virtual void OnDocumentChanged(RadDocument document)
		{
            var oldDocument = _richTextBox.Document;
			_richTextBox.Document = document;
			_undoStackWrapper.History = document.History;

            if (oldDocument != null)
			{
				oldDocument.CaretPosition.LocationChanged -= this.OnDocumentContentChanged;
				oldDocument.DocumentContentChanged -= OnDocumentContentChanged;
			}
            if (document != null)
			{
				document.CaretPosition.LocationChanged += this.OnDocumentContentChanged;
				document.DocumentContentChanged += OnDocumentContentChanged;
			}

			// Selection is reset only once the text box has loaded.
			VisualUtils.ExecuteWhenLoaded( this._richTextBox, OnRichTextBoxLoaded );
		}

		/// <summary>
		/// If both models are non-null, the second block wins: the DocumentModelProxy becomes the
		/// executor and the document history is detached so undo goes through aggregated commands.
		/// </summary>
		protected override void OnDocumentSourceChanged(DocumentModel oldDocumentModel, DocumentModel newDocumentModel)
		{
			if (oldDocumentModel != null)
			{
				_commandExecutor = _propertyProxy;
				_undoStackWrapper.History = _document?.History;
				oldDocumentModel.PropertyChanged -= OnDocumentModelPropertyChanged;
			}
			if (newDocumentModel != null)
			{
				_commandExecutor = new DocumentModelProxy(newDocumentModel, this);
				this._undoStackWrapper.History = null;
				newDocumentModel.PropertyChanged += OnDocumentModelPropertyChanged;
			}
		}

		protected override void OnBackgroundChanged(Color? old, Color? newFill)
		{
			// A null color clears the brush.
			_richTextBox.Background = newFill != null ? newFill.Value.ToNativeBrush() : null;
		}

		protected override void OnBorderColorChanged(Color? old, Color? value)
		{
			_richTextBox.BorderBrush = value != null ? value.Value.ToNativeBrush() : null;
		}

		/// <summary>
		/// Zero clears the local value so the control's default thickness applies instead of a
		/// thickness of zero.
		/// </summary>
		protected override void OnBorderThicknessChanged(float old, float value)
		{
			if (value != 0)
				_richTextBox.BorderThickness = new Thickness(value);
			else
				_richTextBox.ClearValue(Control.BorderThicknessProperty);
		}
		#endregion

		#region Virtual Methods
		protected override string GetDocumentAsRtf()
		{
			var provider = new RtfFormatProvider();
			return provider.Export(_document);
		}

		/// <summary>
		/// An empty RTF font table is replaced with one naming Segoe UI as font 5 before import;
		/// the imported document then replaces the current one.
		/// </summary>
		protected override void SetDocumentAsRtf(string rtfText)
		{
			var newContent = rtfText.Replace("{\\fonttbl}", "{\\fonttbl\\f5 Segoe UI;}");
			var provider = new RtfFormatProvider();
			var document = provider.Import(newContent);
			this.Document = document;
		}

		/// <summary>
		/// XAML is parsed to a FlowDocument, converted with default styling, exported to RTF and
		/// re-imported through SetDocumentAsRtf, so it ends on the same import path as RTF text.
		/// </summary>
		protected override void SetDocumentAsXaml(string xamlText)
		{
			var xamlDocument = (FlowDocument) XamlReader.Parse(xamlText);
			var doc = CreateDocument(xamlDocument);
			var provider = new RtfFormatProvider();
			var content = provider.Export(doc);
			this.SetDocumentAsRtf(content);
		}
		protected override void SetDocumentFromModel(DocumentModel model, bool keepModel)
		{
			var document = (RadDocument) model.Build();
			Document = document;
		}

		/// <summary>
		/// Deselection always leaves edit mode.
		/// </summary>
		protected override void OnIsSelectedChanged(bool old, bool value)
		{
			base.OnIsSelectedChanged(old, value);
			if (!value)
				CancelEdit();
		}
		protected override void OnAttachedToGraph(IGraphController controller)
		{
			base.OnAttachedToGraph(controller);
			// Created only once; later attachments keep the first controller's undo-redo service.
			if (_undoStackSync == null)
				_undoStackSync = new UndoStackSync( _undoStackWrapper, controller.UndoRedoService );
		}
		#endregion

		#region Edit Mode
		/// <summary>
		/// Without a document nothing happens; entering edit mode focuses the box and puts the
		/// caret at the end, leaving it queues a reset that selects all text and scrolls to the
		/// top.
		/// </summary>
		protected virtual void OnIsInEditModeChanged(bool oldValue, bool editMode)
		{
			if (_document == null)
				return;

			if (editMode)
			{
				EWindow.Input.Keyboard.Focus(_richTextBox);
				_document.CaretPosition.MoveToLastPositionInDocument();
			}
			else
				_richTextBox.Dispatcher.BeginInvoke(new Action(ResetSelection));
		}
		#endregion

		#region Initialization
		private void InitializeVisual()
		{
			this._richTextBox = new RadRichTextBox();
			(_richTextBox.ContextMenu as global::Telerik.Windows.Controls.RichTextBoxUI.ContextMenu).Showing += OnContextMenuShowing;

			#region IsHitTestVisible
			var hitTestBinding = new Binding("IsInEditMode") { Source = this, Mode = BindingMode.OneWay };
			_richTextBox.SetBinding(EWindow.UIElement.IsHitTestVisibleProperty, hitTestBinding);
			#endregion

			this._propertyProxy = new RadDocumentPropertyProxy( this );
			this._commandExecutor = _propertyProxy;
			this._undoStackWrapper = new DocumentHistoryUndoStackWrapper();
			this._undoStackWrapper.UndoStackChanged += OnUndoStackChanged;

			// A zero height keeps the selection mini toolbar from showing.
			var selectionMiniToolBar = this._richTextBox.SelectionMiniToolBar as SelectionMiniToolBar;
			if (selectionMiniToolBar != null)
				selectionMiniToolBar.Height = 0;

			this._overflowAdorner = new OverflowIndicatoAdorner(_richTextBox);

			// The overflow adorner is registered only after a size change has produced a vertical
			// scroll bar, since its binding reads that bar.
			VisualUtils.ExecuteWhenEvent( this._richTextBox, FrameworkElement.SizeChangedEvent, c => c.VerticalScrollBar != null, RegisterOverflowAdorner ); 
		}

		/// <summary>
		/// Combines three inputs for the adorner's visibility: whether the scroll bar maximum is
		/// above zero (content overflows), whether the item is out of edit mode, and whether it is
		/// read-only.
		/// </summary>
		private BindingBase CreateOverflowIndicatorBinding()
		{
			var isInputEmpty = new Binding
			{
				Path = new PropertyPath(System.Windows.Controls.Primitives.RangeBase.MaximumProperty),
				Source = _richTextBox.VerticalScrollBar,
				Mode = BindingMode.OneWay,
				Converter = new GreatherThanConverter(),
				ConverterParameter = 0
			};

			var isNotInEditMode = new Binding("IsInEditMode") { Source = this, Converter = new BooleanNotConverter(), Mode = BindingMode.OneWay };

			var isReadOnly = new Binding("IsReadOnly") { Source = this, Mode = BindingMode.OneWay };

			return new MultiBinding()
			{
				Converter = new BooleanToVisibilityMultiValueConverter(),
				Mode = BindingMode.OneWay,
				Bindings =
				{
					isInputEmpty,
					isNotInEditMode,
					isReadOnly
				}
			};
		}

		private void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A model property change relayouts the editor so the new formatting shows.
			_richTextBox.UpdateEditorLayout();
		}

		private void OnDocumentContentChanged(object sender, EventArgs e)
		{
			foreach (var property in s__GetProperties)
				this.NotifyPropertyChanged(property);
		}
		#endregion

		#region Virtual Methods
		/// <summary>
		/// Derived classes can register more handlers; Dictionary.Add throws on a command already
		/// present, so a command can be registered only once.
		/// </summary>
		protected virtual void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
		{
			commandHandlers.Add(ShapeCommands.ToggleEditModeCommand, ToggleEditMode);

			commandHandlers.Add(EditingCommands.ChangeBackgroundCommand, OnChangeBackgroundCommand);
			commandHandlers.Add(EditingCommands.ChangeBorderColorCommand, OnChangeBorderColorCommand);
			commandHandlers.Add(EditingCommands.ChangeBorderThicknessCommand, OnChangeBorderThicknessCommand);
			commandHandlers.Add(EditingCommands.DuplicateTextCommand, OnDuplicateTextCommand);
		}

		protected override void CenterContentVertically()
		{
			base.CenterContentVertically();

			// The first block is centered after the text box has loaded, when it can be measured.
			VisualUtils.ExecuteWhenLoaded( this._richTextBox, CenterFirstBlockVertically );
		}

		protected override void ChangeBackground(object parameter, ICommandAggregator aggregator)
		{
			// Routed through ExecuteCommand, so the item table or the current executor decides how
			// it is handled.
			this.ExecuteCommand(EditingCommands.ChangeBackgroundCommand, parameter, aggregator);
		}

		protected override void ChangeTextColor(object parameter, ICommandAggregator aggregator)
		{
			// ChangeTextColorCommand is not in the item table, so it reaches the current executor.
			this.ExecuteCommand(EditingCommands.ChangeTextColorCommand, parameter, aggregator);
		}
		#endregion

		#region RadDocumentPropertyProxy
		public partial class RadDocumentPropertyProxy : ICommandExecutor
		{
			/// <summary>
			/// Getters read the text box's current span and paragraph style through StyleUIHelper;
			/// missing values fall back to false, 0, Auto or black.
			/// </summary>
			private readonly Dictionary<string, Func<object>> _valueGetters;
			private readonly StyleUIHelper _styleHelper;
			private readonly TelerikParagraphDiagramItem _item;

			public RadDocumentPropertyProxy(TelerikParagraphDiagramItem item)
			{
				_item = item;
				this._styleHelper = new StyleUIHelper(item._richTextBox);

				this._valueGetters = new Dictionary<string, Func<object>>
				{
					{ "IsBold", () => _styleHelper.GetFontWeightOfSpanStyle() == FontWeights.Bold },
					{ "IsItalic", () => _styleHelper.GetFontStyleOfSpanStyle() == FontStyles.Italic },
					{ "IsUnderline", () => _styleHelper.GetUnderline() ?? false },
					{ "IsStriketrough", () => _styleHelper.GetStrikeThroughOfSpanStyle() ?? false },
					{ "IsSubscript", () => _styleHelper.GetBaselineAlignment() == BaselineAlignment.Subscript },
					{ "IsSuperScript", () => _styleHelper.GetBaselineAlignment() == BaselineAlignment.Superscript },
					{ "FontSize", () => Convert.ToSingle( global::Telerik.Windows.Documents.Media.Unit.DipToPoint( _styleHelper.GetFontSizeOfSpanStyle() ?? 0 ) ) },
					{ "FontFamily", () => _styleHelper.GetFontFamilyOfSpanStyle()?.Source },
					{ "TextAlignment", GetTextAlignment },
					{ "TextColor", () => _styleHelper.GetForeColorOfSpanStyle()?.FromNative() ?? Color.Black },
					{ "LineSpacing", () => Convert.ToSingle( _styleHelper.GetLineSpacingOfParagraphStyle() ?? 0 ) },
					{ "LineSpacingIsDefault", () => (_styleHelper.GetLineSpacingTypeOfParagraphStyle() ?? LineSpacingType.Auto) == LineSpacingType.Auto },
				};
			}

	#region Command Handlers
			/// <summary>
			/// Null or NaN sizes are ignored; others are converted from points to DIPs before the
			/// editor applies them.
			/// </summary>
			private static void ChangeFontSize(RadDocumentPropertyProxy proxy, object parameter)
			{
				if (parameter == null)
					return;

				var fontSize = Convert.ToDouble(parameter);
				if (double.IsNaN(fontSize))
					return;

				proxy.Editor.ChangeFontSize(global::Telerik.Windows.Documents.Media.Unit.PointToDip(fontSize));
			}
			/// <summary>
			/// Null or NaN values are ignored; the spacing is applied with the Auto spacing type.
			/// </summary>
			private static void ChangeLineSpacing(RadDocumentPropertyProxy proxy, object parameter)
			{
				if (parameter == null)
					return;

				var lineSpacing = Convert.ToDouble(parameter);
				if (double.IsNaN(lineSpacing))
					return;

				proxy.Editor.ChangeParagraphLineSpacing(Convert.ToDouble(lineSpacing), LineSpacingType.Auto);
			}
	#endregion
	#region Properties
			public bool CanGetValue(string property)
			{
				return _valueGetters.ContainsKey(property);
			}

			public IDocumentEditorEx Editor
			{
				get { return _item._editor; }
			}

			public TelerikParagraphDiagramItem Item
			{
				get { return _item; }
			}
			#endregion

			/// <summary>
			/// Unknown names return null.
			/// </summary>
			public object GetValue(string property)
			{
				Func<object> getter;
				if (!_valueGetters.TryGetValue(property, out getter))
					return null;

				return getter();
			}

			/// <summary>
			/// The aggregator is unused here; edits go straight to the editor, so their undo lives
			/// in the document history.
			/// </summary>
			public void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
			{
				Action<RadDocumentPropertyProxy, object> commandHandler;
				if (s_CommandHandlers.TryGetValue(command, out commandHandler))
					commandHandler(this, parameter);
			}

			private static readonly Dictionary<ICommand, Action<RadDocumentPropertyProxy, object>> s_CommandHandlers = new Dictionary<ICommand, Action<RadDocumentPropertyProxy, object>>
			{
				{ System.Windows.Documents.EditingCommands.ToggleBold, (proxy, parameter) => proxy.Editor.ToggleBold() },
				{ System.Windows.Documents.EditingCommands.ToggleItalic, (proxy, parameter) => proxy.Editor.ToggleItalic() },
				{ System.Windows.Documents.EditingCommands.ToggleUnderline, (proxy, parameter) => proxy.Editor.ToggleUnderline() },
				{ System.Windows.Documents.EditingCommands.ToggleSubscript, (proxy, parameter) => proxy.Editor.ToggleSubscript() },
				{ System.Windows.Documents.EditingCommands.ToggleSuperscript, (proxy, parameter) => proxy.Editor.ToggleSuperscript() },
				{ EditingCommands.ToggleStriketroughCommand, (proxy, parameter) => proxy.Editor.ToggleStrikethrough() },
				{ System.Windows.Documents.EditingCommands.AlignLeft, (proxy, parameter) => proxy.Editor.ChangeParagraphTextAlignment(RadTextAlignment.Left) },
				{ System.Windows.Documents.EditingCommands.AlignCenter, (proxy, parameter) => proxy.Editor.ChangeParagraphTextAlignment(RadTextAlignment.Center) },
				{ System.Windows.Documents.EditingCommands.AlignRight, (proxy, parameter) => proxy.Editor.ChangeParagraphTextAlignment(RadTextAlignment.Right) },
				{ System.Windows.Documents.EditingCommands.AlignJustify, (proxy, parameter) => proxy.Editor.ChangeParagraphTextAlignment(RadTextAlignment.Justify) },
				{ System.Windows.Documents.EditingCommands.IncreaseFontSize, (proxy, parameter) => proxy.Editor.IncrementFontSize() },
				{ System.Windows.Documents.EditingCommands.DecreaseFontSize, (proxy, parameter) => proxy.Editor.DecrementFontSize() },
				{ EditingCommands.ChangeFontFamilyCommand, (proxy, parameter) => proxy.Editor.ChangeFontFamily(new FontFamily((parameter as System.Drawing.FontFamily).Name)) },
				{ EditingCommands.ChangeTextColorCommand, (proxy, parameter) => { proxy.Item.SetProperty("TextColor", parameter, val => proxy.Editor.ChangeForeColor(((Color)(val ?? Color.Black)).ToNative()) ); } },
				{ EditingCommands.ChangeFontSizeCommand, ChangeFontSize },
				{ EditingCommands.ChangeLineSpacingCommand, ChangeLineSpacing },
			};

		}
		#endregion

		#region DocumentModelProxy
		/// <summary>
		/// Each edit becomes an UndoableValueDelegateCommand holding the old common value and the
		/// new one, added to the aggregator and applied to every paragraph of the model.
		/// </summary>
		public class DocumentModelProxy : ICommandExecutor
		{
			private DocumentModel _model;
			private TelerikParagraphDiagramItem _item;

			private static readonly Dictionary<ICommand, Action<DocumentModelProxy, object, ICommandAggregator>> s_CommandHandlers = new Dictionary<ICommand, Action<DocumentModelProxy, object, ICommandAggregator>>
			{
				{ System.Windows.Documents.EditingCommands.ToggleBold, ToggleBold },
				{ System.Windows.Documents.EditingCommands.ToggleItalic, ToggleItalic },
				{ System.Windows.Documents.EditingCommands.ToggleUnderline, ToggleUnderline },
				{ System.Windows.Documents.EditingCommands.AlignLeft, (proxy, parameter, aggregator) => ChangeAlignment(proxy, aggregator, TextAlignment.Left) },
				{ System.Windows.Documents.EditingCommands.AlignCenter, (proxy, parameter, aggregator) => ChangeAlignment(proxy, aggregator, TextAlignment.Center) },
				{ System.Windows.Documents.EditingCommands.AlignRight, (proxy, parameter, aggregator) => ChangeAlignment( proxy, aggregator, TextAlignment.Right) },
				{ System.Windows.Documents.EditingCommands.AlignJustify, (proxy, parameter, aggregator) => ChangeAlignment(proxy, aggregator, TextAlignment.Justify) },
				{ System.Windows.Documents.EditingCommands.IncreaseFontSize, IncreaseFontSize },
				{ System.Windows.Documents.EditingCommands.DecreaseFontSize, DecreaseFontSize },
				{ EditingCommands.ChangeFontFamilyCommand, ChangeFontFamily },
				{ EditingCommands.ChangeTextColorCommand, ChangeTextColor },
				{ EditingCommands.ChangeFontSizeCommand, ChangeFontSize },
				{ EditingCommands.ChangeLineSpacingCommand, (proxy, parameter, aggregator) =>
				{
					// The old value is the paragraphs' common spacing; the new one is the
					// parameter as a float with the second LineSpacing argument false.
					aggregator.Add( new UndoableValueDelegateCommand<DocumentModelProxy, LineSpacing>(
						"Change Line Spacing", proxy, (i, v) => i.ForEachParagraph((p) => p.LineSpacing = v), GetCommonValue(proxy, p => p.LineSpacing), new LineSpacing(Convert.ToSingle(parameter), false) ) );
				} }
			};

			#region Commands
			private static readonly CommonPropertyValueAggregator s_ValueAggregator = new CommonPropertyValueAggregator();

			/// <summary>
			/// Aggregates the selected value over all paragraphs with default(T) passed as the
			/// fallback.
			/// </summary>
			private static T GetCommonValue<T>(DocumentModelProxy proxy, Func<ParagraphModel, T> selector) => s_ValueAggregator.Aggregate(proxy._model.Paragraphs.Select(selector), default(T));
			
			private static void ToggleBold(DocumentModelProxy proxy, object parameter, ICommandAggregator aggregator)
			{
				// The new value is the negation of the common value, so one command sets the same
				// state on every paragraph.
				var existing = GetCommonValue(proxy, p => p.IsBold);
				aggregator.Add(new UndoableValueDelegateCommand<DocumentModelProxy, bool>("Bold", proxy, (i, v) => i.ForEachParagraph((p) => p.IsBold = v), existing, !existing));
			}

			private static void ToggleItalic(DocumentModelProxy proxy, object parameter, ICommandAggregator aggregator)
			{
				var existing = GetCommonValue(proxy, p => p.IsItalic);
				aggregator.Add(new UndoableValueDelegateCommand<DocumentModelProxy, bool>("Italic", proxy, (i, v) => i.ForEachParagraph((p) => p.IsItalic = v), existing, !existing));
			}

			private static void ToggleUnderline(DocumentModelProxy proxy, object parameter, ICommandAggregator aggregator)
			{
				var existing = GetCommonValue(proxy, p => p.IsUnderline);
				aggregator.Add(new UndoableValueDelegateCommand<DocumentModelProxy, bool>("Underline", proxy, (i, v) => i.ForEachParagraph((p) => p.IsUnderline = v), existing, !existing));
			}

			/// <summary>
			/// Both steps set the color directly; no command is added to the aggregator.
			/// </summary>
			private static void ChangeTextColor(DocumentModelProxy proxy, object parameter, ICommandAggregator aggregator)
			{
				proxy.ForEachParagraph(p => p.SetProperty(() => p.TextColor, parameter));
				proxy._item.SetProperty("TextColor", parameter, val =>
				{
					proxy.ForEachParagraph(p => p.TextColor = (Color?)val);
				});
			}

			private static void ChangeFontSize(DocumentModelProxy proxy, object parameter, ICommandAggregator aggregator)
			{
				if (parameter == null)
					return;

				// Null is ignored; other values are converted to float before ChangeFontSize
				// checks them.
				var newSize = Convert.ToSingle(parameter);
				var oldSize = GetCommonValue(proxy, p => p.FontSize);

				proxy.ChangeFontSize(oldSize, newSize, aggregator);
			}

			private static void IncreaseFontSize(DocumentModelProxy proxy, object parameter, ICommandAggregator aggregator)
			{
				// Pre-increment on the local copy makes old and new differ by one, for example 12
				// becomes 13.
				float fontSize = GetCommonValue(proxy, p => p.FontSize);
				proxy.ChangeFontSize(fontSize, ++fontSize, aggregator);
			}

			private static void DecreaseFontSize(DocumentModelProxy proxy, object parameter, ICommandAggregator aggregator)
			{
				float fontSize = GetCommonValue(proxy, p => p.FontSize);
				// For example 12 becomes 11; from 0 the new size -1 is rejected by ChangeFontSize.
				proxy.ChangeFontSize(fontSize, --fontSize, aggregator);
			}

			private static void ChangeFontFamily(DocumentModelProxy proxy, object parameter, ICommandAggregator aggregator)
			{
				// A parameter that is not a System.Drawing.FontFamily, or has an empty name, is
				// ignored.
				var fontFamily = (parameter as System.Drawing.FontFamily)?.Name;

				if (String.IsNullOrEmpty(fontFamily))
					return;

				var existing = GetCommonValue( proxy, p => p.FontFamily );
				aggregator.Add(new UndoableValueDelegateCommand<DocumentModelProxy, string>("FontFamily", proxy, (i, v) => i.ForEachParagraph(p => p.FontFamily = v), existing, fontFamily));
			}

			private static void ChangeAlignment(DocumentModelProxy proxy, ICommandAggregator aggregator, TextAlignment alignment)
			{
				var existing = GetCommonValue(proxy, p => p.TextAlignment);
				IUndoableCommand command = new UndoableValueDelegateCommand<DocumentModelProxy, TextAlignment>(("Alignment " + alignment.ToString()), proxy, (i, v) => i.ForEachParagraph(p => p.TextAlignment = v), existing, alignment);
				aggregator.Add(command);
			}
			#endregion

			public DocumentModelProxy(DocumentModel target, TelerikParagraphDiagramItem item)
			{
				_model = target;
				_item = item;
			}

			public void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
			{
				Action<DocumentModelProxy, object, ICommandAggregator> commandHandler;
				if (s_CommandHandlers.TryGetValue(command, out commandHandler))
					commandHandler(this, parameter, aggregator);
			}
			
			private void ForEachParagraph(Action<ParagraphModel> action)
			{
				foreach (var paragraph in this._model.Paragraphs)
					action(paragraph);
			}

			private void ChangeFontSize(float oldFontSize, float newFontSize, ICommandAggregator aggregator)
			{
				// NaN or negative sizes add no command; zero is accepted.
				if (float.IsNaN(newFontSize) || newFontSize < 0)
					return;

				var command = new UndoableValueDelegateCommand<DocumentModelProxy, float>("Font size", this, (i, v) =>
				{
					i.ForEachParagraph(p => p.FontSize = v);
				}, oldFontSize, newFontSize);
				aggregator.Add(command);
			}
		}
		#endregion

		#region Private Methods

		private void InitializeCommandHandlers()
		{
			this._commandHandlers = new Dictionary<ICommand, Action<object, ICommandAggregator>>();
			this.AddCommandHandlers(this._commandHandlers);
		}

		private void OnUndoStackChanged(UndoAction action, object parameter)
		{
			// Outside edit mode an undo or redo selects all text again so later commands cover the
			// whole text.
			if (!this.IsInEditMode)
				ResetSelection();
		}

		private void ResetSelection()
		{
			// Select-all is queued on the dispatcher while the scroll reset runs at once.
			Dispatcher.CurrentDispatcher.BeginInvoke(new Action(SelectAllText));
			_richTextBox.ScrollToHorizontalOffset(0);
			_richTextBox.ScrollToVerticalOffset(0);
		}

		private void OnContextMenuShowing(object sender, ContextMenuEventArgs e)
		{
			// Removes the rich text box's own clipboard group from its context menu.
			var textClipboardMenuGroup = e.ContextMenuGroupCollection.SingleOrDefault(x => x.Type == ContextMenuGroupType.ClipboardCommands);
			if (textClipboardMenuGroup != null)
				e.ContextMenuGroupCollection.Remove(textClipboardMenuGroup);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Zero spacing after paragraphs and single, automatic line spacing.
		/// </summary>
		internal static void ApplyDefaultStyle(StyleDefinition style)
		{
			style.ParagraphProperties.SpacingAfter = 0;
			style.ParagraphProperties.LineSpacing = 1;
			style.ParagraphProperties.LineSpacingType = LineSpacingType.Auto;
		}

		private FieldExpressionBase GetBaseFieldExpression(string property)
		{
			// Calls the base binding lookup.
			return base.GetPropertyBinding(property);
		}

		private void OnRichTextBoxLoaded()
		{ ResetSelection(); }


		private void RegisterOverflowAdorner()
		{
			VisualUtils.RegisterAdorner(_richTextBox, _overflowAdorner, CreateOverflowIndicatorBinding());
		}

		private void ToggleEditMode(object parameter, ICommandAggregator aggregator)
		{
			// A read-only item is always forced out of edit mode; otherwise a non-null parameter
			// sets the mode and null toggles it.
			IsInEditMode = !this.IsReadOnly && ( parameter != null ? System.Convert.ToBoolean( parameter ) : ! this.IsInEditMode );
		}

		private void OnChangeBackgroundCommand(object parameter, ICommandAggregator aggregator)
		{
			// Records old and new values so the change can be undone through the aggregator.
			aggregator.Add(new UndoableValueDelegateCommand<IParagraphDiagramItem, object>("Background", this, (i, v) => ((IFieldBindingTarget) i).SetProperty(() => this.Background, v), this.GetPropertyValue<Color?>(() => this.Background), parameter));
		}

		private void OnChangeBorderColorCommand(object parameter, ICommandAggregator aggregator)
		{
			aggregator.Add(new UndoableValueDelegateCommand<IParagraphDiagramItem, object>("Border Color", this, (i, v) => ((IFieldBindingTarget) i).SetProperty(() => this.BorderColor, v), this.GetPropertyValue<Color?>(() => this.BorderColor), parameter));
		}

		private void OnChangeBorderThicknessCommand(object parameter, ICommandAggregator aggregator)
		{
			aggregator.Add(new UndoableValueDelegateCommand<IParagraphDiagramItem, float>("Border Thickness", this, (i, v) => i.BorderThickness = v, this.BorderThickness, Convert.ToSingle(parameter)));
		}

		private void OnDuplicateTextCommand(object parameter, ICommandAggregator aggregator)
		{
			// The undoable change goes through TextDuplicateCount.
			aggregator.Add(new UndoableValueDelegateCommand<IParagraphDiagramItem, int>("Text Duplicate Count", this, (i, v) => i.TextDuplicateCount = v, this.TextDuplicateCount, Convert.ToInt32(parameter)));
		}

		/// <summary>
		/// Measures the content's natural height by clearing the fixed height, measuring with
		/// unlimited space and restoring the height, then splits the leftover item height above the
		/// first block; for example 100 and 40 give 30, and content taller than the item gives a
		/// negative value.
		/// </summary>
		private void CenterFirstBlockVertically()
		{
			var top = _richTextBox.Height;

			_richTextBox.ClearValue(FrameworkElement.HeightProperty);
			_richTextBox.Measure(new EWindow.Size(double.PositiveInfinity, double.PositiveInfinity));
			var h = _richTextBox.DesiredSize.Height;
			_richTextBox.Height = top;

			var marginTop = (base.Size.Height - h) / 2;
			_document.ParagraphDefaultSpacingBefore = marginTop;

			_document.Sections.First
					 .Blocks.First
					 .Style.ParagraphProperties.SpacingBefore = marginTop;
		}


		private void SelectAllText()
		{
			_document?.Selection.SelectAll();
		}

		#endregion
	}
}
