/*
 * Gives a barcode diagram item a WPF visual and an in-place text editor. A subclass builds the
 * visual, and this class copies the base item's size, position, rotation, z-order and visibility
 * changes onto it. Entering edit mode with a single-value data source lays a Viewbox-wrapped
 * TextBox over the visual in its adorner layer; each edit writes the text back to the item and to
 * the source. Commands are looked up in a per-instance table, and unhandled ones fall back to
 * Options when it is a command executor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Drawing;
using System.Windows.Media;
using System.Collections.Generic;
using TalbeRia.Controls.Diagrams.Visuals.Adorners;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
using TalbeRia.Core.Diagrams.Services;
using Splat;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    public abstract class WpfBarcodeDiagramItem : BarcodeDiagramItem, IVisualizableDiagramItem, ICommandExecutor, IEditableItem
    {
        #region Readonly Fields

        /// <summary>
        /// One array shared by all instances and returned as is by GetContextMenu, with a null
        /// entry kept between Copy and Delete.
        /// </summary>
        private static readonly MenuInformation[] contextMenuItems =
        {
            new MenuInformation(CodeResources.Cut, ApplicationCommands.Cut),
            new MenuInformation(CodeResources.Copy, ApplicationCommands.Copy),
            null,
            new MenuInformation(CodeResources.Delete, ApplicationCommands.Delete),
        };

        /// <summary>
        /// Maps each handled command to an action taking the command parameter and the aggregator
        /// that receives undoable commands; filled once in the constructor.
        /// </summary>
        private readonly IDictionary<ICommand, Action<object, ICommandAggregator>> _commandHandlers;

        #endregion

        #region Protected Fields

        // Base visual wich all other items should inherith from this
        protected FrameworkElement _visual;

        /// <summary>
        /// Null until edit mode is first entered with a single-value source; afterwards it holds
        /// the Viewbox built by CreateEditor, which ShowEditAdorner reads back as a Viewbox with a
        /// TextBox child.
        /// </summary>
        protected UIElement _activeEditor;

        #endregion

        #region Private Fields

        /// <summary>
        /// Created together with the editor on the first entry and never replaced, so later entries
        /// reuse it.
        /// </summary>
        private EditAdorner _editAdorner;

        /// <summary>
        /// The layer the adorner was last added to; hiding removes the adorner from this layer
        /// without looking one up again.
        /// </summary>
        private AdornerLayer _adornerLayer;

        #endregion

        #region Constructors

        /// <summary>
        /// CreateVisual runs inside this constructor, before a subclass's own constructor body, so
        /// it cannot rely on fields that body sets.
        /// </summary>
        public WpfBarcodeDiagramItem()
        {
            // Create the base visual, this method should be implement on the inherit class.
            _visual = CreateVisual();

            _commandHandlers = new Dictionary<ICommand, Action<object, ICommandAggregator>>();
            AddCommandHandlers(_commandHandlers);
        }

        #endregion

        // This property is the base property to get the visual of the element.
        public UIElement Visual => _visual;

        #region IEditableItem implementation

        /// <summary>
        /// Starts with an empty handler, so it is never null and the setter can raise it without a
        /// check.
        /// </summary>
        public event Action<bool> IsInEditModeChanged = delegate { };

        /// <summary>
        /// The toggle handler checks this, and as it is always false it never blocks edit mode.
        /// </summary>
        public bool IsReadOnly => false;

        private bool _isInEditMode;

        public bool IsInEditMode
        {
            get => _isInEditMode;
            set
            {
                if (_isInEditMode == value)
                    return;

                var oldMode = _isInEditMode;
                _isInEditMode = value;
                // The hook shows or hides the editor before listeners hear of the change.
                OnIsInEditModeChanged(oldMode, value);
                IsInEditModeChanged(value);
            }
        }
        #endregion

        #region Virtual / Abstract Methods and Properties

        protected abstract FrameworkElement CreateVisual();

        protected virtual void OnIsInEditModeChanged(bool oldMode, bool newMode)
        {
            if (newMode)
                ShowEditAdorner();
            else
                HideEditAdorner();
        }

        protected virtual void ShowEditAdorner()
        {
            // With any other source type the flag still changes, but no editor is shown.
            if (Source is SingleValueBarcodeDataSource)
            {
                // Editor and overlay are made once and reused on each later entry into edit mode.
                if (_editAdorner == null)
                {
                    _activeEditor = CreateEditor();

                    _editAdorner = new EditAdorner(Visual, _activeEditor);
                }

                // The box is refreshed from Text on each entry; setting it raises TextChanged,
                // which writes the same value back to Text and the source.
                if (_activeEditor != null)
                {
                    ((_activeEditor as Viewbox).Child as TextBox).Text = Text;
                }

                // The adorner layer is looked up on each entry, so a visual that was not yet in a
                // tree with one finds it later; while there is none the editor is not shown.
                _adornerLayer = AdornerLayer.GetAdornerLayer(Visual);
                _adornerLayer?.Add(_editAdorner);
            }
        }

        /// <summary>
        /// Builds a borderless, multi-line, wrapping TextBox seeded with Text and wired to write
        /// each change back; Stretch.Fill lets the Viewbox scale it up or down, non-uniformly, to
        /// the size it is given.
        /// </summary>
        protected UIElement CreateEditor()
        {
            var textBox = new TextBox
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BorderThickness = new Thickness(0),
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
            };

            textBox.Text = Text;
            textBox.TextChanged += OnEditEditorTextChanged;

            return new Viewbox
            {
                StretchDirection = StretchDirection.Both,
                Stretch = System.Windows.Media.Stretch.Fill,
                Child = textBox
            };
        }

        private void OnEditEditorTextChanged(object sender, TextChangedEventArgs args)
        {
            // The cast relies on the source still being the single-value source that was checked
            // when the editor was shown.
            Text = (sender as TextBox).Text;
            (Source as SingleValueBarcodeDataSource).Value = Text;
        }

        protected virtual void HideEditAdorner()
        {
            // Before the editor has ever been shown there is nothing to remove; afterwards the
            // adorner is removed but kept for reuse.
            if(_editAdorner == null)
                return;

            _adornerLayer?.Remove(_editAdorner);
        }
        #endregion

        public virtual void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
        {
            // Commands in the table run here; others go to Options when it implements
            // ICommandExecutor and are otherwise dropped.
            if (_commandHandlers.TryGetValue(command, out var handler2))
                handler2(parameter, aggregator);
            else
                (Options as ICommandExecutor)?.ExecuteCommand(command, parameter, aggregator);
        }

        public MenuInformation[] GetContextMenu() => contextMenuItems;

        #region Protected Methods

        protected override void OnSizeChanged(SizeF old, SizeF newSize)
        {
            SetSize(newSize);
        }

        protected override void OnPositionChanged(PointF oldPosition, PointF newPosition)
        {
            SetPosition(newPosition);
        }

        protected override void OnRotationAngleChanged(float old, float value)
        {
            // The first rotation installs a RotateTransform about the visual's centre, and later
            // changes only set its angle; any other kind of RenderTransform already there is
            // replaced.
            var rotation = Visual.RenderTransform as RotateTransform;
            if (rotation == null)
            {
                rotation = new RotateTransform();
                Visual.RenderTransform = rotation;
                Visual.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            }

            rotation.Angle = value;
        }

        protected override void OnZIndexChanged(int oldZIndex, int newZIndex)
        {
            // The attached property only takes effect when the visual's parent is a Panel.
            Panel.SetZIndex(Visual, newZIndex);
        }

        protected override void OnIsVisibleChanged(bool old, bool value)
        {
            // A hidden item is collapsed, so it takes no layout space.
            _visual.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #endregion

        #region Private Methods

        protected virtual void SetSize(SizeF size)
        {
            _visual.Width = size.Width;
            _visual.Height = size.Height;
        }

        protected virtual void SetPosition(PointF position)
        {
            Canvas.SetLeft(_visual, position.X);
            Canvas.SetTop(_visual, position.Y);
        }

        protected virtual void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
        {
            // A non-null parameter is converted to bool and used as the target mode; a null one
            // flips the mode. For example, "true" with the mode off turns it on, and null with the
            // mode on turns it off.
            commandHandlers.Add(ShapeCommands.ToggleEditModeCommand, (p, s) => IsInEditMode = !IsReadOnly && (p != null ? Convert.ToBoolean(p) : !IsInEditMode));

            // Adds to the aggregator an undoable command built with the current Foreground and the
            // parameter, which sets Foreground through the field-binding interface.
            commandHandlers.Add(EditingCommands.ChangeTextColorCommand, (p, s) => s.Add(
                new UndoableValueDelegateCommand<IBarcodeDiagramItem, object>(CodeResources.ChangeForeground,
                    this, (i, v) => ((IFieldBindingTarget)i).SetProperty(() => Foreground, v), GetPropertyValue(() => Foreground), p)));
        }
        #endregion
    }
}
