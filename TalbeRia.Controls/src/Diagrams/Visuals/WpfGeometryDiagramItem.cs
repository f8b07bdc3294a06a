/*
 * Shows a geometry diagram item as a WPF Path, created in the constructor and then updated by the
 * base item's change hooks for shape data, size, canvas position, fill, stroke, stroke thickness,
 * rotation, z-order, visibility and flips. Commands are looked up in a per-instance table; each
 * handler wraps its change in a command and adds it to the aggregator it receives, and commands
 * without a handler are ignored.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Services;
using Splat;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    public class WpfGeometryDiagramItem : GeometryDiagramItem, IVisualizableDiagramItem, ICommandExecutor
    {
        #region Static Fields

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
        #endregion

        #region Fields

        private readonly Path _path;

        private readonly IDictionary<ICommand, Action<object, ICommandAggregator>> _commandHandlers;

        #endregion

        #region Constructors

        public WpfGeometryDiagramItem()
        {
            // Stretch.Fill scales the geometry to the Width and Height that OnSizeChanged sets, so
            // the shape follows the item's size. The stroke has zero thickness until the item sets
            // one.
            _path = new Path
            {
                Stretch = Stretch.Fill,
                SnapsToDevicePixels = true,
                StrokeThickness = 0
            };

            _commandHandlers = new Dictionary<ICommand, Action<object, ICommandAggregator>>();
            AddCommandHandlers(_commandHandlers);
        }

        #endregion

        #region Properties

        public UIElement Visual => _path;

        #endregion

        #region Public Methods

        public virtual void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
        {
            if (_commandHandlers.TryGetValue(command, out var handler2))
                handler2(parameter, aggregator);
        }

        public MenuInformation[] GetContextMenu() => contextMenuItems;
        #endregion

        #region Protected Methods

        protected override void OnDataChanged(TalbeRia.Core.Media.Geometry olgGeometry, TalbeRia.Core.Media.Geometry newGeometry)
        {
            // Each new geometry is converted to a WPF geometry, which replaces the path data.
            _path.Data = newGeometry.ToNative();
        }

        protected override void OnSizeChanged(SizeF old, SizeF newSize)
        {
            _path.Width = newSize.Width;
            _path.Height = newSize.Height;
        }

        protected override void OnPositionChanged(PointF oldPosition, PointF newPosition)
        {
            Canvas.SetLeft(_path, newPosition.X);
            Canvas.SetTop(_path, newPosition.Y);
        }

        protected override void OnBackgroundChanged(System.Drawing.Color? old, System.Drawing.Color? newFill)
        {
            // A null colour gives a null brush, which leaves the path unfilled; a null border
            // colour leaves it without a stroke in the same way.
            _path.Fill = newFill?.ToNativeBrush();
        }

        protected override void OnBorderColorChanged(System.Drawing.Color? old, System.Drawing.Color? value)
        {
            _path.Stroke = value?.ToNativeBrush();
        }

        protected override void OnBorderThicknessChanged(float old, float value)
        {
            _path.StrokeThickness = value;
        }

        protected override void OnRotationAngleChanged(float old, float value)
        {
            // The first rotation installs a RotateTransform about the path's centre, and later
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
            // The attached property only takes effect when the path's parent is a Panel.
            Panel.SetZIndex(Visual, newZIndex);
        }

        protected override void OnIsVisibleChanged(bool old, bool value)
        {
            // A hidden item is collapsed, so it takes no layout space.
            _path.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        protected virtual void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
        {
            // Background and border colour commands come from the base item's factories, built
            // from the raw parameter.
            commandHandlers.Add(EditingCommands.ChangeBackgroundCommand, (p, s) => s.Add(CreateChangeBackgroundCommand(p)));
            commandHandlers.Add(EditingCommands.ChangeBorderColorCommand, (p, s) => s.Add(CreateChangeBorderColorCommand(p)));
            // Thickness uses the current BorderThickness and the parameter converted to float, so
            // a parameter of 2 becomes 2f and 1.5 becomes 1.5f.
            commandHandlers.Add(EditingCommands.ChangeBorderThicknessCommand, (p, s) => s.Add(
                new UndoableValueDelegateCommand<IGeometryDiagramItem, float>(CodeResources.BorderThickness,
                this, (i, v) => i.BorderThickness = v, BorderThickness, Convert.ToSingle(p))));
        }
        #endregion
        #region Flip Overrides

        protected override void OnFlipXChanged(bool oldValue, bool newValue)
        {
            // Both flips pass the new value and the path to the base item's flip helpers.
            OnFlipX(newValue, Visual);
        }

        protected override void OnFlipYChanged(bool oldValue, bool newValue)
        {
            OnFlipY(newValue, Visual);
        }
        #endregion
    }
}
