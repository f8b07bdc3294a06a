/*
 * Hosts an editable diagram document in a WPF control. The constructor wires routed commands to
 * static handlers: clipboard, undo and redo, layers, z-order, grouping, move, resize, rotate,
 * alignment, snapping, text and shape editing, and selection stepping. It also binds the arrow
 * keys, with and without Shift, to offset commands whose parameter is data-bound to the increment
 * properties. Most handlers take the control from the sender, stop when it has no Graph, snapshot
 * the current Selection and pass a command to the graph's UndoRedoService. CanExecute handlers
 * gate the same commands on the selection's size, the types of its items or the property names it
 * exposes. A ToolManager created in the constructor supplies the copy/paste and context-menu
 * tools, and OnDocumentChanged attaches and detaches its tools together with a selection handler
 * that returns keyboard focus to the control.
 */
namespace TalbeRia.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Media;

    using TalbeRia.Core.Diagrams;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Collections;
    using TalbeRia.Core.Diagrams.Commands;
    using TalbeRia.Core.Diagrams.Properties;
    using TalbeRia.Core.Diagrams.Services;
    using TalbeRia.Core.Diagrams.Snapping;
    using TalbeRia.Controls.Diagrams;
    using TalbeRia.Controls.Diagrams.Tools;
    using TalbeRia.Controls.Diagrams.Visuals;

    /// <summary>
    /// <see cref="Diagram"/> visualizes (renders) a <see cref="IGraphController"/> instance.  
    /// Instances of this type are able to display documents (<see cref="IDiagramItem"/>) 
    /// and let the user edit (fo example resize or rotate) the shapes.
    /// </summary>
    public partial class Diagram : DiagramViewer
    {
        #region Fields

        /// <summary>
        /// Identifies the internal measure unit of a <see cref="Diagram"/>
        /// </summary>
        public static readonly DependencyProperty DisplayUnitProperty = DependencyProperty.Register(
            "DisplayUnit",
            typeof(Unit),
            typeof(Diagram),
            new PropertyMetadata(Unit.Inches));

        #region ArrowKeyMovementIncrement

        /// <summary>
        /// Identifies the <see cref="ArrowKeyMovementIncrement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowKeyMovementIncrementProperty = 
            DependencyProperty.Register(
            "ArrowKeyMovementIncrement", 
            typeof(double), 
            typeof(Diagram), 
            new PropertyMetadata(1.0));

        #endregion

        #region ShiftKeyMovementIncrement

        /// <summary>
        /// Identifies the <see cref="ShiftKeyMovementIncrement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShiftKeyMovementIncrementProperty = 
            DependencyProperty.Register(
            "ShiftKeyMovementIncrement", 
            typeof(double), 
            typeof(Diagram), 
            new PropertyMetadata(5.0));

        #endregion

        #region IsShiftKeyMovementIncrementEnabled

        /// <summary>
        /// Identifies the <see cref="IsShiftKeyMovementIncrementEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsShiftKeyMovementIncrementEnabledProperty = 
            DependencyProperty.Register(
            "IsShiftKeyMovementIncrementEnabled", 
            typeof(bool), 
            typeof(Diagram), 
            new PropertyMetadata(true, OnIsShiftKeyMovementIncrementEnabledChanged));

        #endregion

        /// <summary>
        /// Holds the <see cref="ToolManager"/> that handles events based on tool atachements.
        /// </summary>
        private ToolManager toolManager;

        /// <summary>
        /// Holds the instance of a collection of input bindings. 
        /// These bindings correspond to keyboard input bindings 
        /// related to movement of items over surface.
        /// Bindings will be added to the diagram when users switch IsShiftKeyMovementIncrementEnabled.
        /// </summary>
        private readonly ICollection shiftKeyMovementInputBindings;

        /// <summary>
        /// Holds the instance of commands that align diagram items regarding a certain <see cref="ItemAlignment"/>.
        /// </summary>
        private static readonly IDictionary<ICommand, ItemAlignment> commandAlignments =
            new Dictionary<ICommand, ItemAlignment> {
                { DiagramCommands.AlignHorizontalLeftCommand, ItemAlignment.HorizontalLeft },
                { DiagramCommands.AlignHorizontalCenterCommand, ItemAlignment.HorizontalCenter },
                { DiagramCommands.AlignHorizontalRightCommand, ItemAlignment.HorizontalRight },
                { DiagramCommands.AlignVerticalBottomCommand, ItemAlignment.VerticalBottom },
                { DiagramCommands.AlignVerticalCenterCommand, ItemAlignment.VerticalCenter },
                { DiagramCommands.AlignVerticalTopCommand, ItemAlignment.VerticalTop }
            };

        #endregion

        /// <summary>
        /// Runs once per process, before the first Diagram is built, so every instance shares the
        /// style key set here.
        /// </summary>
        static Diagram()
        {
            // Overriding the default style key makes the control look up the theme style keyed by
            // typeof(Diagram) rather than inheriting the DiagramViewer style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Diagram), new FrameworkPropertyMetadata(typeof(Diagram)));
        }

        /// <summary>
        /// Builds every command binding and input binding once per instance. All handlers except
        /// OnInvertColorsCommandExecuted are static and recover the control from the sender, so the
        /// bindings carry no per-instance state apart from the two data-bound increments.
        /// </summary>
        public Diagram() 
        {
            // The tool manager is created and attached to input before any document exists; its
            // tools are attached later in OnDocumentChanged.
            this.toolManager = new ToolManager(this);
            this.toolManager.AttachInputManager();

            // Cut, Copy and Paste are registered here without a CanExecute handler. Their Executed
            // handlers return early when there is no Graph, and the public methods they call
            // return early again when no copy/paste tool is available.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnApplicationCutCommandExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnApplicationCopyCommandExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnApplicationPasteCommandExecuted));
            // Delete shares HasSelectedItems with the move, resize, rotate, flip and align
            // commands, so it is disabled on an empty selection. Its handler records the removal
            // as one undoable step covering every selected item.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, OnApplicationDeleteCommandExecuted, HasSelectedItems));
            // Undo and Redo are enabled only while the graph's undo service reports that there is
            // something to undo or redo.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, OnApplicationUndoCommandExecuted, OnUndoCanExecute));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, OnApplicationRedoCommandExecuted, OnRedoCanExecute));
            // The inline SelectAll guard uses ?. on both the sender cast and Graph, so a missing
            // diagram or graph yields null. Null is not equal to true, which leaves the command
            // disabled. With a graph present, it is enabled only when the top layer holds at least
            // one logical item.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, OnApplicationSelectAllCommandExecuted, (o, e) => e.CanExecute = (o as Diagram)?.Graph?.Layers.TopLayer.LogicalItems.Any() == true));
            // The layer commands take their target layer from the command parameter. Add needs no
            // parameter; remove, visibility and enabled toggles return early when the parameter is
            // not an IDiagramLayer.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.AddLayerCommand, OnAddLayerExecuted));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.RemoveLayerCommand, OnRemoveLayerExecuted));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleLayerVisibilityCommand, OnLayerVisibilityToggle));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleItemVisibilityCommand, OnToggleItemVisibilityExecuted));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleLayerEnabledCommand, OnLayerEnabledToggle));
            // Up and to-top share a guard that asks the top layer whether any selected item can
            // move up. Down and to-back share OnBringingItemCommandCanBeExecuted2, which asks
            // CanBringDown instead.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.BringUpCommand, OnBringUpItemCommandExecuted, OnBringingItemCommandCanBeExecuted));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.BringDownCommand, OnBringDownItemCommandExecuted, OnBringingItemCommandCanBeExecuted2));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.BringToTopCommand, OnBringToTopItemCommandExecuted, OnBringingItemCommandCanBeExecuted));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.BringToBackCommand, OnBringToBackItemCommandExecuted, OnBringingItemCommandCanBeExecuted2));
            // Group requires two or more selected items, and Ungroup requires at least one
            // composite item in the selection.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.GroupCommand, OnGroupCommandExecuted, CanGroup));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.UngroupCommand, OnUngroupCommandExecuted, CanUngroup));
            // Move, offset, resize and rotate each read a numeric command parameter with
            // Convert.ToSingle. A null parameter or a non-finite value makes the handler return
            // without recording anything.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.MoveItemHorizontallyCommand, OnHorizontalMoveItemCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.MoveItemVerticallyCommand, OnVerticalMoveItemCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.OffsetItemHorizontallyCommand, OnHorizontalOffsetItemCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.OffsetItemVerticallyCommand, OnVerticalOffsetItemCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ResizeItemHorizontallyCommand, OnHorizontalResizeItemCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ResizeItemVerticallyCommand, OnVerticalResizeItemCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.RotateItemCommand, OnRotateItemCommandExecuted, HasSelectedItems));
            // All six alignment commands share one Executed handler, which recovers the alignment
            // kind from e.Command through the commandAlignments dictionary.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.AlignHorizontalLeftCommand, OnAlignCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.AlignHorizontalCenterCommand, OnAlignCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.AlignHorizontalRightCommand, OnAlignCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.AlignVerticalBottomCommand, OnAlignCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.AlignVerticalCenterCommand, OnAlignCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.AlignVerticalTopCommand, OnAlignCommandExecuted, HasSelectedItems));
            // The snap toggles are enabled whenever the editor options have a SnappingOptions
            // object. Each handler replaces that object with a copy that has one flag flipped.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleSnapToItemsCommand, OnSnapToItemsCommandExecuted, CanToggleSnapToItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleSnapToSurfaceCommand, OnSnapToSurfaceCommandExecuted, CanToggleSnapToSurface));
            // The aspect-ratio lock has no CanExecute handler here, and its Executed handler flips
            // EditorOptions.KeepAspectRatio directly, without the undo service.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleAspectRatioLockCommand, OnToggleAspectRatioLockCommandExecuted));
            // Most text and shape edits share OnShapeEditCommandExecuted, which forwards the
            // command to each selected ICommandExecutor. Each edit has its own guard, and most
            // guards check whether the selection exposes the property name that the edit changes.
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ChangeBorderColorCommand, OnShapeEditCommandExecuted, CanChangeBorderColor));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ChangeBorderThicknessCommand, OnShapeEditCommandExecuted, CanChangeBorderThickness));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ChangeBackgroundCommand, OnShapeEditCommandExecuted, CanChangeBackground));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ChangeFontFamilyCommand, OnShapeEditCommandExecuted, CanChangeFontFamily));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ChangeFontSizeCommand, OnShapeEditCommandExecuted, CanChangeFontSize));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ChangeLineSpacingCommand, OnShapeEditCommandExecuted, CanChangeLineSpacing));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ChangeTextColorCommand, OnShapeEditCommandExecuted, CanChangeTextColor));
            // Color inversion has its own handler because it goes through IInvertableDiagramItem
            // rather than ICommandExecutor.
            this.CommandBindings.Add(new CommandBinding(EditingCommands.InvertColorsCommand, OnInvertColorsCommandExecuted, CanInvertColors));
            // These WPF document editing commands (bold, font size, italic, underline, sub- and
            // superscript, alignment) are reused for diagram text and routed to the shared
            // shape-edit handler.
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.ToggleBold, OnShapeEditCommandExecuted, CanToggleBold));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.IncreaseFontSize, OnShapeEditCommandExecuted, CanIncreaseFontSize));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.DecreaseFontSize, OnShapeEditCommandExecuted, CanDecreaseFontSize));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.ToggleItalic, OnShapeEditCommandExecuted, CanToggleItalic));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.ToggleUnderline, OnShapeEditCommandExecuted, CanToggleUnderline));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.ToggleSubscript, OnShapeEditCommandExecuted, CanToggleSubscript));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.ToggleSuperscript, OnShapeEditCommandExecuted, CanToggleSuperscript));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleStriketroughCommand, OnShapeEditCommandExecuted, CanToggleStrikethrough));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleTextDirectionCommand, OnShapeEditCommandExecuted, CanToggleTextDirection));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.AlignLeft, OnShapeEditCommandExecuted, CanAlignLeft));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.AlignRight, OnShapeEditCommandExecuted, CanAlignRight));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.AlignCenter, OnShapeEditCommandExecuted, CanAlignCenter));
            this.CommandBindings.Add(new CommandBinding(System.Windows.Documents.EditingCommands.AlignJustify, OnShapeEditCommandExecuted, CanAlignJustify));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.WrapTextWidthCommand, OnShapeEditCommandExecuted, CanWrapTextWidth));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ToggleEditModeCommand, OnShapeEditCommandExecuted, CanEditText));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ToggleRenderChecksumCommand, OnShapeEditCommandExecuted, CanDisplayChecksum));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ToggleShowChecksumCommand, OnShapeEditCommandExecuted, CanToggleShowChecksum));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ToggleShowTextCommand, OnShapeEditCommandExecuted, CanToggleShowText));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ToggleKeepTextAspectRatioCommand, OnShapeEditCommandExecuted, CanKeepTextAspectRatio));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ChangeChecksumDistanceCommand, OnShapeEditCommandExecuted, CanChangeChecksumDistance));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ChangeChecksumPositionCommand, OnShapeEditCommandExecuted, CanChangeChecksumPosition));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ChangeBearerBarsCommand, OnShapeEditCommandExecuted, CanChangeBearerBars));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ChangeBearerBarWidthCommand, OnShapeEditCommandExecuted, CanChangeBearerBarWidth));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ChangeModuleWidthCommand, OnShapeEditCommandExecuted, CanChangeModuleWidth));
            // The two conversions each need exactly one selected item of the source type. The
            // handler replaces that item with a newly created one of the other kind.
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ConvertToParagraphCommand, ConvertToParagraphCommandExecuted, CanConvertToParagraph));
            this.CommandBindings.Add(new CommandBinding(ShapeCommands.ConvertToScalableCommand, ConvertToScalableCommandExecuted, CanConvertToScalable));
            // Next, previous and toggle-selection share CanSelectItem, which needs at least one
            // item on the top layer.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.SelectNextCommand, OnSelectNextCommandExecuted, CanSelectItem));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.SelectPreviousCommand, OnSelectPreviousCommandExecuted, CanSelectItem));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleItemSelectionCommand, OnToggleItemSelectionCommandExecuted, CanSelectItem));
            // Lock and printable toggles have no guard here. Each handler acts on the parameter
            // item when there is one, or otherwise on every selected item.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleItemLockCommand, OnToggleItemLockCommandExecuted));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.ToggleItemPrintableCommand, OnToggleItemPrintableCommandExecuted));
            // The context menu command is delegated to the ContextMenuTool from the tool manager.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ContextMenu, OnContextMenuDisplayCommandExecuted));
            // Duplicate text uses CanDuplicateText, which always returns true, so the shared
            // handler runs whatever the selection holds.
            this.CommandBindings.Add(new CommandBinding(EditingCommands.DuplicateTextCommand, OnShapeEditCommandExecuted, CanDuplicateText));
            // Flip X and Flip Y need a selection. Their handlers flip each selected item's own
            // flag.
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.FlipXItemCommand, OnFlipXItemCommandExecuted, HasSelectedItems));
            this.CommandBindings.Add(new CommandBinding(DiagramCommands.FlipYItemCommand, OnFlipYItemCommandExecuted, HasSelectedItems));

            // Ctrl+B, I, U, L, R, E and J are mapped to the document editing commands bound above.
            // Unlike the arrow bindings below, these key bindings do not get a CommandTarget.
            this.InputBindings.Add(new InputBinding(System.Windows.Documents.EditingCommands.ToggleBold, new KeyGesture(Key.B, ModifierKeys.Control)));
            this.InputBindings.Add(new InputBinding(System.Windows.Documents.EditingCommands.ToggleItalic, new KeyGesture(Key.I, ModifierKeys.Control)));
            this.InputBindings.Add(new InputBinding(System.Windows.Documents.EditingCommands.ToggleUnderline, new KeyGesture(Key.U, ModifierKeys.Control)));
            this.InputBindings.Add(new InputBinding(System.Windows.Documents.EditingCommands.AlignLeft, new KeyGesture(Key.L, ModifierKeys.Control)));
            this.InputBindings.Add(new InputBinding(System.Windows.Documents.EditingCommands.AlignRight, new KeyGesture(Key.R, ModifierKeys.Control)));
            this.InputBindings.Add(new InputBinding(System.Windows.Documents.EditingCommands.AlignCenter, new KeyGesture(Key.E, ModifierKeys.Control)));
            this.InputBindings.Add(new InputBinding(System.Windows.Documents.EditingCommands.AlignJustify, new KeyGesture(Key.J, ModifierKeys.Control)));
            // The binding's source is this control and its path is the ArrowKeyMovementIncrement
            // dependency property. A later change to that property therefore reaches the key
            // bindings without rebuilding them.
            Binding negativeArrowKeyMovementIncrementBinding = new Binding { Path = new PropertyPath(ArrowKeyMovementIncrementProperty), Source = this, Mode = BindingMode.OneWay };
            // The inverted binding feeds Left and Up, so those keys pass minus
            // ArrowKeyMovementIncrement and Right and Down pass it unchanged; with the default
            // 1.0, Left sends -1 and Right sends 1. The "negative"/"positive" names on these two
            // bindings do not match the sign they produce.
            Binding positiveArrowKeyMovementIncrementBinding = new Binding { Path = new PropertyPath(ArrowKeyMovementIncrementProperty), Source = this, Mode = BindingMode.OneWay, Converter = new InvertConverter() };
            // Left passes the inverted increment to the horizontal offset command, so the
            // selection moves toward smaller X.
            this.InputBindings.Add(PatchBindingWithCommandParameter(
                new KeyBinding(DiagramCommands.OffsetItemHorizontallyCommand, new KeyGesture(Key.Left)),
                positiveArrowKeyMovementIncrementBinding,
                this));
            // Right passes the increment unchanged, so the selection moves toward larger X by
            // ArrowKeyMovementIncrement.
            this.InputBindings.Add(PatchBindingWithCommandParameter(
                new KeyBinding(DiagramCommands.OffsetItemHorizontallyCommand, new KeyGesture(Key.Right)),
                negativeArrowKeyMovementIncrementBinding,
                this));
            // Up uses the inverted binding, so the selection moves toward smaller Y, which is up
            // on screen in WPF coordinates.
            this.InputBindings.Add(PatchBindingWithCommandParameter(
                new KeyBinding(DiagramCommands.OffsetItemVerticallyCommand, new KeyGesture(Key.Up)),
                positiveArrowKeyMovementIncrementBinding,
                this));
            // Down passes the increment unchanged and moves the selection toward larger Y.
            this.InputBindings.Add(PatchBindingWithCommandParameter(
                new KeyBinding(DiagramCommands.OffsetItemVerticallyCommand, new KeyGesture(Key.Down)),
                negativeArrowKeyMovementIncrementBinding,
                this));
            // The Shift pair mirrors the plain arrow pair but reads ShiftKeyMovementIncrement.
            // With its default of 5.0, Shift+Left sends -5 and Shift+Right sends 5.
            Binding negativeShiftKeyMovementIncrementBinding = new Binding { Path = new PropertyPath(ShiftKeyMovementIncrementProperty), Source = this, Mode = BindingMode.OneWay };
            Binding positiveShiftKeyMovementIncrementBinding = new Binding { Path = new PropertyPath(ShiftKeyMovementIncrementProperty), Source = this, Mode = BindingMode.OneWay, Converter = new InvertConverter() };
            // These four bindings are stored separately so that toggling
            // IsShiftKeyMovementIncrementEnabled can add or remove them as a group. They are built
            // exactly once, in this constructor.
            this.shiftKeyMovementInputBindings = new List<KeyBinding>
            {
                PatchBindingWithCommandParameter(
                    new KeyBinding(DiagramCommands.OffsetItemHorizontallyCommand, new KeyGesture(Key.Left, ModifierKeys.Shift)),
                    positiveShiftKeyMovementIncrementBinding,
                    this),
                PatchBindingWithCommandParameter(
                    new KeyBinding(DiagramCommands.OffsetItemHorizontallyCommand, new KeyGesture(Key.Right, ModifierKeys.Shift)),
                    negativeShiftKeyMovementIncrementBinding,
                    this),
                PatchBindingWithCommandParameter(
                    new KeyBinding(DiagramCommands.OffsetItemVerticallyCommand, new KeyGesture(Key.Up, ModifierKeys.Shift)),
                    positiveShiftKeyMovementIncrementBinding,
                    this),
                PatchBindingWithCommandParameter(
                    new KeyBinding(DiagramCommands.OffsetItemVerticallyCommand, new KeyGesture(Key.Down, ModifierKeys.Shift)),
                    negativeShiftKeyMovementIncrementBinding,
                    this)
            }.AsReadOnly();

            // The Shift+arrow bindings are attached only if the property is enabled; the default
            // is true.
            InitShiftKeyMovementInputBindingsState();
        }

        #region Dependency Properties

        /// <summary>
        /// Gets or sets the <see cref="Diagram"/> internal value measure unit.
        /// </summary>
        public Unit DisplayUnit
        {
            // DisplayUnit is registered with Unit.Inches as its default and without a change
            // callback, so setting it triggers nothing in this class.
            get { return (Unit)GetValue(DisplayUnitProperty); }
            set { SetValue(DisplayUnitProperty, value); }
        }

        /// <summary>
        /// Gets or sets the distance that <see cref="IDiagramItem"/> will move when users make it 
        /// using directional buttons.
        /// </summary>
        public double ArrowKeyMovementIncrement
        {
            // The value flows into the Left/Right/Up/Down bindings, and nothing here validates it.
            // A negative increment swaps each key's direction, and a NaN increment is dropped by
            // IsValidLocation in the offset handlers.
            get { return (double)GetValue(ArrowKeyMovementIncrementProperty); }
            set { SetValue(ArrowKeyMovementIncrementProperty, value); }
        }

        /// <summary>
        /// Gets or sets the distance that <see cref="IDiagramItem"/> will move when users make it 
        /// using directional buttons and shift key pressed.
        /// </summary>
        public double ShiftKeyMovementIncrement
        {
            // The value flows into the four Shift+arrow bindings built in the constructor; its
            // default is 5.0.
            get { return (double)GetValue(ShiftKeyMovementIncrementProperty); }
            set { SetValue(ShiftKeyMovementIncrementProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating if users can change <see cref="IDiagramItem"/> allocation
        /// using directional buttons and shift key.
        /// </summary>
        public bool IsShiftKeyMovementIncrementEnabled
        {
            // WPF calls the change callback only when the effective value changes. Setting true
            // while it is already true therefore does not add the Shift bindings a second time
            // through the callback.
            get { return (bool)GetValue(IsShiftKeyMovementIncrementEnabledProperty); }
            set { SetValue(IsShiftKeyMovementIncrementEnabledProperty, value); }
        }

        #endregion

        /// <summary>
        /// Gets all <see cref="IDiagramItem"/> that represent selected items on the <see cref="IGraphController"/>.
        /// </summary>
        public ICompositeDiagramItem Selection
        {
            get
            {
                // Returns null when no Graph is present. Most handlers check Graph before reading
                // this property; the guards that go through Selection?. rely on the null instead.
                return Graph?.SelectionService.Selection;
            }
        }

        /// <summary>
        /// Gets the snapping options used by the items located on this diagram.
        /// </summary>
        public SnappingOptions SnappingOptions
        {
            get
            {
                // Null propagates from either a missing Graph or missing EditorOptions, so callers
                // get null rather than an exception.
                return Graph?.EditorOptions?.SnappingOptions;
            }
        }

        #region Public methods

        #region IsValidLocation and IsValidSize members

        /// <summary>
        /// Determines if the given location value is within its valid range.
        /// </summary>
        /// <param name="location">The location value</param>
        /// <returns>True if the location models a valid value, false otherwise</returns>
        public static bool IsValidLocation(float location)
        {
            // Rejects NaN and both infinities; negative values are allowed because they serve as
            // positions and offsets.
            return !float.IsNaN(location) && !float.IsInfinity(location);
        }

        /// <summary>
        /// Determines if the given size value is within its valid range.
        /// </summary>
        /// <param name="size">The size value</param>
        /// <returns>True if the size models a valid value, false otherwise</returns>
        public static bool IsValidSize(float size)
        {
            // Like IsValidLocation, but a size must also be zero or greater.
            return !float.IsNaN(size) && !float.IsInfinity(size) && size >= 0;
        }

        #endregion

        #region Copy and Paste methods

        /// <summary>
        /// Cuts the current visual selection to the clipboard.
        /// </summary>
        public void Cut()
        {
            // The copy/paste tool is looked up from the tool manager on each call. When none is
            // available, Cut does nothing and raises no error.
            var tool = this.GetCopyAndPasteTool();
            if (tool == null) return;

            tool.Cut();
        }

        /// <summary>
        /// Copies the current visual selection to the clipboard.
        /// </summary>
        public void Copy()
        {
            // Copy follows the same lookup-and-return pattern as Cut.
            var tool = this.GetCopyAndPasteTool();
            if (tool == null) return;

            tool.Copy();
        }

        /// <summary>
        /// Pastes the contents of the clipboard to the diagram.
        /// </summary>
        public void Paste()
        {
            // Paste follows the same lookup-and-return pattern. Where the pasted items land is
            // decided by the tool.
            var tool = this.GetCopyAndPasteTool();
            if (tool == null) return;

            tool.Paste();
        }

        #endregion

        #endregion

        #region Protected and internal methods/Events
        /// <summary>
        /// Called when the <see cref="DiagramViewer.Document"/> becomes available.
        /// </summary>
        /// <param name="oldDocument">The old document, if any.</param>
        /// <param name="newDocument">The new document.</param>
        protected override void OnDocumentChanged(DiagramDocument oldDocument, DiagramDocument newDocument)
        {
            // The base implementation runs first, before the tools and the selection handler are
            // moved to the new document.
            base.OnDocumentChanged(oldDocument, newDocument);

            // The handler is detached from the old selection and the tools are detached before the
            // new ones attach, so events are not delivered twice.
            if (oldDocument != null)
            {
                (oldDocument.SelectionService.Selection as INotifyCollectionChanged).CollectionChanged -= OnSelectionServiceSelectionPropertyChanged;

                this.toolManager.DetachAll();
            }

            if (newDocument != null)
            {
                // The tools are attached only when a document is present, which keeps toolManager
                // and the current document in step across repeated document changes.
                this.toolManager.AttachAll();

                (newDocument.SelectionService.Selection as INotifyCollectionChanged).CollectionChanged += OnSelectionServiceSelectionPropertyChanged;
            }
        }

        /// <summary>
        /// Runs on every change to the selection collection, whatever its action, and does not
        /// inspect the event data.
        /// </summary>
        private void OnSelectionServiceSelectionPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeping keyboard focus on the diagram lets its input gestures reach the bound
            // commands after the selection changes.
            Keyboard.Focus(this); // set this to have commands with InputGestures
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The tool is resolved on every call instead of being cached, so the tool manager's
        /// current attachment state decides the result.
        /// </summary>
        private ICopyPasteTool GetCopyAndPasteTool()
        {
            return this.toolManager.GetServiceOfType<ICopyPasteTool>();
        }

        /// <summary>
        /// Resolved the same way as the copy/paste tool; callers use ?. because the result can be
        /// null.
        /// </summary>
        private ContextMenuTool GetContextMenuTool()
        {
            return this.toolManager.GetServiceOfType<ContextMenuTool>();
        }

        /// <summary>
        /// Adds or removes the Shift+arrow bindings to match IsShiftKeyMovementIncrementEnabled.
        /// The constructor calls this once, and the property-changed callback calls it after each
        /// change.
        /// </summary>
        void InitShiftKeyMovementInputBindingsState()
        {
            // The branch follows the property's current value, not the change event's new value,
            // so the constructor and the callback can share this method.
            if (IsShiftKeyMovementIncrementEnabled)
            {
                // Adding runs on every true value; it does not check whether the bindings are
                // already present.
                this.InputBindings.AddRange(this.shiftKeyMovementInputBindings);
            }
            else
            {
                // Each stored binding is removed by reference, so only these four instances are
                // taken out and the plain arrow bindings stay in place.
                foreach (InputBinding inputBinding in this.shiftKeyMovementInputBindings)
                {
                    this.InputBindings.Remove(inputBinding);
                }
            }
        }

        /// <summary>
        /// A static callback is required by PropertyMetadata; it forwards to the instance whose
        /// value changed.
        /// </summary>
        private static void OnIsShiftKeyMovementIncrementEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as Diagram).InitShiftKeyMovementInputBindingsState();
        }

        #region Command Handlers

        #region Methods to catch Cut, Copy, Paste, Undo and Redo commands

        #region ApplicationCommands.Cut handler

        /// <summary>
        /// The sender of a CommandBinding handler is the element that owns the binding, here the
        /// Diagram, so the as-cast recovers the control without a captured instance.
        /// </summary>
        private static void OnApplicationCutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            // Every handler in this group uses this guard. Without a Graph there is nothing to
            // cut, copy or paste, so the command is a no-op.
            if (diagram?.Graph == null) return;

            // Delegates to the public Cut, which adds the check for a missing copy/paste tool.
            diagram.Cut();
        }

        #endregion

        #region ApplicationCommands.Copy handler

        private static void OnApplicationCopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // Delegates to the public Copy.
            diagram.Copy();
        }

        #endregion

        #region ApplicationCommands.Paste handler

        private static void OnApplicationPasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // Delegates to the public Paste.
            diagram.Paste();
        }

        #endregion

        #region ApplicationCommands.Delete handler

        private static void OnApplicationDeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // ToArray snapshots the selection. Removing the items later does not change the array
            // the undo command keeps.
            var items = diagram.Selection.ToArray();
            // Each item's layer is captured before removal so undo can put every item back into
            // its original layer. The items and layers arrays stay index-aligned.
            var layers = items.Select(diagram.Graph.LayerForItem).ToArray();
            // Execute receives a delegate pair. The first removes all items in one call and
            // ignores the layers. The second re-adds item i to layer i, e.g. with items [a, b]
            // from layers [L1, L2], undo puts a back on L1 and b on L2.
            diagram.Graph.UndoRedoService.Execute(
                new UndoableDelegateCommand<IDiagramItem[], IDiagramLayer[]>(
                    Properties.Resources.DeleteItem,
                    items,
                    layers,
                    (it, lr) => diagram.Graph.RemoveItems(it),
                    (it, lr) => { for (int i = 0; i < it.Length; i++) diagram.Graph.AddItem(it[i], lr[i]); }
                ));
        }

        #endregion

        #region ApplicationCommands.Undo handler

        private static void OnApplicationUndoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // Forwards to the service. OnUndoCanExecute has already checked CanUndo before this
            // runs.
            diagram.Graph.UndoRedoService.Undo();
        }

        #endregion

        #region ApplicationCommands.Redo handler

        private static void OnApplicationRedoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // Forwards to the service; OnRedoCanExecute has already checked CanRedo.
            diagram.Graph.UndoRedoService.Redo();
        }

        #endregion

        #endregion

        #region Align command handler
        /// <summary>
        /// Shared by all six alignment commands. The command itself picks the alignment kind, and
        /// the parameter picks what the selection is aligned to.
        /// </summary>
        private static void OnAlignCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            ItemAlignment alignment;
            // Only commands listed in commandAlignments are handled; any other command routed here
            // is ignored.
            if (!commandAlignments.TryGetValue(e.Command, out alignment))return;

            ItemAlignmentTo to;
            // A missing or unparsable parameter aligns relative to the diagram.
            if (!Enum.TryParse(Convert.ToString(e.Parameter), out to)) to = ItemAlignmentTo.Surface;

            // For example, AlignHorizontalLeftCommand with parameter "Surface" gives
            // ItemAlignment.HorizontalLeft relative to ItemAlignmentTo.Surface. A null parameter
            // becomes an empty string through Convert.ToString, fails the parse and also falls
            // back to Surface.
            var command = diagram.Graph.ManipulationService.CreateAlignCommand(
                diagram.Selection.ToArray(),
                alignment,
                to);
            // The built alignment command runs through the undo service, so one undo reverses the
            // whole alignment of the snapshot.
            diagram.Graph.UndoRedoService.Execute(command);
        }
        #endregion
        #region LayerCommands.AddLayerCommand handler

        private static void OnAddLayerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            // New layers are created through the document, not the graph. The guard only checks
            // that a Graph exists.
            diagram.Document.AddNewTopLayer();
        }

        #endregion

        #region LayerCommands.RemoveLayerCommand handler

        private static void OnRemoveLayerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            var layer = e.Parameter as IDiagramLayer;
            if ((diagram?.Graph == null) || (layer == null)) return;
            // The layer to remove comes from the command parameter, not from the current
            // selection.
            diagram.Document.RemoveLayer(layer);
        }

        #endregion

        #region LayerCommands.ToggleLayerVisibilityCommand handler

        private static void OnLayerVisibilityToggle(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            var layer = e.Parameter as IDiagramLayer;
            if ((diagram?.Graph == null) || (layer == null)) return;
            // Visibility is stored as IsActive and flipped on the layer named by the parameter.
            layer.IsActive = !layer.IsActive;
            // When a layer is hidden, its items are dropped from the selection so commands do not
            // act on hidden items.
            if (!layer.IsActive) diagram.RemoveLayerItemsFromSelection(layer);

        }

        #endregion

        #region LayerCommands.ToggleItemVisibilityCommand handler

        private static void OnToggleItemVisibilityExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // An item given as the parameter is toggled alone. Otherwise each selected item is
            // flipped from its own state, so a selection with one visible and one hidden item ends
            // with the first hidden and the second visible.
            if (e.Parameter is IDiagramItem item) {
                item.ToggleIsVisible(!item.IsVisible);
            }
            else {
                var diagram = sender as Diagram;
                if ((diagram?.Graph != null))
                    foreach (IDiagramItem diagramItem in diagram.Selection) {
                        diagramItem.ToggleIsVisible(!diagramItem.IsVisible);
                    }
            }
        }

        #endregion

        #region LayerCommands.ToggleLayerEnabledCommand handler

        private static void OnLayerEnabledToggle(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            var layer = e.Parameter as IDiagramLayer;
            if ((diagram?.Graph == null) || (layer == null)) return;
            // Unlike the visibility toggle, disabling a layer leaves its items in the selection.
            layer.IsEnabled = !layer.IsEnabled;

        }

        #endregion

        #region DiagramCommands.BringUpCommand handler

        /// <summary>
        /// Each selected item asks the top layer for a move-up command, and the resulting commands
        /// are recorded as one chain under one name.
        /// </summary>
        private static void OnBringUpItemCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            // All z-order commands go through the top layer, whatever layer a selected item
            // belongs to.
            var topLayer = diagram.Layers.TopLayer;
            var commands = diagram.Selection
                .Select(item => topLayer.BringUp(item))
                .Where(command => command != null)
                .ToArray();
            // Items that cannot move produce null commands and are dropped, so the chain can be
            // empty. Add records the commands; it does not execute them here.
            diagram.Graph.UndoRedoService.Add(new UndoableCommandsChain(Properties.Resources.PresentationBroughtUpCommand, commands));

        }

        #endregion

        #region DiagramCommands.BringDownCommand handler

        private static void OnBringDownItemCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            var topLayer = diagram.Layers.TopLayer;
            var commands = diagram.Selection
                .Select(item => topLayer.BringDown(item))
                .Where(command => command != null)
                .ToArray();

            // Same pattern as bring up, using BringDown and its own undo name.
            diagram.Graph.UndoRedoService.Add(new UndoableCommandsChain(Properties.Resources.PresentationBroughtDownCommand, commands));

        }

        #endregion

        #region DiagramCommands.BringToTopCommand handler

        private static void OnBringToTopItemCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            var topLayer = diagram.Layers.TopLayer;
            var commands = diagram.Selection.Select(item => topLayer.BringToTop(item)).Where(command => command != null).ToArray();

            // Same chain pattern, using BringToTop; items for which it returns null are left out
            // of the chain.
            diagram.Graph.UndoRedoService.Add(new UndoableCommandsChain(Properties.Resources.PresentationBroughtToTopCommand, commands));

        }

        #endregion

        #region DiagramCommands.BringToBackCommand handler

        private static void OnBringToBackItemCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            var topLayer = diagram.Layers.TopLayer;
            var commands = diagram.Selection.Select(item => topLayer.BringToBack(item)).Where(command => command != null).ToArray();

            // Same chain pattern, using BringToBack.
            diagram.Graph.UndoRedoService.Add(new UndoableCommandsChain(Properties.Resources.PresentationBroughtToBackCommand, commands));

        }

        #endregion

        #region EditingCommands.InvertColorCommand handler

        /// <summary>
        /// This handler is an instance method but still reads the diagram from the sender, like the
        /// static handlers.
        /// </summary>
        private void OnInvertColorsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // Only items that implement IInvertableDiagramItem take part; the other selected items
            // keep their colors.
            var invertableItems = from item in diagram.Selection.OfType<IInvertableDiagramItem>() select item;
            // Each item queues its change into the aggregator. The single Execute call below
            // applies them under the ChangeColors name.
            var aggregator = new UndoableCommandAggregator(Properties.Resources.ChangeColors, diagram.Graph.UndoRedoService);
            foreach (IInvertableDiagramItem item in invertableItems) item.InvertColors(aggregator);
            aggregator.Execute();
        }

        #endregion

        #region DiagramCommands.GroupCommand handler

        private static void OnGroupCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // The selection is snapshotted before grouping, because creating a group changes the
            // selection's contents.
            var items = diagram.Selection.ToArray();
            // Grouping is skipped on an empty selection, although CanGroup already requires more
            // than one item.
            if (items.Any())
            {
                // The graph performs the grouping and returns a command, which is then recorded
                // with Add rather than run again with Execute.
                var command = diagram.Graph.Group(items);
                diagram.Graph.UndoRedoService.Add(command);
            }

        }

        #endregion

        #region DiagramCommands.UngroupCommand handler

        private static void OnUngroupCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            // Only IGroupDiagramItem members are ungrouped; any other selected item is left as it
            // is.
            var groups = diagram.Selection.OfType<IGroupDiagramItem>().ToArray();

            // ToArray forces every Ungroup call to run now, before the chain is built and
            // recorded.
            var commands = groups.Select(group => diagram.Graph.Ungroup(group)).ToArray();
            // An undo step is recorded only when at least one group was selected.
            if (commands.Any()) diagram.Graph.UndoRedoService.Add(new UndoableCommandsChain(Properties.Resources.UngroupItems, commands));

        }

        #endregion

        #region DiagramCommands.MoveItemHorizontallyCommand handler

        /// <summary>
        /// Moves the selection to an absolute X given by the parameter. This differs from the
        /// offset handlers, which add to the current X.
        /// </summary>
        private static void OnHorizontalMoveItemCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            var diagram = sender as Diagram;
            // A null parameter stops the move. A value that Convert.ToSingle cannot convert throws
            // instead of being ignored.
            if ((diagram?.Graph == null) || (e.Parameter == null)) return;

            var location = Convert.ToSingle(e.Parameter);
            // Negative X is allowed because IsValidLocation only rejects NaN and infinity.
            if (!IsValidLocation(location)) return;

            IGraphController graphController = diagram.Graph;
            ICompositeDiagramItem selection = diagram.Selection;
            var newPosition = new System.Drawing.PointF(location, selection.Position.Y);
            // The move keeps the current Y and changes only X, as one undoable step.
            graphController.UndoRedoService.Execute(graphController.ManipulationService.CreateMoveCommand(selection, newPosition, true, true) as IUndoableCommand);

        }

        #endregion

        #region DiagramCommands.MoveItemVerticallyCommand handler

        /// <summary>
        /// Moves to an absolute Y and keeps X. For example, a selection at (10, 20) with parameter
        /// 40 goes to (10, 40).
        /// </summary>
        private static void OnVerticalMoveItemCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            var diagram = sender as Diagram;
            if ((diagram?.Graph == null) || (e.Parameter == null)) return;

            var location = Convert.ToSingle(e.Parameter);
            if (!IsValidLocation(location)) return;

            IGraphController graphController = diagram.Graph;
            ICompositeDiagramItem selection = diagram.Selection;
            var newPosition = new System.Drawing.PointF(selection.Position.X, location);
            graphController.UndoRedoService.Execute(graphController.ManipulationService.CreateMoveCommand(selection, newPosition, true, true) as IUndoableCommand);

        }

        #endregion

        #region DiagramCommands.OffsetItemHorizontallyCommand handler

        /// <summary>
        /// The arrow key bindings reach this handler with plus or minus the increment as their
        /// parameter.
        /// </summary>
        private static void OnHorizontalOffsetItemCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            var diagram = sender as Diagram;
            if ((diagram?.Graph == null) || (e.Parameter == null)) return;

            var offset = Convert.ToSingle(e.Parameter);
            // The offset is checked with the location rule, so negative offsets pass and only NaN
            // or infinity is dropped.
            if (!IsValidLocation(offset)) return;

            IGraphController graphController = diagram.Graph;
            ICompositeDiagramItem selection = diagram.Selection;
            // The offset is relative: the current X plus the offset, e.g. X 10 with offset -1
            // becomes 9.
            var newPosition = new System.Drawing.PointF(selection.Position.X + offset, selection.Position.Y);
            // Each key press becomes a separate undo step; holding an arrow key records one step
            // per repeat.
            graphController.UndoRedoService.Execute(graphController.ManipulationService.CreateMoveCommand(selection, newPosition, true, true) as IUndoableCommand);

        }

        #endregion

        #region DiagramCommands.OffsetItemVerticallyCommand handler

        /// <summary>
        /// Vertical twin of the horizontal offset handler, reached by the Up and Down key bindings.
        /// </summary>
        private static void OnVerticalOffsetItemCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            var diagram = sender as Diagram;
            if ((diagram?.Graph == null) || (e.Parameter == null)) return;

            var offset = Convert.ToSingle(e.Parameter);
            if (!IsValidLocation(offset)) return;

            IGraphController graphController = diagram.Graph;
            ICompositeDiagramItem selection = diagram.Selection;
            // The vertical offset adds to the current Y, e.g. Y 10 with offset 5 becomes 15.
            var newPosition = new System.Drawing.PointF(selection.Position.X, selection.Position.Y + offset);
            graphController.UndoRedoService.Execute(graphController.ManipulationService.CreateMoveCommand(selection, newPosition, true, true) as IUndoableCommand);

        }

        #endregion

        #region DiagramCommands.ResizeItemHorizontallyCommand handler

        /// <summary>
        /// Sets the selection's width to the parameter, and adjusts the height only when the
        /// selection is rotated off a right angle.
        /// </summary>
        private static void OnHorizontalResizeItemCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            var diagram = sender as Diagram;
            if ((diagram?.Graph == null) || (e.Parameter == null)) return;

            var width = Convert.ToSingle(e.Parameter);
            // The width must be finite and zero or more; a negative parameter is dropped without
            // recording anything.
            if (!IsValidSize(width)) return;

            IGraphController graphController = diagram.Graph;
            ICompositeDiagramItem selection = diagram.Selection;
            // At multiples of 90 degrees, including -90 and 180, the height stays unchanged. For
            // example, width 10 to 20 at 180 degrees keeps height 5.
            var height = selection.Size.Height;

            // At angles that are not multiples of 90 degrees the height is scaled by the same
            // factor as the width, keeping proportions. For example, width 10 to 20 with height 5
            // gives height 10. A current width of zero makes the factor infinite or NaN.
            if (selection.RotationAngle % 90 != 0)
                height *= width / selection.Size.Width;

            var newSize = new System.Drawing.SizeF(width, height);
            graphController.UndoRedoService.Execute(graphController.ManipulationService.CreateResizeCommand(diagram.Selection, newSize, true, true) as IUndoableCommand);

        }

        #endregion

        #region DiagramCommands.ResizeItemVerticallyCommand handler

        /// <summary>
        /// Vertical twin of the horizontal resize: the parameter becomes the height, and the width
        /// follows it only off right angles.
        /// </summary>
        private static void OnVerticalResizeItemCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            var diagram = sender as Diagram;
            if ((diagram?.Graph == null) || (e.Parameter == null)) return;

            var height = Convert.ToSingle(e.Parameter);
            // The height must be finite and zero or more, the same rule IsValidSize applies to
            // widths.
            if (!IsValidSize(height)) return;

            IGraphController graphController = diagram.Graph;
            ICompositeDiagramItem selection = diagram.Selection;
            var width = selection.Size.Width;

            // Mirrors the horizontal case: off right angles the width follows the height ratio,
            // e.g. height 4 to 8 turns width 3 into 6.
            if (selection.RotationAngle % 90 != 0)
                width *= height / selection.Size.Height;

            var newSize = new System.Drawing.SizeF(width, height);
            graphController.UndoRedoService.Execute(graphController.ManipulationService.CreateResizeCommand(diagram.Selection, newSize, true, true) as IUndoableCommand);

        }

        #endregion

        #region DiagramCommands.RotateItemCommand handler

        /// <summary>
        /// Rotates the whole selection to the parameter angle, as one undoable step.
        /// </summary>
        private static void OnRotateItemCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            var diagram = sender as Diagram;
            if ((diagram?.Graph == null) || (e.Parameter == null)) return;

            var angle = Convert.ToSingle(e.Parameter);
            // Any finite angle is passed on, including negative angles.
            if (float.IsNaN(angle) || float.IsInfinity(angle)) return;

            IGraphController graphController = diagram.Graph;
            // The angle is passed on as given and is not wrapped into a fixed range here, so 450
            // is sent as 450.
            graphController.UndoRedoService.Execute(graphController.ManipulationService.CreateRotateCommand(diagram.Selection, angle, true) as IUndoableCommand);

        }

        #endregion


        #region ToggleAspectRatioLockCommand Handler

        /// <summary>
        /// This handler has no CanExecute guard; the toggle runs whenever a Graph exists.
        /// </summary>
        private static void OnToggleAspectRatioLockCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            diagram.Graph.EditorOptions.KeepAspectRatio = !diagram.Graph.EditorOptions.KeepAspectRatio;
        }

        #endregion

        #region ShapeCommands.FlipXItemCommand handler

        private static void OnFlipXItemCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            // OfType keeps only IDiagramItem members, and ToArray below snapshots them before any
            // flag changes.
            var items = from item in diagram.Selection.OfType<IDiagramItem>() select item;

            // Each item's own flag is flipped. Items already mirrored return to normal while the
            // others become mirrored, and the change does not go through the undo service.
            if (items != null) foreach (var item in items.ToArray()) item.IsFlippedX = !item.IsFlippedX;
        }

        #endregion

        #region ShapeCommands.FlipYItemCommand handler

        private static void OnFlipYItemCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            var items = from item in diagram.Selection.OfType<IDiagramItem>() select item;

            // Y-axis twin of the X flip, with the same per-item toggle.
            if (items != null) foreach (var item in items.ToArray()) item.IsFlippedY = !item.IsFlippedY;
        }

        #endregion

        #region ShapeCommands.ConvertToParagraph Handler

        /// <summary>
        /// Replaces the single selected scalable text item with a paragraph item that the scalable
        /// item creates. The swap is one undoable step.
        /// </summary>
        private static void ConvertToParagraphCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            // The query is deferred, so Count and Select below each enumerate the selection again.
            var scalableItems = from scalableItem in diagram.Selection.OfType<IScalableTextDiagramItem>() select scalableItem;

            // Other selected items do not block the conversion; exactly one scalable text item
            // must be among them.
            if ((diagram?.Graph == null) ||
                (scalableItems.Count() != 1))
                return;

            // Single is safe because the count was checked to be exactly 1 above. The replacement
            // item is built before the undoable command runs.
            var diagramItems = scalableItems.Select(item => Tuple.Create<IDiagramItem, IDiagramItem>(item, item.ConvertToParagraph())).Single();

            // Redo swaps the scalable item for the new paragraph and selects it; undo reverses the
            // swap and restores the old selection.
            diagram.Graph.UndoRedoService.Execute(
                new UndoableDelegateCommand<Tuple<IDiagramItem, IDiagramItem>>(Properties.Resources.ConvertToParagraph, diagramItems, 
                item => {  diagram.Graph.RemoveItem(item.Item1); diagram.Graph.AddItem(item.Item2); diagram.Graph.SelectionService.Select(item.Item2); }, 
                item => {  diagram.Graph.RemoveItem(item.Item2); diagram.Graph.AddItem(item.Item1); diagram.Graph.SelectionService.Select(item.Item1); } 
            ));

        }

        #endregion

        #region ShapeCommands.ConvertToScalable Handler

        /// <summary>
        /// Replaces the single selected paragraph item with a scalable text item, mirroring
        /// ConvertToParagraphCommandExecuted.
        /// </summary>
        private static void ConvertToScalableCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            var paragraphItems = from paragraphItem in diagram.Selection.OfType<IParagraphDiagramItem>() select paragraphItem;

            if ((diagram?.Graph == null) ||
                (paragraphItems.Count() != 1))
                return;

            // ConvertToScalableText creates the replacement before anything is removed, so the
            // undo delegates can swap between two existing items.
            var diagramItems = paragraphItems.Select(item => Tuple.Create<IDiagramItem, IDiagramItem>(item, item.ConvertToScalableText())).Single();

            // The same remove, add and select pair runs in both directions. Redo installs the
            // scalable item and undo restores the paragraph.
            diagram.Graph.UndoRedoService.Execute(
                new UndoableDelegateCommand<Tuple<IDiagramItem, IDiagramItem>>(Properties.Resources.ConvertToParagraph, diagramItems,
                item => { diagram.Graph.RemoveItem(item.Item1); diagram.Graph.AddItem(item.Item2); diagram.Graph.SelectionService.Select(item.Item2); },
                item => { diagram.Graph.RemoveItem(item.Item2); diagram.Graph.AddItem(item.Item1); diagram.Graph.SelectionService.Select(item.Item1); }
            ));
        }

        #endregion


        #region Select Next/Previous Command Handlers

        /// <summary>
        /// Selects the item after the current one in the top layer's order, wrapping past the end.
        /// </summary>
        private static void OnSelectNextCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // Increment 1 steps forward; GetNextItemByIndexIncrement handles the wrap and the case
            // of no single selection.
            var nextItem = GetNextItemByIndexIncrement(diagram.Graph, 1);
            if (nextItem != null) diagram.Graph.SelectionService.Select(nextItem);
        }

        /// <summary>
        /// Selects the item before the current one, wrapping from the first item to the last.
        /// </summary>
        private static void OnSelectPreviousCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // Increment -1 steps backward in the same order.
            var previousItem = GetNextItemByIndexIncrement(diagram.Graph, -1);
            if (previousItem != null) diagram.Graph.SelectionService.Select(previousItem);
        }

        #endregion


        #region ApplicationCommand.SelectAll handler

        /// <summary>
        /// The guard for this command is the inline lambda in the constructor, which requires items
        /// on the top layer.
        /// </summary>
        private static void OnApplicationSelectAllCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;

            // Select-all replaces the selection with only the top layer's items.
            diagram.Graph.SelectionService.ClearSelection();
            // ToArray snapshots the top layer's items before they are handed to SelectMany.
            diagram.Graph.SelectionService.SelectMany(diagram.Graph.Layers.TopLayer.LogicalItems.ToArray());
        }

        #endregion

        #region Lock and Unlock Command Handlers

        /// <summary>
        /// Like the visibility toggle, an item passed as the parameter is toggled alone; otherwise
        /// each selected item is flipped from its own state.
        /// </summary>
        private static void OnToggleItemLockCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is IDiagramItem item)
            {
                item.ToggleLock(!item.IsLocked);
            }
            else
            {
                var diagram = sender as Diagram;
                if ((diagram?.Graph != null))
                    foreach (IDiagramItem diagramItem in diagram.Selection)
                    {
                        diagramItem.ToggleLock(!diagramItem.IsLocked);
                    }
            }
        }

        #endregion

        #region Print/Do not print command handlers

        /// <summary>
        /// Same parameter-or-selection rule as the lock toggle, applied to the printable flag.
        /// </summary>
        private static void OnToggleItemPrintableCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is IDiagramItem item)
            {
                item.ToggleIsPrintable(!item.IsPrintable);
            }
            else
            {
                var diagram = sender as Diagram;
                if ((diagram?.Graph != null))
                    foreach (IDiagramItem diagramItem in diagram.Selection)
                    {
                        diagramItem.ToggleIsPrintable(!diagramItem.IsPrintable);
                    }

            }
        }

        #endregion

        #region Display Context Menu Handler

        /// <summary>
        /// There is no Graph check here; ?. turns a missing context menu tool into a no-op.
        /// </summary>
        private static void OnContextMenuDisplayCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            diagram.GetContextMenuTool()?.DisplayContextMenu();
        }

        #endregion

        #region ShapeCommands Handlers

        /// <summary>
        /// Shared by most text and shape edits. Each selected ICommandExecutor contributes its
        /// change to one aggregator, which is executed once at the end.
        /// </summary>
        private static void OnShapeEditCommandExecuted(object o, ExecutedRoutedEventArgs e)
        {
            var diagram = o as Diagram;
            if (diagram?.Graph == null) return;
            var composite = diagram.Selection;
            // OfType is deferred, so Count and the loop below each enumerate the selection again.
            var selected = composite.OfType<ICommandExecutor>();

            // A single executor uses the single-command aggregator; any other count, including
            // zero, collects the changes into one named undo step.
            var aggregator = selected.Count() == 1
                ? new UndoableSingleCommandAggregator(diagram.Graph.UndoRedoService) as IUndoableCommandAggregator
                : new UndoableCommandAggregator("RotateAndExecute", diagram.Graph.UndoRedoService);

            // Selected items that do not implement ICommandExecutor are skipped.
            foreach (var item in selected) {
                // The text-direction toggle on straight scalable text also rotates the whole
                // selection: 90 degrees when the text is currently horizontal, 0 otherwise. This
                // rotation goes straight to the undo service as its own step, separate from the
                // aggregator.
                if (item is IScalableTextDiagramItem && !(item is IScalableCurvedTextDiagramItem) && e.Command is RoutedUICommand && (e.Command as RoutedUICommand).Name == nameof(EditingCommands.ToggleTextDirectionCommand)) {
                    var graphController = diagram.Graph;
                    // The rotation command is created inside the loop, so with two matching
                    // scalable text items the selection rotation is issued twice, once per item.
                    int rotationAngle = (item as IScalableTextDiagramItem).IsTextHorizontal ? 90 : 0;
                    graphController.UndoRedoService.Execute(graphController.ManipulationService.CreateRotateCommand(diagram.Selection, rotationAngle, true) as IUndoableCommand);
                }

                // Each item adds its change to the shared aggregator, so the whole batch is
                // executed once below.
                item.ExecuteCommand(e.Command, e.Parameter, aggregator);
            }
            // Nothing changes until this call, when all collected item changes are applied
            // together.
            aggregator.Execute();
        }

        #endregion

        #region SnapToItems & SnapToSurface Command Handlers

        /// <summary>
        /// Toggles snapping to other items. The guard CanToggleSnapToItems ensures SnappingOptions
        /// is not null before it is read here.
        /// </summary>
        private static void OnSnapToItemsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            var so = diagram.Graph.EditorOptions.SnappingOptions;
            // SnappingOptions is replaced rather than mutated; only the items flag flips, and the
            // surface flag and distance are carried over.
            diagram.Graph.EditorOptions.SnappingOptions = new SnappingOptions(!so.SnapToItems, so.SnapToSurface, so.SnapDistance);
        }

        /// <summary>
        /// Toggles snapping to the surface, keeping the items flag and the snap distance.
        /// </summary>
        private static void OnSnapToSurfaceCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            if (diagram?.Graph == null) return;
            var so = diagram.Graph.EditorOptions.SnappingOptions;
            // Same replacement pattern; only the surface flag flips.
            diagram.Graph.EditorOptions.SnappingOptions = new SnappingOptions(so.SnapToItems, !so.SnapToSurface, so.SnapDistance);
        }

        #endregion

        #endregion

        #region Methods to catch all CanExecute events from commands
        private static void OnUndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            // Disabled when there is no graph, so the handlers' own null checks act as a second
            // guard.
            e.CanExecute = (diagram?.Graph != null) && (diagram.Graph.UndoRedoService.CanUndo);
        }

        /// <summary>
        /// Mirrors OnUndoCanExecute for redo.
        /// </summary>
        private static void OnRedoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            e.CanExecute = (diagram?.Graph != null) && (diagram.Graph.UndoRedoService.CanRedo);
        }

        private static void HasSelectedItems(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            // Gates every command that works on the current selection; with no selection those
            // commands stay disabled.
            e.CanExecute = (diagram?.Graph != null) && (diagram.Selection.Count > 0);
        }

        /// <summary>
        /// Grouping needs at least two selected items; a single selected item leaves the command
        /// disabled.
        /// </summary>
        private static void CanGroup(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            e.CanExecute = (diagram?.Graph != null) && (diagram.Selection.Count > 1);
        }

        /// <summary>
        /// Enabled when any selected item implements ICompositeDiagramItem.
        /// </summary>
        private static void CanUngroup(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            e.CanExecute = (diagram?.Graph != null) && diagram.Selection.OfType<ICompositeDiagramItem>().Any();
        }

        private static void OnBringingItemCommandCanBeExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            // The command is enabled when at least one selected item can move; the others are
            // skipped in the handler.
            e.CanExecute = (diagram?.Graph != null) && (diagram.Selection.Count > 0) && diagram.Selection.Any(c => diagram.Layers.TopLayer.CanBringUp(c));
        }

        /// <summary>
        /// Guard for bring down and bring to back: enabled when the top layer can move at least one
        /// selected item down.
        /// </summary>
        private static void OnBringingItemCommandCanBeExecuted2(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            e.CanExecute = (diagram?.Graph != null) && (diagram.Selection.Count > 0) && diagram.Selection.Any(c => diagram.Layers.TopLayer.CanBringDown(c));
        }

        /// <summary>
        /// Decides most text and shape guards by looking up a property name in what the selection
        /// reports as available.
        /// </summary>
        private static bool ContainsClonableProperty(Diagram diagram, string propertyName)
        {
            // A direct cast, so a selection that does not implement IPropertyInformationProvider
            // throws instead of returning false.
            var provider = (IPropertyInformationProvider)diagram.Selection;
            // The provider can be null only when Selection itself is null, that is, when there is
            // no Graph. A null AvailableProperties gives false through the == true comparison.
            return (provider != null) && (provider.AvailableProperties?.Contains(propertyName) == true);
        }

        /// <summary>
        /// Always enabled; the shared handler then forwards the command to each selected executor.
        /// </summary>
        private static void CanDuplicateText(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = true; }
        /// <summary>
        /// Each of these one-line guards passes the sender as a Diagram and lets the selection's
        /// property list decide.
        /// </summary>
        private static void CanToggleSubscript(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameSubscript); }
        private static void CanToggleUnderline(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameUnderline); }
        private static void CanToggleBold(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameBold); }
        private static void CanChangeFontFamily(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameFontFamily); }
        private static void CanChangeFontSize(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameFontSize); }
        /// <summary>
        /// Increase and decrease both check the same FontSize property name as ChangeFontSize.
        /// </summary>
        private static void CanIncreaseFontSize(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameFontSize); }
        private static void CanDecreaseFontSize(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameFontSize); }
        private static void CanToggleItalic(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameItalic); }
        private static void CanChangeLineSpacing(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameLineSpacing); }
        private static void CanChangeTextColor(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameTextColor); }
        private static void CanToggleSuperscript(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameSuperscript); }
        private static void CanToggleStrikethrough(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameStriketrough); }
        private static void CanToggleTextDirection(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameTextDirection); }
        private static void CanAlignLeft(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameLeftAlign); }
        private static void CanAlignRight(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameLeftAlign); }
        private static void CanAlignCenter(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameLeftAlign); }
        /// <summary>
        /// Justify is checked by item type rather than by property name; any selected paragraph
        /// item enables it.
        /// </summary>
        private static void CanAlignJustify(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = (sender as Diagram)?.Selection?.OfType<IParagraphDiagramItem>().Any() == true; }
        /// <summary>
        /// Both snap guards only need SnappingOptions to exist. The ?. chain covers a missing
        /// diagram, graph or editor options.
        /// </summary>
        private static void CanToggleSnapToItems(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = (sender as Diagram)?.Graph?.EditorOptions?.SnappingOptions != null; }
        private static void CanToggleSnapToSurface(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = (sender as Diagram)?.Graph?.EditorOptions?.SnappingOptions != null; }
        private static void CanChangeBorderColor(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameBorderColor); }
        private static void CanChangeBorderThickness(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameBorderThickness); }
        private static void CanChangeBackground(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameBackground); }
        /// <summary>
        /// Enabled when any selected item can invert its colors, matching the filter
        /// OnInvertColorsCommandExecuted applies.
        /// </summary>
        private static void CanInvertColors(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = (sender as Diagram)?.Selection?.OfType<IInvertableDiagramItem>().Any() == true; }
        /// <summary>
        /// Requires exactly one scalable text item; two or more disable the command.
        /// </summary>
        private static void CanWrapTextWidth(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = (sender as Diagram)?.Selection?.OfType<IScalableTextDiagramItem>().Count() == 1; }
        /// <summary>
        /// Edit mode is enabled when any selected item implements IEditableItem.
        /// </summary>
        private static void CanEditText(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = (sender as Diagram)?.Selection?.OfType<IEditableItem>().Any() == true; }
        /// <summary>
        /// These guards cover the checksum, text display, bearer-bar and module-width edits. Each
        /// checks its own property name in the selection's list.
        /// </summary>
        private static void CanDisplayChecksum(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameRenderChecksum); }
        private static void CanToggleShowChecksum(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameDisplayChecksum); }
        private static void CanToggleShowText(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameDisplayText); }
        private static void CanKeepTextAspectRatio(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameKeepTextAtCenter); }
        private static void CanChangeChecksumDistance(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameChecksumToTextDistance); }
        private static void CanChangeChecksumPosition(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameChecksumMapMode); }
        private static void CanChangeBearerBars(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameBearerBars); }
        private static void CanChangeBearerBarWidth(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameBearerBarWidth); }
        private static void CanChangeModuleWidth(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ContainsClonableProperty(sender as Diagram, PropertyNameModuleWidth); }
        /// <summary>
        /// The two conversion guards match the count checks inside their handlers: exactly one item
        /// of the source type.
        /// </summary>
        private static void CanConvertToParagraph(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = (sender as Diagram)?.Selection?.OfType<IScalableTextDiagramItem>().Count() == 1; }
        private static void CanConvertToScalable(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = (sender as Diagram)?.Selection?.OfType<IParagraphDiagramItem>().Count() == 1; }

        /// <summary>
        /// Shared by next, previous and toggle-selection.
        /// </summary>
        private static void CanSelectItem(object sender, CanExecuteRoutedEventArgs e)
        {
            // Selection stepping needs at least one item on the top layer.
            e.CanExecute = (sender as Diagram)?.Graph?.Layers.TopLayer.LogicalItems.Any() == true;
        }

        #endregion

        #endregion

        #region Helpers

        /// <summary>
        /// Gets the next item to select by the given index increment.
        /// </summary>
        /// <param name="graphController">The target diagram controller</param>
        /// <param name="indexIncrement">The index increment to apply for collection items</param>
        /// <returns>A <see cref="IDiagramItem"/> instance that represents the next item to select</returns>
        private static IDiagramItem GetNextItemByIndexIncrement(IGraphController graphController, short indexIncrement)
        {
            // Stays null only if both branches below fail, which the wrap fallback and the
            // first-item branch prevent while the top layer has items.
            IDiagramItem itemToSelect = null;

            // Only a single selected item gives a starting index; any other count starts again
            // from the top layer's first item.
            if (graphController.SelectionService.Selection.Count == 1)
            {
                // First is safe here because Count was just checked to be 1.
                var selectedItem = graphController.SelectionService.Selection.First();
                // The cast assumes the top layer's LogicalItems is a DiagramItemCollection,
                // because IndexOf and the indexer are needed here.
                var items = (DiagramItemCollection)graphController.Layers.TopLayer.LogicalItems;
                // An item missing from the top layer gives IndexOf -1, which Math.Max clamps to 0,
                // so stepping starts from the first item. For example, with 4 items and increment
                // 1 that gives index 1.
                int itemIndex = Math.Max(items.IndexOf(selectedItem), 0) + indexIncrement;
                // For example, with 4 items and the third selected (index 2), +1 gives index 3,
                // the last item. From index 3, +1 gives 4, which is out of range, so null is
                // stored here.
                itemToSelect = itemIndex < 0 || itemIndex >= items.Count ? null : items[itemIndex];
                // Stepping past either end wraps around: -1 from index 0 yields the last item, and
                // +1 from the last index yields the first.
                itemToSelect = itemToSelect ?? (indexIncrement < 0 ? items[items.Count - 1] : items[0]);
            }
            else
            {
                // With zero or several items selected, selection restarts at the first item of the
                // top layer. CanSelectItem requires that layer to have at least one item, so
                // First() has something to return while that guard holds.
                itemToSelect = graphController.Layers.TopLayer.LogicalItems.First();
            }

            // The caller selects the returned item only if it is not null.
            return itemToSelect;
        }

        #endregion

        #region Item Command Handlers

        /// <summary>
        /// Selects the item given as the parameter. Despite the command's name, this handler only
        /// calls Select and never removes an item from the selection.
        /// </summary>
        private static void OnToggleItemSelectionCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = sender as Diagram;
            var item = e.Parameter as IDiagramItem;

            if ((diagram?.Graph == null) || (item == null)) return;
            diagram.Graph.SelectionService.Select(item);
        }

        /// <summary>
        /// Called after a layer is hidden, so the selection holds no items from that hidden layer.
        /// </summary>
        private void RemoveLayerItemsFromSelection(IDiagramLayer layer)
        {
            // The selection is copied to an array first because removing items changes the
            // collection during the loop.
            foreach (var item in Selection.ToArray())
            {
                // Only items listed in the given layer's LogicalItems are removed; selected items
                // on other layers stay selected.
                if (layer.LogicalItems.Contains(item)) Graph.SelectionService.RemoveFromSelection(item);
            }
        }

        #endregion

        /// <summary>
        /// Returns the KeyBinding it received, so the call can sit inside InputBindings.Add and
        /// inside the list initializer.
        /// </summary>
        static KeyBinding PatchBindingWithCommandParameter(KeyBinding keyBinding, Binding commandParameterBinding, Diagram diagram) {
            // The command parameter is data-bound, so a later change to an increment property
            // reaches existing key bindings without rebuilding them.
            BindingOperations.SetBinding(keyBinding, InputBinding.CommandParameterProperty, commandParameterBinding);
            // Setting the target routes the key command to this diagram even when another element
            // has focus.
            keyBinding.CommandTarget = diagram;
            return keyBinding;
        }

        /// <summary>
        /// Turns an increment into its negative for the Left and Up bindings, e.g. 1.0 into -1.0 or
        /// 5.0 into -5.0.
        /// </summary>
        private class InvertConverter : IValueConverter
        {
            /// <summary>
            /// The value comes from a double dependency property, which is what the unboxing cast
            /// expects.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Negates the bound increment; the cast expects a double, and a value of any other
                // type throws.
                return -(double)value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Bindings using this converter are one-way, so conversion back is never
                // requested.
                throw new NotSupportedException();
            }
        }
    }
}
