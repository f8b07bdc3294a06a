/*
 * Shows a manipulation adorner over the diagram's selection and turns drags on its handles into
 * live rotate or resize edits with undo. Attaching binds the adorner once the diagram and then its
 * surface have loaded. Whenever the adorner swaps its chrome, the drag handlers move to the new
 * chrome. Each drag start picks one action object, which receives every delta and the completion
 * and is then dropped. Actions change items through ApplyState while dragging and, if something
 * changed, add an undo entry from the state at drag start to the last applied state.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Controls.Diagrams.Visuals.Adorners;
using TalbeRia.Controls.Utils;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using Splat;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace TalbeRia.Controls.Diagrams.Tools;

public class ManipulationAdornerTool : ToolBase
{
    private ManipulationAdorner? _adorner;
    /// <summary>
    /// Selection captured on attach; every drag action operates on it.
    /// </summary>
    private ICompositeDiagramItem? _item;
    private ActionBase? _action;
    private SnapTool? _snapper;

    protected override void OnAttached(Diagram diagram)
    {
        _item = diagram.Selection;
        // The snap tool may be absent, and the resize actions reach it only through
        // null-conditional checks.
        _snapper = _manager.GetServiceOfType<SnapTool>();
        
        AttachAdorner();
    }

    protected override void OnDetached(Diagram diagram)
    {
        _item = null;
        _snapper = null;

        // The adorner object is kept after detaching, so a later Attach reuses it instead of
        // building another one and subscribing ChromeChanged a second time.
        if (_adorner is not null)
        {
            _adorner.ClearSelectionBinding();
            UnregisterHandlers(_adorner.Chrome);

            VisualUtils.UnregisterAdorner(diagram.Surface, _adorner);
        }
    }

    private void AttachAdorner()
    {
        // Runs Attach once the diagram is loaded, and Attach in turn waits for the surface to load
        // before registering the adorner.
        VisualUtils.ExecuteWhenLoaded(_diagram, Attach);
    }

    private void Attach()
    {
        if (_adorner is null)
        {
            _adorner = new ManipulationAdorner(_diagram);
            _adorner.ChromeChanged += OnAdornerChromeChanged;
        }

        _adorner.SetSelectionBinding(_item);
        VisualUtils.ExecuteWhenLoaded(_diagram.Surface, RegisterAdorner);
    }

    private void RegisterAdorner()
    {
        VisualUtils.RegisterAdorner(_diagram.Surface, _adorner);
    }
    
    /// <summary>
    /// Moving the three drag handlers from the old chrome to the new one keeps a single
    /// subscription on the live chrome. Either argument may be null, and the helpers skip a null
    /// chrome.
    /// </summary>
    private void OnAdornerChromeChanged(IManipulationChrome oldChrome, IManipulationChrome newChrome)
    {
        UnregisterHandlers(oldChrome);
        RegisterHandlers(newChrome);
    }

    private void RegisterHandlers(IManipulationChrome? chrome)
    {
        if (chrome is null)
            return;

        chrome.HandleDragStarted += OnDragStarted;
        chrome.HandleDragDelta += OnDragDelta;
        chrome.HandleDragCompleted += OnDragCompleted;
    }

    private void UnregisterHandlers(IManipulationChrome? chrome)
    {
        if (chrome is null)
            return;
        
        chrome.HandleDragStarted -= OnDragStarted;
        chrome.HandleDragDelta -= OnDragDelta;
        chrome.HandleDragCompleted -= OnDragCompleted;
    }
    
    private void OnDragStarted(object sender, DragStartedEventArgs e)
    {
        // The rotation handle gets a rotation action. Any other handle resizes: the single-item
        // action when the selection holds exactly one item, so that item's own rotation is taken
        // into account, and the multi-item action otherwise.
        if (sender == _adorner!.Chrome.RotationHandle)
            _action = RotationAction.From(_graph, _item!, _diagram.Surface);
        else if (_item!.Count == 1)
            _action = new ResizeSingleAction(_graph, _item!, _diagram.Surface, sender as Thumb, _snapper!);
        else
            _action = new ResizeMultipleAction(_graph, _item!, _diagram.Surface, sender as Thumb, _snapper!);
        
        _action.Started(e);
    }

    private void OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        // Deltas that arrive with no started action are ignored.
        if (_action is null)
            return;
        
        _action.Process(e);
    }
    
    private void OnDragCompleted(object sender, DragCompletedEventArgs e)
    {
        if (_action is null)
            return;
        
        _action.Completed(e);
        // Clearing the action ends the drag, so stray deltas arriving afterwards do nothing.
        _action = null;
    }
    
    #region ActionBase

    /// <summary>
    /// Per-drag sequence: Started once, Process for each delta, then Completed once. Source and
    /// Graph are filled by the derived constructors or factory.
    /// </summary>
    private abstract class ActionBase
    {
        protected ICompositeDiagramItem Source = null!;
        protected IGraphController Graph = null!;
        
        public abstract void Started(DragStartedEventArgs e);
        public abstract void Process(DragDeltaEventArgs e);
        public abstract void Completed(DragCompletedEventArgs e);
    }
    
    #endregion
    
    #region RotationArgs

    private class RotationAction : ActionBase
    {
        private DiagramSurface _surface = null!;

        private Vector _startMousePosition;
        private Point _center;
        private double _initialRotationAngle;
        private DiagramItemState _startState;
        private DiagramItemState _state;
        
        public static RotationAction From(IGraphController graph, ICompositeDiagramItem item, DiagramSurface surface)
        {
            var action = new RotationAction
            {
                Graph = graph,
                Source = item,
                _surface = surface,
            };
            
            return action;
        }
        
        public override void Started(DragStartedEventArgs e)
        {
            // Rotation pivots on the centre of the selection bounds, and the start vector points
            // from that centre to the pointer.
            _center = new Point(Source.Bounds.CenterX(), Source.Bounds.CenterY());
            var currentMousePosition = Mouse.GetPosition(_surface);
            _startMousePosition = currentMousePosition - _center;
            _initialRotationAngle = Source.RotationAngle;
            
            _startState = Source.SaveState();
            _state = _startState;
        }

        public override void Process(DragDeltaEventArgs e)
        {
            var mousePosition = Mouse.GetPosition(_surface) - _center;
            // Vector.AngleBetween returns a signed angle in degrees from -180 to 180, and negative
            // values are shifted into 0 to 360. Example: a start angle of 30 and a drag of -90
            // degrees gives dif 270 and a new angle of (30 + 270) % 360 = 300.
            var dif = Vector.AngleBetween(_startMousePosition, mousePosition);
            if (dif < 0)
                dif = dif + 360.0;
            
            var rotationAngle = (float)((_initialRotationAngle + dif) % 360.0);
            // The angle is always measured against the start vector and added to the start angle,
            // so each delta replaces the previous rotation instead of accumulating onto it.
            _state = Source.Rotate(rotationAngle);
            
            Source.ApplyState(_state);
        }
        
        public override void Completed(DragCompletedEventArgs e)
        {
            // A drag that ends at the start angle adds no undo entry.
            if (_initialRotationAngle == Source.RotationAngle)
                return;
            
            // The entry is added rather than executed because the final state is already applied
            // to the items.
            Graph.UndoRedoService.Add(new UndoableStateCommand(
                "Rotation", Source, _startState, _state));
        }
    }
    
    #endregion
    
    #region ResizeArgs

    /// <summary>
    /// Shared resize data: the handle being dragged, the bounds at drag start (OldBounds), the
    /// bounds being edited (AdjustableBounds) and the states needed for undo.
    /// </summary>
    private abstract class ResizeActionBase : ActionBase
    {
        protected Thumb ControlPoint = null!;
        protected Rect OldBounds;
        protected RectangleF AdjustableBounds;
        protected DiagramSurface Surface = null!;
        protected DiagramItemState StartState;
        protected DiagramItemState State;
        protected SnapTool? Snapper;
        
        public ResizeActionBase(
            IGraphController graph, 
            ICompositeDiagramItem source, 
            DiagramSurface surface, 
            Thumb controlPoint, 
            SnapTool snapper)
        {
            Graph = graph;
            Source = source;
            Surface = surface;
            ControlPoint = controlPoint;
            Snapper = snapper;
        }
        
        public override void Started(DragStartedEventArgs e)
        {
            AdjustableBounds = Source.Bounds;
            OldBounds = AdjustableBounds.ToNative();

            StartState = Source.SaveState();
            State = StartState;
            
            // Snapping is switched on only for the length of a drag and only when the snap tool
            // allows it; Completed switches it off again.
            if (Snapper?.CanSnap is true)
                Snapper!.Activate();
        }

        public override void Completed(DragCompletedEventArgs e)
        {
            Snapper?.Deactivate();
            
            // A resize that leaves the bounds as they were at drag start adds no undo entry.
            if (OldBounds == Source.Bounds.ToNative())
                return;
            
            Graph.UndoRedoService.Add(new UndoableStateCommand(
                "Resize", Source, StartState, State));
        }
        
    }
    
    private class ResizeMultipleAction : ResizeActionBase
    {
        public ResizeMultipleAction(
            IGraphController graph, 
            ICompositeDiagramItem source, 
            DiagramSurface surface, 
            Thumb controlPoint, 
            SnapTool snapper) 
            : base(graph, source, surface, controlPoint, snapper)
        {
        }

        public override void Process(DragDeltaEventArgs e)
        {
            // Zoom is clamped to at least 1, so deltas shrink when zoomed in but never grow when
            // zoomed out. For example, zoom 2 turns a 10-pixel move into 5 units, while zoom 0.5
            // leaves it at 10.
            var zoom = Math.Max(Graph.Zoom, 1);
            var hChange = e.HorizontalChange / zoom;
            var vChange = e.VerticalChange / zoom;
            
            double dx = 0;
            double dw = 0;

            double x = AdjustableBounds.X;
            double y = AdjustableBounds.Y;
            double width = AdjustableBounds.Width;
            double height = AdjustableBounds.Height;
            
            // The aspect ratio is locked by the editor option, by holding Shift, or when the
            // selection is rotated by an angle that is not a multiple of 90 degrees.
            var lockAspectRatio = Graph.EditorOptions.KeepAspectRatio 
                                  || Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)
                                  || Source.RotationAngle % 90 != 0;

            // Zero height falls back to a ratio of 1 so the division never runs.
            var aspectRatio = height > 0 ? width / height : 1;
            var mouse = Mouse.GetPosition(Surface).FromNative();

            if (Snapper?.CanSnap is true)
            {
                // A successful snap adds its vector to the pointer deltas before they are applied.
                var snap = Snapper.Snap(mouse);
                if (snap.IsSuccessful)
                {
                    hChange += snap.SnapVector.Width;
                    vChange += snap.SnapVector.Height;
                }
            }
            
            // Edge-centre handles have Center alignment on one axis. With the ratio locked they do
            // nothing, so only corner handles resize proportionally.
            var validAlignment = ControlPoint.HorizontalAlignment == HorizontalAlignment.Center ||
                                 ControlPoint.VerticalAlignment == VerticalAlignment.Center;

            if (lockAspectRatio && validAlignment)
                return;

            switch (ControlPoint.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    // dx is how far the top edge moves down, which is also how much the height
                    // shrinks. Capping dx at the height keeps the height from going negative:
                    // dragging the top of a 20-high box down by 30 gives dx 20 and height 0.
                    dx = Math.Min(vChange, height);
                    y += dx;
                    height -= dx;
                    break;
                case VerticalAlignment.Bottom:
                    // For the bottom edge the sign is flipped. Dragging down by 15 gives dx -15,
                    // so the height grows by 15 while y stays put.
                    dx = Math.Min(-vChange, height);
                    height -= dx;
                    break;
            }

            switch (ControlPoint.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    // With the ratio locked, the width change follows the height change. For a 200
                    // by 100 box (ratio 2), moving a corner's top edge down 10 gives dx 10 and dw
                    // 20.
                    dw = lockAspectRatio ? dx * aspectRatio : Math.Min(hChange, width);
                    x += dw;
                    width -= dw;
                    break;
                case HorizontalAlignment.Right:
                    dw = lockAspectRatio ? dx * aspectRatio : Math.Min(-hChange, width);
                    width -= dw;
                    break;
            }
            
            // The edited bounds stay in AdjustableBounds so the next delta builds on them. They
            // are then turned into a state and applied at once.
            AdjustableBounds = new RectangleF((float)x, (float)y, (float)width, (float)height);
            State = Source.UpdateBounds(AdjustableBounds);
            Source.ApplyState(State);
            
            Graph.MakeVisible(mouse);
        }
    }
    
    private class ResizeSingleAction : ResizeActionBase
    {
        /// <summary>
        /// Item rotation in radians, read at drag start.
        /// </summary>
        private float _rotation;
        /// <summary>
        /// Relative point at the item's centre, used in the position corrections below.
        /// </summary>
        private Point _alignment = new(0.5, 0.5);
        private IDiagramItem _item;
        
        public ResizeSingleAction(
            IGraphController graph, 
            ICompositeDiagramItem source, 
            DiagramSurface surface, 
            Thumb controlPoint, 
            SnapTool snapper) 
            : base(graph, source, surface, controlPoint, snapper)
        {
            // Works on the one item inside the selection rather than on the composite.
            _item = source.FirstOrDefault()!;
        }

        /// <summary>
        /// Replaces the base start so that the state is saved from the item itself rather than from
        /// the selection.
        /// </summary>
        public override void Started(DragStartedEventArgs e)
        {
            _rotation = _item.RotationAngle;
            if (_rotation != 0)
                _rotation *= Convert.ToSingle(Math.PI / 180);
            
            StartState = _item.SaveState();
            State = StartState;
            
            if (Snapper?.CanSnap is true)
                Snapper!.Activate();
        }

        public override void Process(DragDeltaEventArgs e)
        {
            var zoom = Math.Max(Graph.Zoom, 1);
            var hChange = e.HorizontalChange / zoom;
            var vChange = e.VerticalChange / zoom;
            
            double dx = 0;
            double dw = 0;

            // Works in the item's unrotated frame, using its position and size before rotation
            // rather than the rotated bounds.
            double x = _item.Position.X;
            double y = _item.Position.Y;
            double width = _item.Size.Width;
            double height = _item.Size.Height;
            
            // Unlike the multi-item action, rotation alone does not lock the ratio here, because
            // edges are moved along the item's rotated axes below.
            var lockAspectRatio = Graph.EditorOptions.KeepAspectRatio 
                                  || Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

            var aspectRatio = height > 0 ? width / height : 1;
            var mouse = Mouse.GetPosition(Surface).FromNative();
            
            if (Snapper?.CanSnap is true)
            {
                var snap = Snapper.Snap(mouse);
                if (snap.IsSuccessful)
                {
                    hChange += snap.SnapVector.Width;
                    vChange += snap.SnapVector.Height;
                }
            }
            
            var validAlignment = ControlPoint.HorizontalAlignment == HorizontalAlignment.Center ||
                                 ControlPoint.VerticalAlignment == VerticalAlignment.Center;

            if (lockAspectRatio && validAlignment)
                return;

            switch (ControlPoint.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    dx = Math.Min(vChange, height);
                    // The trig terms shift the unrotated position so that, for an item rotated
                    // about its centre (_alignment), the edge opposite the dragged one stays fixed
                    // on screen. At rotation 0 they reduce to the plain case: the top handle gives
                    // y += dx with x unchanged, and the bottom handle changes only the height.
                    y += dx * Math.Cos(-_rotation) + _alignment.Y * dx * (1 - Math.Cos(-_rotation));
                    x += dx * Math.Sin(-_rotation) - _alignment.Y * dx * Math.Sin(-_rotation);
                    height -= dx;
                    break;
                case VerticalAlignment.Bottom:
                    dx = Math.Min(-vChange, height);
                    y += _alignment.Y * dx * (1 - Math.Cos(-_rotation));
                    x -= dx * _alignment.Y * Math.Sin(-_rotation);
                    height -= dx;
                    break;
            }
            
            switch (ControlPoint.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    dw = lockAspectRatio ? dx * aspectRatio : Math.Min(hChange, width);
                    // The same correction applies along the item's rotated x-axis. At rotation 0
                    // the left handle gives x += dw, and the right handle changes only the width.
                    y += dw * Math.Sin(_rotation) - _alignment.X * dw * Math.Sin(_rotation);
                    x += dw * Math.Cos(_rotation) + _alignment.X * dw * (1 - Math.Cos(_rotation));
                    width -= dw;
                    break;
                case HorizontalAlignment.Right:
                    dw = lockAspectRatio ? dx * aspectRatio : Math.Min(-hChange, width);
                    y -= _alignment.X * dw * Math.Sin(_rotation);
                    x += dw * _alignment.X * (1 - Math.Cos(_rotation));
                    width -= dw;
                    break;
            }
            
            var pos = new Point(x, y).FromNative();
            var size = new Size(width, height).FromNative();
            // The new state pairs the unrotated position and size with the bounds of that
            // rectangle rotated by the item's angle.
            var bounds = new RectangleF(pos, size).Rotate(_item.RotationAngle);
            State = new DiagramItemState(_item, bounds, pos, size, _item.RotationAngle);
            _item.ApplyState(State);
            
            Graph.MakeVisible(mouse);
        }
        
        public override void Completed(DragCompletedEventArgs e)
        {
            Snapper?.Deactivate();
            
            if (OldBounds == Source.Bounds.ToNative())
                return;
            
            // The undo entry targets the item, matching the states that were saved from it.
            Graph.UndoRedoService.Add(new UndoableStateCommand(
                "Resize", _item, StartState, State));
        }
    }
    
    #endregion
}
