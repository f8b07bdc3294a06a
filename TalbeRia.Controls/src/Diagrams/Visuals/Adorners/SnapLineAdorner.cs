/*
 * Draws snapping lines as thin red lines over a diagram. Assigning a new collection redraws the
 * adorner, and the start and end of each line are scaled by the current zoom before drawing,
 * because the base transform keeps only translation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams.Snapping;
using Splat;

namespace TalbeRia.Controls.Diagrams.Visuals.Adorners
{
    public class SnapLineAdorner : DiagramAdornerBase
    {
        /// <summary>
        /// The adorner redraws when a new collection is assigned to the property.
        /// </summary>
        public static readonly DependencyProperty SnappingLinesProperty = DependencyProperty.Register(
            nameof(SnappingLines), typeof(IReadOnlyCollection<SnappingLine>), typeof(SnapLineAdorner),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private Pen _redPen;

        public SnapLineAdorner(Diagram diagram) : base(diagram)
        {
            _redPen = new Pen(Brushes.Red, 1);
            _redPen.Freeze();
        }
        
        public IReadOnlyCollection<SnappingLine> SnappingLines
        {
            get { return (IReadOnlyCollection<SnappingLine>) GetValue(SnappingLinesProperty); }
            set { SetValue(SnappingLinesProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // A null collection draws nothing.
            if (SnappingLines == null) return;
            // The zoom is converted to single precision before it is passed to each point's Zoom
            // call.
            var zoom = Convert.ToSingle(DiagramZoom);
            foreach(var line in SnappingLines)
                drawingContext.DrawLine(_redPen, line.Start.Zoom(zoom).ToNative(), line.End.Zoom(zoom).ToNative());
        }
    }
}
