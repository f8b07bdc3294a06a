/*
 * Snaps rectangles or points to nearby diagram items and to the surface edges, and shows the
 * resulting snap lines through an adorner. On attach, the adorner is created once the diagram has
 * loaded. Activation records the target rectangles once and registers the adorner. Snap sends
 * bounds and those recorded targets to a SnappingEngine and passes the engine's snapping lines to
 * the adorner. Deactivation clears the targets and lines and unregisters the adorner.
 */
#region

using Splat;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TalbeRia.Controls.Diagrams.Visuals.Adorners;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Snapping;

#endregion

namespace TalbeRia.Controls.Diagrams.Tools
{
    public class SnapTool : ToolBase
    {
        #region Fields

        private readonly SnappingEngine _snapping = new SnappingEngine();
        /// <summary>
        /// Snap targets recorded at activation; they stay null while inactive or when both snapping
        /// options are off.
        /// </summary>
        private RectangleF[] _tmp;
        private SnapLineAdorner _adorner;

        #endregion

        #region Constructors

        public SnapTool()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Uses the same test as GetRectAreasForSnapping, so it is false exactly when activation
        /// would leave no targets.
        /// </summary>
        public bool CanSnap
            => _diagram?.SnappingOptions != null && (_diagram.SnappingOptions.SnapToItems || _diagram.SnappingOptions.SnapToSurface);

        #endregion

        #region Methods

        protected override void OnAttached(Diagram diagram)
        {
            base.OnAttached(diagram);
            // The adorner needs the surface, which may not exist until load; if it never appears,
            // snapping still works but no lines are drawn.
            diagram.ExecuteWhenLoaded(() =>
            {
                if (_diagram.Surface == null)
                    return;

                // initialize the snap line adorner

                _adorner = new SnapLineAdorner(_diagram);
            });
        }

        protected override void OnActivated()
        {
            // The targets are recorded once, so items that move or appear during an activation are
            // not snapped to until the next activation.
            _tmp = GetRectAreasForSnapping()?.ToArray();

            if (_adorner != null)
                VisualUtils.RegisterAdorner(_diagram.Surface, _adorner);
        }

        protected override void OnDeactivated()
        {
            _tmp = null;
            if (_adorner != null)
            {
                _adorner.SnappingLines = null;
                VisualUtils.UnregisterAdorner(_diagram.Surface, _adorner);
            }
        }

        /// <summary>
        /// With no targets, the result comes from DiagramItemSnap.UnsuccessfulSnap with the
        /// unchanged bounds, and the adorner is not touched.
        /// </summary>
        public DiagramItemSnap Snap(RectangleF bounds)
        {
            if (_tmp == null)
                return DiagramItemSnap.UnsuccessfulSnap(bounds);

            var result = _snapping.SnapItemBounds(bounds, _tmp);
            if (_adorner != null)
                _adorner.SnappingLines = result.SnappingLines;
            return result;
        }

        public DiagramItemSnap Snap(PointF position)
        {
            // A point is snapped as a zero-size rectangle at that position.
            return Snap(new RectangleF(position, SizeF.Empty));
        }

        private IEnumerable<RectangleF> GetRectAreasForSnapping()
        {
            if (_diagram?.SnappingOptions == null || (!_diagram.SnappingOptions.SnapToItems && !_diagram.SnappingOptions.SnapToSurface))
                return null;

            var rects = new List<RectangleF>();
            // Selected items are excluded so that they are never snap targets for themselves; only
            // visible items on the top layer count.
            if (_diagram.SnappingOptions.SnapToItems)
                rects.AddRange(
                    DiagramItemFilter.TopLayer(_graph).VisibleItems().Items.Except(_graph.SelectionService.Selection).Select(c => c.Bounds));

            // Example: with both options on and two visible unselected items, there are three
            // targets: the two item bounds and one rectangle from the origin with the surface area
            // size.
            if (_diagram.SnappingOptions.SnapToSurface)
                rects.Add(new RectangleF(PointF.Empty, _graph.SurfaceAreaSize));

            return rects;
        }
        #endregion
    }
}
