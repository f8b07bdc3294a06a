/*
 * Connects a scalable text diagram item to a WPF ScalableTextShape visual. Each property-change
 * override copies the new model value onto that visual. User commands reach ExecuteCommand, which
 * looks up a handler by its ICommand key; most handlers do not change the item themselves but add
 * an undoable value command to the supplied aggregator, holding the current value as old and the
 * toggled or parameter value as new. Setting a DataSource makes the item read-only, selects the
 * shorter context menu and keeps edit mode off. Edit mode is stored on the visual and is cleared
 * whenever the item is deselected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Services;
using Splat;
using TextAlignment = TalbeRia.Core.Diagrams.TextAlignment;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// Diagram item whose visual, context menu and command table are all built per instance, except
    /// the two menus, which are shared by every instance.
    /// </summary>
    public class WpfScalableTextDiagramItem : ScalableTextDiagramItem, IVisualizableDiagramItem, ICommandExecutor, IEditableItem
    {
        /// <summary>
        /// Shared menu arrays built once by the static constructor; the null entries sit between
        /// groups of commands.
        /// </summary>
        private static readonly MenuInformation[] NormalMenu;
        private static readonly MenuInformation[] DataSourceMenu;
        /// <summary>
        /// The one visual for this item, created in CreateVisual. Every change override writes to
        /// it, so it has to exist before any of them runs.
        /// </summary>
        internal ScalableTextShape mVisual;

        /// <summary>Aggregates ICommand instances (keys) with their handlers (values).</summary>
        private IDictionary<ICommand, Action<object, ICommandAggregator>> mCommandHandlers;

        /// <summary>
        /// Localized labels are fetched once, when the type is first initialized, and are then
        /// reused by all instances.
        /// </summary>
        static WpfScalableTextDiagramItem()
        {
            DataSourceMenu = new MenuInformation[]
            {
                new MenuInformation(LocalizationManager.GetString("cut"), ApplicationCommands.Cut),
                new MenuInformation(LocalizationManager.GetString("copy"), ApplicationCommands.Copy),
                null,
                new MenuInformation(LocalizationManager.GetString("delete"), ApplicationCommands.Delete)
            };

            NormalMenu = new MenuInformation[]
            {
                new MenuInformation(LocalizationManager.GetString("toggle_edit_mode"), ShapeCommands.ToggleEditModeCommand),
                null,
                new MenuInformation(LocalizationManager.GetString("cut"), ApplicationCommands.Cut),
                new MenuInformation(LocalizationManager.GetString("copy"), ApplicationCommands.Copy),
                null,
                new MenuInformation(LocalizationManager.GetString("delete"), ApplicationCommands.Delete),
                null,
                new MenuInformation(LocalizationManager.GetString("wrap_text_width"), ShapeCommands.WrapTextWidthCommand),
                new MenuInformation(LocalizationManager.GetString("convert_to_paragraph"), ShapeCommands.ConvertToParagraphCommand),
            };
        }

        /// <summary>
        /// CreateVisual is virtual and called here, so a derived override runs before the derived
        /// class's own constructor body.
        /// </summary>
        public WpfScalableTextDiagramItem()
        {
            CreateVisual();
            RegisterCommandHandlers();
        }

        /// <summary>Gets the visual.</summary>
        public UIElement Visual => mVisual;

        /// <summary>Whether this item is read-only.</summary>
        public bool IsReadOnly => DataSource != null;

        /// <summary>Whether this item is in edit mode.</summary>
        public bool IsInEditMode
        {
            // Edit mode has no backing field; the visual's flag is the only state, and it is set
            // by the toggle handler and by CancelEdit.
            get => mVisual.IsInEditMode;
            private set => mVisual.IsInEditMode = value;
        }

        /// <summary>Set this item's TextWidth to its actual width.</summary>
        public void WrapTextWidth()
        {
            // Unlike the WrapTextWidthCommand handler, which adds the same command to an
            // aggregator, this runs it at once through UndoRedoService.
            var command = GetWrapTextWidthCommand();

            UndoRedoService.Execute(command);
        }

        /// <summary>Executes the handler of the given ICommand.</summary>
        /// <param name="command">The ICommand.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="aggregator"></param>
        public virtual void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
        {
            // A command with no registered handler is ignored without error. The handler gets the
            // raw parameter and the aggregator to add undoable commands to.
            if (mCommandHandlers.TryGetValue(command, out var h))
            {
                h(parameter, aggregator);
            }
        }

        public override IParagraphDiagramItem ConvertToParagraph()
        {
            // Builds the replacement item through the graph's factory, copies border, text,
            // formatting, alignment and z-index onto it, then applies this item's saved state
            // last.
            var p = Graph.ItemFactory.CreateParagraphDiagramItem();

            p.BorderColor = BorderColor;
            p.BorderThickness = BorderThickness;
            p.SetText(Text, IsBold, IsItalic, IsUnderline, TextColor, FontFamily, double.NaN, TextAlignment);
            ((IDiagramItem)p).SetZIndex(ZIndex);

            ((IDiagramItem)p).ApplyState(SaveState());

            return p;
        }

        public MenuInformation[] GetContextMenu()
        {
            // A read-only item gets only cut, copy and delete, with no edit-mode toggle, wrap or
            // paragraph conversion.
            if (IsReadOnly)
            {
                return DataSourceMenu;
            }

            return NormalMenu;
        }

        protected override void OnTextAlignmentChanged(TextAlignment oldTextAlignment, TextAlignment newTextAlignment)
        {
            // Casts straight between the two alignment enums, so the numeric value is carried over
            // unchanged.
            mVisual.TextAlignment = (System.Windows.TextAlignment)newTextAlignment;
        }

        protected override void OnTextWidthChanged(float oldTextWidth, float newTextWidth)
        {
            mVisual.TextWidth = newTextWidth;
        }

        protected override void OnLineSpacingChanged(float oldLineSpacing, float newLineSpacing)
        {
            // A line spacing of zero or less hides the visual entirely, and a positive value shows
            // it again while IsVisible is true. Because of this, this setting and IsVisible both
            // drive the same Visibility.
            mVisual.Visibility = newLineSpacing > 0 && IsVisible ? Visibility.Visible : Visibility.Collapsed;
            // Passes the new spacing to the visual even when it is zero or less and the visual has
            // just been collapsed.
            TextOperations.SetLineSpacing(mVisual, newLineSpacing);
        }

        protected override void OnSizeChanged(SizeF old, SizeF newSize)
        {
            // Copies the model size directly, so the visual's layout size tracks the item.
            mVisual.Width = newSize.Width;
            mVisual.Height = newSize.Height;
        }

        protected override void OnPositionChanged(PointF oldPosition, PointF newPosition)
        {
            // These attached properties place the visual only when its parent is a Canvas.
            Canvas.SetLeft(mVisual, newPosition.X);
            Canvas.SetTop(mVisual, newPosition.Y);
        }

        protected override void OnRotationAngleChanged(float old, float value)
        {
            // Reuses an existing RotateTransform. Otherwise it creates one, replacing any other
            // kind of render transform, and sets the origin to 0.5, 0.5 so the item turns about
            // its centre.
            if (!(Visual.RenderTransform is RotateTransform rt))
            {
                rt = new RotateTransform();
                Visual.RenderTransform = rt;
                Visual.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            }

            rt.Angle = value;
        }

        protected override void OnZIndexChanged(int oldZIndex, int newZIndex)
        {
            // The z-order is applied as the Panel attached property, so it orders the visual among
            // its siblings in the host panel.
            Panel.SetZIndex(Visual, newZIndex);
        }

        protected override void OnIsVisibleChanged(bool old, bool value)
        {
            mVisual.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnBorderColorChanged(System.Drawing.Color? old, System.Drawing.Color? value)
        {
            // A null colour gives a null brush, so removing the colour also removes the border
            // brush.
            mVisual.BorderBrush = value?.ToNativeBrush();
        }

        protected override void OnBorderThicknessChanged(float old, float value)
        {
            // A thickness of zero clears the local value, so a style or default thickness applies
            // instead of an explicit 0; 2.5 gives 2.5 on all four sides.
            if (value != 0)
            {
                mVisual.BorderThickness = new Thickness(value);
            }
            else
            {
                mVisual.ClearValue(Control.BorderThicknessProperty);
            }
        }

        protected override void OnFontFamilyChanged(string oldFontFamily, string newFontFamily)
        {
            // A null or empty name clears the local font, which lets the inherited or styled
            // family apply.
            if (!string.IsNullOrEmpty(newFontFamily))
            {
                mVisual.FontFamily = new System.Windows.Media.FontFamily(newFontFamily);
            }
            else
            {
                mVisual.ClearValue(Control.FontFamilyProperty);
            }
        }

        protected override void OnTextColorChanged(System.Drawing.Color oldTextColor, System.Drawing.Color newTextColor)
        {
            mVisual.Foreground = newTextColor.ToNativeBrush();
        }

        protected override void OnIsBoldChanged(bool old, bool value)
        {
            // Turning bold off clears the local weight rather than setting Normal, so an inherited
            // or styled weight shows through; italic below follows the same rule.
            if (value)
            {
                mVisual.FontWeight = FontWeights.Bold;
            }
            else
            {
                mVisual.ClearValue(Control.FontWeightProperty);
            }
        }

        protected override void OnIsItalicChanged(bool old, bool value)
        {
            if (value)
            {
                mVisual.FontStyle = FontStyles.Italic;
            }
            else
            {
                mVisual.ClearValue(Control.FontStyleProperty);
            }
        }

        protected override void OnIsTextHorizontalChanged(bool old, bool value)
        {
            // true gives horizontal text, false vertical.
            mVisual.TextDirection = value ? Orientation.Horizontal : Orientation.Vertical;
        }

        protected override void OnKeepTextAspectRatioChanged(bool old, bool value)
        {
            // Uniform scales the text while keeping its aspect ratio; Fill stretches it to both
            // the width and the height.
            mVisual.Stretch = value ? Stretch.Uniform : Stretch.Fill;
        }

        protected override void OnIsUnderlineChanged(bool old, bool value)
        {
            UpdateTextDecorations();
        }

        protected override void OnIsStriketroughChanged(bool old, bool value)
        {
            UpdateTextDecorations();
        }

        protected override void OnIsSelectedChanged(bool old, bool value)
        {
            base.OnIsSelectedChanged(old, value);

            // Deselecting always leaves edit mode, but selecting never enters it.
            if (!value)
            {
                CancelEdit();
            }
        }

        /// <summary>
        /// Maps the two flags onto the visual's decorations: neither clears the property, one uses
        /// the matching built-in set, and both build a combined collection.
        /// </summary>
        private void UpdateTextDecorations()
        {
            if (!IsStriketrough && !IsUnderline)
            {
                mVisual.ClearValue(ScalableTextShape.TextDecorationsProperty);
            }
            else if (!IsStriketrough && IsUnderline)
            {
                mVisual.TextDecorations = System.Windows.TextDecorations.Underline;
            }
            else if (IsStriketrough && !IsUnderline)
            {
                mVisual.TextDecorations = System.Windows.TextDecorations.Strikethrough;
            }
            else
            {
                // The combined collection is frozen once filled, so it is read-only from then on.
                var tdc = new TextDecorationCollection();
                tdc.Add(System.Windows.TextDecorations.Underline);
                tdc.Add(System.Windows.TextDecorations.Strikethrough);
                tdc.Freeze();

                mVisual.TextDecorations = tdc;
            }
        }

        private IUndoableCommand GetWrapTextWidthCommand()
        {
            float oldWidth = TextWidth;
            // Chooses the new width by comparing the visual's desired text width with the item
            // width: desired 80 with width 120 gives NaN, and desired 150 with width 120 gives
            // 120. The old width is captured so that undo restores it.
            float newWidth = mVisual.CalculateDesiredTextWidth() < Size.Width ? float.NaN : Size.Width;

            return new UndoableValueDelegateCommand<ScalableTextDiagramItem, float>(
                LocalizationManager.GetString("change_text_width"), this, (ctx, tw) => ctx.TextWidth = tw, oldWidth, newWidth);
        }

        /// <summary>Adds command handlers.</summary>
        /// <param name="commandHandlers">A dictionary of command handlers.</param>
        protected virtual void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
        {
            // Each handler runs when the command executes, so it reads the current value at that
            // moment. For example, with IsBold false it adds a command that sets true, and undoing
            // it sets false again.
            commandHandlers.Add(System.Windows.Documents.EditingCommands.ToggleBold, (_, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, bool>(
                    LocalizationManager.GetString("toggle_bold"), this, (i, v) => i.IsBold = v, IsBold, !IsBold)));

            commandHandlers.Add(System.Windows.Documents.EditingCommands.ToggleItalic, (_, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, bool>(
                    LocalizationManager.GetString("toggle_italic"), this, (i, v) => i.IsItalic = v, IsItalic, !IsItalic)));

            commandHandlers.Add(System.Windows.Documents.EditingCommands.ToggleUnderline, (_, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, bool>(
                    LocalizationManager.GetString("toggle_underline"), this, (i, v) => i.IsUnderline = v, IsUnderline, !IsUnderline)));

            commandHandlers.Add(EditingCommands.ToggleStriketroughCommand, (_, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, bool>(
                    LocalizationManager.GetString("toggle_striketrough"), this, (i, v) => i.IsStriketrough = v, IsStriketrough, !IsStriketrough)));

            commandHandlers.Add(EditingCommands.ToggleTextDirectionCommand, (_, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, bool>(
                    LocalizationManager.GetString("toggle_text_direction"), this, (i, v) => i.IsTextHorizontal = v, IsTextHorizontal, !IsTextHorizontal)));

            commandHandlers.Add(System.Windows.Documents.EditingCommands.AlignLeft, (_, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, TextAlignment>(
                    LocalizationManager.GetString("set_text_alignment_left"), this, (i, v) => i.TextAlignment = v, TextAlignment, TextAlignment.Left)));

            commandHandlers.Add(System.Windows.Documents.EditingCommands.AlignCenter, (_, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, TextAlignment>(
                    LocalizationManager.GetString("set_text_alignment_center"), this, (i, v) => i.TextAlignment = v, TextAlignment, TextAlignment.Center)));

            commandHandlers.Add(System.Windows.Documents.EditingCommands.AlignRight, (_, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, TextAlignment>(
                    LocalizationManager.GetString("set_text_alignment_right"), this, (i, v) => i.TextAlignment = v, TextAlignment, TextAlignment.Right)));

            // The parameter goes through Convert.ToSingle, so a null parameter becomes 0, and by
            // OnLineSpacingChanged a spacing of 0 collapses the visual.
            commandHandlers.Add(EditingCommands.ChangeLineSpacingCommand, (c, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, float>(
                    LocalizationManager.GetString("change_line_spacing"), this, (i, v) => i.LineSpacing = v, LineSpacing, Convert.ToSingle(c))));

            // Border colour goes through the field-binding accessors with object values. The old
            // value comes from GetPropertyValue and the new one is the raw parameter, unconverted.
            commandHandlers.Add(EditingCommands.ChangeBorderColorCommand,
                (c, x) => x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, object>(
                    LocalizationManager.GetString("change_border_color"), this,
                    (i, v) => ((IFieldBindingTarget)i).SetProperty(() => BorderColor, v), GetPropertyValue(() => BorderColor), c)));

            commandHandlers.Add(EditingCommands.ChangeBorderThicknessCommand, (c, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, float>(
                    LocalizationManager.GetString("change_border_thickness"), this, (i, v) => i.BorderThickness = v, BorderThickness, Convert.ToSingle(c))));

            commandHandlers.Add(EditingCommands.ChangeFontFamilyCommand, (c, x) =>
            {
                // A null parameter adds no command; otherwise the parameter is read as a
                // System.Drawing.FontFamily and only its name is stored.
                if (c == null) return;

                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, string>(
                    LocalizationManager.GetString("change_font_family"), this, (i, v) => i.FontFamily = v, FontFamily, (c as System.Drawing.FontFamily).Name));
            });

            // Text colour changes are built by CreateChangeTextColorCommand instead of inline.
            commandHandlers.Add(EditingCommands.ChangeTextColorCommand, (c, x) => x.Add(CreateChangeTextColorCommand(c)));

            commandHandlers.Add(ShapeCommands.WrapTextWidthCommand, (_, x) => x.Add(GetWrapTextWidthCommand()));

            // Changes edit mode directly with no undoable command. A read-only item always ends
            // with edit mode off. Otherwise a non-null parameter is converted to the target state,
            // and null flips the current one: off becomes on.
            commandHandlers.Add(ShapeCommands.ToggleEditModeCommand, (c, _) => mVisual.IsInEditMode = !IsReadOnly && (c != null ? Convert.ToBoolean(c) : !mVisual.IsInEditMode));

            commandHandlers.Add(ShapeCommands.ToggleKeepTextAspectRatioCommand, (c, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, bool>(
                    LocalizationManager.GetString("toggle_keep_text_aspect_ratio"), this,
                    (i, v) => i.KeepTextAspectRatio = v, KeepTextAspectRatio, !KeepTextAspectRatio)));

            // The parameter is converted with Convert.ToInt32 and becomes the new
            // TextDuplicateCount; the old count is kept for undo.
            commandHandlers.Add(EditingCommands.DuplicateTextCommand, (c, x) =>
                x.Add(new UndoableValueDelegateCommand<IScalableTextDiagramItem, int>(
                    LocalizationManager.GetString("duplicate_text"), this, (i, v) => i.TextDuplicateCount = v, TextDuplicateCount, Convert.ToInt32(c))));
        }

        protected override float CalculateLineSpacing()
        {
            // Line spacing is measured from the visual rather than stored in the model, and is
            // cast down from double.
            return (float)TextOperations.CalculateLineSpacing(mVisual);
        }

        /// <summary>Creates the visual.</summary>
        protected virtual void CreateVisual()
        {
            // New visuals start with Arial, pixel snapping and a line spacing of 1, before any
            // model value is applied through the change overrides.
            mVisual = new ScalableTextShape(this)
            {
                SnapsToDevicePixels = true,
                FontFamily = new System.Windows.Media.FontFamily("Arial"),
            };
            TextOperations.SetLineSpacing(mVisual, 1d);
        }

        public void CancelEdit()
        {
            // Leaves edit mode directly instead of through an undoable command, so it adds nothing
            // to undo history.
            mVisual.IsInEditMode = false;
        }

        private void RegisterCommandHandlers()
        {
            // Each instance gets its own table, because the handlers capture this item.
            // Dictionary.Add throws on a duplicate key, so an AddCommandHandlers override must not
            // register a command that is already present.
            mCommandHandlers = new Dictionary<ICommand, Action<object, ICommandAggregator>>();
            AddCommandHandlers(mCommandHandlers);
        }
    }
}
